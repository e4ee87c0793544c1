/*
 * Hero sex for sorting, with MAN as 0 and WOMAN as 1.
 */
namespace Lambda {
	//人気投票時のみソート歩で使用
	public enum HEROSEXTYPE {
		MAN	,WOMAN
	}
}
