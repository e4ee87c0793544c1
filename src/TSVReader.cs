/*
 * Parses tab-separated text into rows of string cells held in m_grid. The TextAsset and string
 * overloads wrap their input in a StringReader for the reader overload, which splits each line on
 * tabs and appends it as a row; the list is never cleared, so repeated reads accumulate.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace Lambda
{
	public class TSVReader 
	{

		// ------------------------------
		// 変数
		// ------------------------------

		public List<string[]> m_grid;

		// ------------------------------
		// 関数
		// ------------------------------

		public TSVReader()
		{
			m_grid = new List<string[]>();
		}

		public static TSVReader create()
		{
			var reader = new TSVReader();
			return reader;
		}

		//------------------------------------------------

		public List<string[]> readTSV( TextAsset tsv )
		{
			StringReader sreader = new StringReader( tsv.text );
			return readTSV( sreader );
		}

		public List<string[]> readTSV( string text )
		{		
			StringReader sreader = new StringReader( text );
			return readTSV( sreader );
		}
		

		public List<string[]> readTSV( StringReader sreader )
		{
			// 値を格納
			while ( sreader.Peek() > -1 )
			{
				string readLine = sreader.ReadLine();

				// Empty fields are kept, so "a\t\tb" gives three cells with an empty middle one.
				string[] tabs = readLine.Split( '\t' );

				m_grid.Add( tabs );
			}

			return m_grid;
		}

		// 確認用 出力
		public void debugOutputGrid()
		{
			string outputText = string.Empty;
			for( int index =0;index<grid.Count;++index)
			{
				// GetUpperBound(0) is the cell count minus one, so row "a\tb" becomes "1:a|b|".
				outputText += grid[index].GetUpperBound( 0 );
				outputText += ":";
				for( int jndex=0;jndex<=grid[index].GetUpperBound( 0 );++jndex) 
				{
					outputText += grid[index][jndex];
					outputText += "|";
				}
				outputText += "\n";
			}
		}


		public List<string[]> grid { set { m_grid = value; } get { return m_grid; } }

	}

}
