/*
 * Holds the canvas root for dialogs: a background mask and button, an optional back button that
 * forwards clicks to onClickAction, and the canvas size in unscaled units.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Lambda.UGUILibrary
{
    public class DialogUIRoot : MonoBehaviour
    {
        public Canvas uiAnchor;

        public CanvasGroup dialogBgMask;
        public Button dialogBgBtn;

        public Button backBtn;
        [HideInNormalInspector]
        public float dialogBgMaskAlpha = 0.5f;
        
        public RectTransform rectTansform { get; private set; }
        public CanvasScaler canvasScaler { get; private set; }
        public Action<GameObject> onClickAction { get; set; }

        /// <summary>
        /// Caches the RectTransform and CanvasScaler that GetDialogMaxSize reads, and starts with
        /// the back button hidden.
        /// </summary>
        void Awake()
        {
            if (backBtn)
            {
                backBtn.onClick.AddListener(() => { OnClickBackBtn(backBtn.gameObject); });
                backBtn.gameObject.SetActive(false);
            }

            rectTansform = this.transform.GetComponent<RectTransform>();
            canvasScaler = this.transform.GetComponent<CanvasScaler>();
        }

        public void OnClickBackBtn(GameObject obj)
        {
            // The back button hides itself only when a handler is set.
            if (this.onClickAction != null)
            {
                onClickAction(obj);
                if (backBtn) backBtn.gameObject.SetActive(false);
            }
        }

        public Vector3 GetDialogMaxSize()
        {
			// Divides the root's rect by the scaler's factor, e.g. a 2160-wide rect at factor 2
			// gives 1080.
			var kSize = new Vector3(
				rectTansform.rect.width / canvasScaler.scaleFactor, 
				rectTansform.rect.height / canvasScaler.scaleFactor,
				1f);

            return kSize;
        }
    }
}
