using UnityEngine;



namespace Lambda
{
	/// <summary>
	/// 씬이 초기화 - 완료 후 호출될 액션을 가진 클래스
	/// </summary>
	public class SceneInitCompleteAction
	{
		public string secenName { get; private set; }
		public System.Action onInitComplete { get; private set; }

		public SceneInitCompleteAction( string pSceneName, System.Action pOnInitComplete )
		{
			secenName			= pSceneName;
			onInitComplete		= pOnInitComplete;
		}
	}
}
