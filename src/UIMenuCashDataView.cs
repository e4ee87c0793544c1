/*
 * Holds the download-all and clear buttons of a menu panel as inspector-set references exposed
 * through properties, and builds the panel by loading its prefab and instantiating it under a
 * given parent at that parent's origin.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace Lambda
{
	public class UIMenuCashDataView : MonoBehaviour
	{
		//ダウンロード関連
		[SerializeField] CustomButton _allDownLoadBtn;
		public CustomButton allDownLoadBtn{
			get{return _allDownLoadBtn;}
			set{_allDownLoadBtn = value;}
		}
		//削除関連
		[SerializeField] CustomButton _cashClearBtn;
		public CustomButton cashClearBtn{
			get{return _cashClearBtn;}
			set{_cashClearBtn = value;}
		}

		/**
		 * UIMenuCashDataViewインスタンスの生成
		 * インスタンスをparentの子要素として、返す
		 */
		public static UIMenuCashDataView createInstance(GameObject parent)
		{
			// プレハブのパス
			string prefabPath = "Prefabs/UI/Menu/UImenuCashData";
			// Load
			// ロード
			GameObject prefab = (GameObject)LoadManager.load( prefabPath );
			// Instantiate
			GameObject viewObj = GameObject.Instantiate(prefab);
			// コンテンツサイズ設定
			viewObj.transform.SetParent( parent.transform, false );
			viewObj.transform.localPosition = Vector3.zero;
			// Returns null if the prefab root has no UIMenuCashDataView, although the object is
			// still created.
			return viewObj.GetComponent<UIMenuCashDataView>();
		}
		public void OnDestroy() {
		}




	}
}
