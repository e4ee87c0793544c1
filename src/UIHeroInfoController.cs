/*
 * Loads and runs the hero detail screen. `createInstance` instantiates the prefab under a parent,
 * keeping its local layout, and centres it. `initialize` sets the page title and registers a
 * back-button handler. That handler runs the optional onClickBack and then destroys the screen.
 */
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 武将用の詳細クラスです。 UIHeroInfo  UIHeroInfoControllerはモージュール型の責務を果たします。
	/// </summary>
	public class UIHeroInfoController : MonoBehaviour
	{
		[Header("Set Obj")]
		[SerializeField] private UIHeroInfoView _militaryCommanderInfoView;

		public void initialize(UserEquipCharacterInfo selectedCharaData, UserHeroInfo userData, System.Action onClickBack = null, System.Action onClickSell = null)
		{

			UICommonHeader uiCommonHeader =  GameManager.getInstance.UI.uiCommonHeader;
			UIPageTitleUtility.setPage("武将詳細", "武将強化や装備確認など");


			// 戻るボタンの登録
			UIBackButton uiBackButton = GameManager.getInstance.UI.uiBackButton;
			uiBackButton.setBackButtonFunction
			(
				// View生成時に設定した関数を実行致します。
				() =>
				{
					// Returns NextCall if the screen was already destroyed, so the next handler
					// runs.
					if (this == null) {
						return UIBackButton.FunctionState.NextCall;
					}

					if( onClickBack != null )
					{
						onClickBack();
					}
					
					Destroy(gameObject);

					return UIBackButton.FunctionState.Success;
				}
			);
		}

		public static UIHeroInfoController createInstance(GameObject parent)
		{
			string path = "Prefabs/UI/Hero/UIHeroInfo";

			var obj = (GameObject)LoadManager.load(path);
			GameObject thisObj = Instantiate(obj);
			// Passing false keeps the prefab's local values rather than its world position.
			thisObj.transform.SetParent(parent.transform, false);
			thisObj.transform.localPosition = Vector3.zero;

			return thisObj.GetComponent<UIHeroInfoController>();
		}
	}
}
