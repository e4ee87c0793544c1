/*
 * Unity asset holding per-job model settings in a list that is searched by job type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 兵科ごとの兵士モデルの設定
	/// Resources/Debug_ScriptableObjects/SoldierModelSetting
	/// </summary>
	public class SoldierModelSetting : ScriptableObject
	{
		public List<ModelSetting> modelSettings = new List<ModelSetting>();

		/// <summary>
		/// 兵科の設定。なければnull。
		/// </summary>
		public ModelSetting GetModelSetting(JOBTYPE jobType)
		{
			// Linear scan; with duplicate job types the first entry wins, and null means callers
			// must check.
			for (int i = 0; i < modelSettings.Count; i++)
			{
				if (modelSettings[i].jobType == jobType)
				{
					return modelSettings[i];
				}
			}
			return null;
		}
	}
}
