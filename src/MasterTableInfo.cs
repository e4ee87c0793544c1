/*
 * Search table settings kept as public serialized fields, defaulting to table 10001 and arena
 * range 1 to 12.
 */
namespace Lambda
{
	[System.Serializable]
	public class MasterTableInfo
	{
		public MasterTableInfo() {}
		[UnityEngine.SerializeField] public int _search_type = 1;
		[UnityEngine.SerializeField] public int _area_id     = 1;
		[UnityEngine.SerializeField] public int _arena_from  = 1;
		[UnityEngine.SerializeField] public int _arena_to    = 12;
		[UnityEngine.SerializeField] public int _search_table_id  = 10001; //10001がデフォルト
		/// <summary>
		/// Read from the local clock at construction, so a default window runs one day from
		/// creation.
		/// </summary>
		[UnityEngine.SerializeField] public System.DateTime _start_date = System.DateTime.Now;
		[UnityEngine.SerializeField] public System.DateTime _end_date   = System.DateTime.Now.AddDays(1);
	}
}
