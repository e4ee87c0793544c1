/*
 * Holds the user's army as a fixed list of three squad groups plus the index of the main one, and
 * builds debug data. The constructor always creates three UserSquadInfo entries, so
 * GetUserSquadInfo and GetMainSquadInfo find indexes 0 to 2. CreateDebugInitialArmy builds
 * master-based heroes, registers each in the user's hero list, places them with setHeroInSquad,
 * stores the result at one index, and then calls InfoTest to read it back.
 */
using System;
using System.Collections.Generic;


namespace Lambda
{
	[System.Serializable]
	public class UserArmyInfo
	{
		/// <summary>
		/// Starts at 0 and nothing here changes it, so GetMainSquadInfo returns the first group.
		/// </summary>
		int					       m_mainArmyIndex;
		List<UserSquadInfo>        m_userSquadInfoList;

		public UserArmyInfo()
		{
			m_mainArmyIndex             = 0;
			m_userSquadInfoList         = new List<UserSquadInfo>();

			// UI構成がmax3部隊計算なので...max３しちゃってます。
			for ( int i = 0 ; i <  3 ; i++ )
			{
				UserSquadInfo userSquadInfo = UserSquadInfo.createUserSquadInfo( 3 );
				m_userSquadInfoList.Add( userSquadInfo );
			}
		}

		/// <summary>
		/// Returns null for an index past the end; a negative index is not caught here and the List
		/// indexer throws.
		/// </summary>
		public UserSquadInfo GetUserSquadInfo( int index )
		{
			if ( index >= m_userSquadInfoList.Count ) {
				return null;
			}

			return m_userSquadInfoList[ index ];
		}

		public UserSquadInfo GetMainSquadInfo()
		{
			return GetUserSquadInfo( m_mainArmyIndex );
		}


		// 仮で初期装備（三部隊分）を作りこむ メイン 0 2 2
		public void CreateDebugInitialArmy( int index = 0 )
		{
			// Builds a fresh group and fills it with 40 new heroes, 8 for each first argument 0 to
			// 4 of setHeroInSquad at positions 0 to 7; the group then replaces the entry at index,
			// which must be 0 to 2.
			UserSquadInfo userSquadInfo = UserSquadInfo.createUserSquadInfo( 3 );

			// create
			{
				HeroInfo heroInfoTest = HeroInfo.createHeroInfo( GameManager.getInstance.master.getCharacterInfo( "1" ) );
				
				GameManager.getInstance.user.userHeroInfo.heros.Add( heroInfoTest ); // デバッグ解放
				userSquadInfo.setHeroInSquad( 0 , 0 , heroInfoTest ) ;
			}
			{
				for ( int i = 1 ; i < 8; i++ )
				{
					HeroInfo heroInfoTest = HeroInfo.createHeroInfo( GameManager.getInstance.master.getCharacterInfo( "3" ) ) ;
					GameManager.getInstance.user.userHeroInfo.heros.Add( heroInfoTest ); // デバッグ解放
					userSquadInfo.setHeroInSquad( 0 , i , heroInfoTest ) ;
				}
			}
			{
				HeroInfo heroInfoTest = HeroInfo.createHeroInfo( GameManager.getInstance.master.getCharacterInfo( "2" ) );
				
				GameManager.getInstance.user.userHeroInfo.heros.Add( heroInfoTest ); // デバッグ解放
				userSquadInfo.setHeroInSquad( 1 , 0 , heroInfoTest ) ;
			}
			{
				for ( int i = 1 ; i < 8; i++ )
				{
					HeroInfo heroInfoTest = HeroInfo.createHeroInfo( GameManager.getInstance.master.getCharacterInfo( "4" ) );
					GameManager.getInstance.user.userHeroInfo.heros.Add( heroInfoTest ); // デバッグ解放
					userSquadInfo.setHeroInSquad( 1 , i , heroInfoTest ) ;
				}
			}

			for ( int i = 0 ; i < 8; i++ )
			{
				HeroInfo heroInfoTest = HeroInfo.createHeroInfo( GameManager.getInstance.master.getCharacterInfo( "3" ) );
				GameManager.getInstance.user.userHeroInfo.heros.Add( heroInfoTest ); // デバッグ解放
				userSquadInfo.setHeroInSquad( 2 , i , heroInfoTest ) ;
			}
			for ( int i = 0 ; i < 8; i++ )
			{
				HeroInfo heroInfoTest = HeroInfo.createHeroInfo( GameManager.getInstance.master.getCharacterInfo( "4" ) );
				GameManager.getInstance.user.userHeroInfo.heros.Add( heroInfoTest ); // デバッグ解放
				userSquadInfo.setHeroInSquad( 3 , i , heroInfoTest ) ;
			}
			for ( int i = 0 ; i < 8; i++ )
			{
				HeroInfo heroInfoTest = HeroInfo.createHeroInfo( GameManager.getInstance.master.getCharacterInfo( "5" ) );
				GameManager.getInstance.user.userHeroInfo.heros.Add( heroInfoTest ); // デバッグ解放
				userSquadInfo.setHeroInSquad( 4 , i , heroInfoTest ) ;
			}

			// Overwrites rather than appends, so the list keeps three entries.
			m_userSquadInfoList[ index ] = userSquadInfo;

			InfoTest();
		}
		
		public void InfoTest()
		{
			// Covers all three groups, eight squads each, but only the first hero slot (j < 1) of
			// every squad, fetching the hero for enabled slots.
			for( int squadIndex = 0 ; squadIndex < 3 ; squadIndex++ )
			{
				for( int i = 0 ; i < 8 ; i++ )
				{
					SquadInfo squadInfo = m_userSquadInfoList[ squadIndex ].getSquad( i );
							
					for ( int j = 0 ; j < 1 ; j++ )
					{
						long char_uuid = squadInfo.heros[ j ] ;
						if ( squadInfo.heroEnables[ j ] == true ) {
							HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero( char_uuid ) ;
						}
					}
				}
			}
		}
	}
}
