/*
 * Plain per-category arena record holding the current and best rate and rank, with no logic beyond
 * accessors.
 */
namespace Lambda
{
	public class UserArenaInfo 
	{
		private int             m_arenaCategory ;
		private int             m_arenaRate ;
		private int             m_arenaRank ;
		private int             m_maxArenaRate ;
		private int             m_maxArenaRank ;
		
		/// <summary>
		/// Rates start at 0 and ranks at 1; the category constructor chains here first, so it keeps
		/// these defaults and only adds the category, which otherwise stays 0.
		/// </summary>
		public UserArenaInfo()
		{
			m_arenaRate     = 0 ;
			m_arenaRank     = 1 ;
			m_maxArenaRate  = 0 ;
			m_maxArenaRank  = 1 ;
		}
		
		public UserArenaInfo( int category ) : this()
		{
			m_arenaCategory  = category ;
		}
		
		public int ArenaCategory
		{
			get{return m_arenaCategory;}
			set{m_arenaCategory = value;}
		}
		
		public int ArenaRate
		{
			get{return m_arenaRate;}
			set{m_arenaRate = value;}
		}
		
		public int ArenaRank
		{
			get{return m_arenaRank;}
			set{m_arenaRank = value;}
		}
		
		public int MaxArenaRate
		{
			get{return m_maxArenaRate;}
			set{m_maxArenaRate = value;}
		}
		
		public int MaxArenaRank
		{
			get{return m_maxArenaRank;}
			set{m_maxArenaRank = value;}
		}
	}
	
}
