/*
 * Loads popups from asset bundles and coordinates them through static state shared by every
 * instance: a list of open popups, a count of loads in progress, and one transparent full-screen
 * raycast blocker on the top canvas. A load, or an open or close animation, shows the blocker, and
 * closeRaycastBlockObj hides it only when no listed popup is animating and no load is pending.
 * updateActiveBG keeps only the last-registered popup's background visible and destroys the
 * blocker once the list is empty. Subclasses create themselves through loadAndCreatePopup, which
 * passes the new instance to its callback, or null on failure.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Lambda.UGUILibrary;

namespace Lambda
{
    public class BGManagedPopup : UIPopupBase
    {
        #region AssetBundleの格納・処理
        /// <summary>
        /// The explicit 5 skips value 4 and shifts every later member, so FacilityUpdate is 6.
        /// </summary>
        public enum PopupType
        {
            CommonMiniPopup,
            BuyKoban,
            StaminaHeal,
            UseHealItemConfirm,
            PopupScrollCommon = 5,
            FacilityUpdate,
            FacilityUpdateStart,
            FacilityUpdateUserMoney,
            FacilityUpdateCompletion,
            DictionaryInfo,
            CommentEditing,
            UIHeroInfo,
            HeroTraining,
            HeroTrainingDialog,
            HeroTrainingSuccess,
            HeroConceded,
            SpecialityValueSelectDialog,
            HeroConcededDialog,
            HeroConcededSuccess,
            HeroAwaking,
            HeroAwakingDialog,
            HeroAwakingSuccessDialog,
            HeroSingleReleaseDialog,
            HeroReleaseDialog,
            GeneralSetDialog,
            CheckMaterialPopup,
            CreateEquipItemResult,
            EquipmentDecomposePopup,
            EquipmentDecomposeResult,
        }
        class AssetBundleName
        {
            public string bundle;
            public string resource;
        }

        /// <summary>
        /// Maps each PopupType member to the bundle and resource passed to ResourceManager.load; a
        /// type missing here makes loadAndCreatePopup report null without loading anything.
        /// </summary>
        static Dictionary<PopupType, AssetBundleName> m_dicPopupAssetBundleName = new Dictionary<PopupType, AssetBundleName>()
        {
            { PopupType.CommonMiniPopup, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.BuyKoban, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.StaminaHeal, new AssetBundleName(){ bundle = "ui/popup", resource = "StaminaHealPopup" } },
            { PopupType.UseHealItemConfirm, new AssetBundleName(){ bundle = "ui/popup", resource = "UseHealItemConfirmPopup" } },
            { PopupType.PopupScrollCommon, new AssetBundleName(){ bundle = "ui/popup", resource = "PopupScrollCommon" } },
            { PopupType.FacilityUpdate, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.FacilityUpdateStart, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.FacilityUpdateUserMoney, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.FacilityUpdateCompletion, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.DictionaryInfo, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.CommentEditing, new AssetBundleName(){ bundle = "ui/popup", resource = "UICommentEditingPopUp" } },
            { PopupType.UIHeroInfo, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroTraining, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroTrainingDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroTrainingSuccess, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroConceded, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.SpecialityValueSelectDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroConcededDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroConcededSuccess, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroAwaking, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroAwakingDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroAwakingSuccessDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroSingleReleaseDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.HeroReleaseDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.GeneralSetDialog, new AssetBundleName(){ bundle = "ui/popup", resource = string.Empty } },
            { PopupType.CheckMaterialPopup, new AssetBundleName(){ bundle = "ui/popup", resource = "CheckMaterialPopUp" } },
            { PopupType.CreateEquipItemResult, new AssetBundleName(){ bundle = "ui/popup", resource = "CreateEquipItemResultPopup" } },
            { PopupType.EquipmentDecomposePopup, new AssetBundleName(){ bundle = "ui/popup", resource = "SellPopUpWindow" } },
            { PopupType.EquipmentDecomposeResult, new AssetBundleName(){ bundle = "ui/popup", resource = "BlacksmithSellResultPopup" } },
        };
        #endregion

        /// <summary>
        /// Shared by all popups; created lazily by createAndSetRaycastBlockObj and destroyed by
        /// updateActiveBG.
        /// </summary>
        static GameObject m_raycastBlockObj = null;

        /// <summary>
        /// Counts loads between request and completion; while it is above zero the blocker is
        /// neither hidden nor destroyed.
        /// </summary>
        static int m_loadingPopupCount = 0;

        [SerializeField]
        GameObject m_BGObj = null;

        /// <summary>
        /// The caller's close callback, held apart from the base class's so that OnClose can
        /// register onCloseComplete with the base without losing it.
        /// </summary>
        System.Action m_myOnCloseCompleteCallback = null;

        /// <summary>
        /// Optional hook run when the show animation ends; it receives an action that releases the
        /// animating state and the blocker, letting the caller delay that release.
        /// </summary>
        System.Action<System.Action> m_onAnimationFinishBeforeMaskRemove = null;

        /// <summary>
        /// True from the start of a show or close until it finishes; closeRaycastBlockObj checks
        /// this flag across all listed popups.
        /// </summary>
        bool m_isAnimation = false;

        public bool isAnimation
        {
            get { return m_isAnimation; }
        }

        protected static IEnumerator loadAndCreatePopup<T>(PopupType popupType, Transform popupParent, int siblingIndex, Vector3 localPos, System.Action<T> createCallback, bool autoSetSiblingIndex = true, bool setParentLayer = false)
            where T : BGManagedPopup
        {
            if (m_dicPopupAssetBundleName.ContainsKey(popupType) == false)
            {
                if (createCallback != null)
                {
                    createCallback(null);
                }
                yield break;
            }

            // Raised before waiting so that closeRaycastBlockObj and updateActiveBG leave the
            // blocker alone until the asset arrives.
            m_loadingPopupCount++;
            createAndSetRaycastBlockObj();

            var bundleName = m_dicPopupAssetBundleName[popupType];
            var ro = ResourceManager.load<GameObject>(bundleName.bundle, bundleName.resource);

            // Polls once per frame until the request finishes, whether it succeeded or failed.
            while (ro.isDone == false)
            {
                yield return null;
            }
            m_loadingPopupCount--;

            if (ro.isError)
            {
                // Failure paths release the blocker through the guarded close, so it stays up if
                // other popups are still animating or loading.
                closeRaycastBlockObj();
                if (createCallback != null)
                {
                    createCallback(null);
                }
            }
            else
            {
                GameObject popupPrefab = ro.asset<GameObject>();
                if (popupPrefab == null)
                {
                    closeRaycastBlockObj();
                    if (createCallback != null)
                    {
                        createCallback(null);
                    }
                    yield break;
                }

                T popup = InstantiatePref<T>(popupPrefab, popupParent, localPos, Vector3.one * 0.01f, Vector3.zero, setParentLayer);

                int instantiateSiblingIndex = siblingIndex;

                // Places the popup after the highest-indexed direct child of the parent.
                // GetComponentsInChildren returns only active objects by default, so inactive
                // children are not counted. With visible children at indices 0 to 3, the index
                // becomes 4.
                if (autoSetSiblingIndex)
                {
                    instantiateSiblingIndex = 0;
                    foreach (var grandChild in popupParent.GetComponentsInChildren<Transform>())
                    {
                        if (popupParent == grandChild)
                        {
                            continue;
                        }

                        if (grandChild.parent == popupParent)
                        {
                            if (instantiateSiblingIndex <= grandChild.GetSiblingIndex())
                            {
                                instantiateSiblingIndex = grandChild.GetSiblingIndex() + 1;
                            }
                        }
                    }
                }

                popup.transform.SetSiblingIndex(instantiateSiblingIndex);

                if (createCallback != null)
                {
                    createCallback(popup);
                }
            }
        }

        /// <summary>
        /// Blocks input before the base readiness coroutine runs, then registers this popup as the
        /// topmost and shows only its background.
        /// </summary>
        public override IEnumerator OnStartReadyCR()
        {
            createAndSetRaycastBlockObj();
            yield return base.OnStartReadyCR();
            m_isAnimation = true;
            m_listManagedPopup.Add(this);
            updateActiveBG();
        }

        /// <summary>
        /// Registering before base.Reopen lets the updateActiveBG call inside the reinit wrapper
        /// treat this popup as topmost; the caller's reinit action runs first.
        /// </summary>
        public override void Reopen(System.Action pReinitAction = null, System.Action pOnShowFinished = null)
        {
            m_listManagedPopup.Add(this);
            m_isAnimation = true;
            base.Reopen(() =>
            {
				if (pReinitAction != null)
				{
					pReinitAction();
				}
                updateActiveBG();
            }, pOnShowFinished);
        }

        /// <summary>
        /// When the hook is set, m_isAnimation stays true and the blocker stays up until the hook
        /// calls the supplied action. That action also clears the hook, so it applies to one show
        /// only.
        /// </summary>
        protected override void OnShowFinished_Default()
        {
            base.OnShowFinished_Default();

            if (m_onAnimationFinishBeforeMaskRemove != null)
            {
                m_onAnimationFinishBeforeMaskRemove(() =>
                {
                    m_isAnimation = false;
                    closeRaycastBlockObj();
                    m_onAnimationFinishBeforeMaskRemove = null;
                });
            }
            else
            {
                m_isAnimation = false;
                closeRaycastBlockObj();
            }
        }

        /// <summary>
        /// The base class gets onCloseComplete as its callback, and that method then runs any
        /// callback the caller stored through the override below.
        /// </summary>
        public override void OnClose(GameObject button = null)
        {
            m_isAnimation = true;
            createAndSetRaycastBlockObj();
            base.setOnCloseCompleteCallback(onCloseComplete);
            base.OnClose(button);
        }

        /// <summary>
        /// Redirects storage so that external callers never replace onCloseComplete in the base
        /// class.
        /// </summary>
        public override void setOnCloseCompleteCallback(System.Action onCloseCompleteCallback)
        {
            m_myOnCloseCompleteCallback = onCloseCompleteCallback;
        }

        /// <summary>
        /// Order matters: the caller's callback runs first, then this popup stops animating, hides
        /// its background and leaves the list, and updateActiveBG shows the next popup's
        /// background.
        /// </summary>
        void onCloseComplete()
        {
            if (m_myOnCloseCompleteCallback != null)
            {
                m_myOnCloseCompleteCallback();
            }
            m_myOnCloseCompleteCallback = null;

            m_isAnimation = false;
            closeRaycastBlockObj();

            if (m_BGObj != null)
            {
                m_BGObj.SetActive(false);
            }

            m_listManagedPopup.Remove(this);
            updateActiveBG();
        }

        public void setOnAnimationFinishedBeforeMaskRemove(System.Action<System.Action> onAnimationFinishedBeforeMaskRemove)
        {
            m_onAnimationFinishBeforeMaskRemove = onAnimationFinishedBeforeMaskRemove;
        }

        /// <summary>
        /// Does nothing until the map main page exists, since the blocker lives on its TopCanvas.
        /// </summary>
        static void createAndSetRaycastBlockObj()
        {
            if (GameManager.getInstance.UI.myPageMapMain == null)
            {
                return;
            }

            if (m_raycastBlockObj != null)
            {
                // Moving the existing blocker to the last sibling keeps it above canvas children
                // added since it was made.
                m_raycastBlockObj.transform.SetAsLastSibling();
                m_raycastBlockObj.SetActive(true);
            }
            else
            {
                GameObject topCanvasObj = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.getParentCanvas("TopCanvas");
                if (topCanvasObj != null)
                {
                    m_raycastBlockObj = new GameObject();

                    Image image = m_raycastBlockObj.AddComponent<Image>();

                    m_raycastBlockObj.transform.SetParent(topCanvasObj.transform);
                    m_raycastBlockObj.transform.SetAsLastSibling();

                    image.transform.localPosition = Vector3.zero;

                    // Anchors at 0 and 1 with zero offsets stretch the image over the whole
                    // canvas.
                    image.rectTransform.anchorMin = Vector2.zero;
                    image.rectTransform.anchorMax = Vector2.one;
                    image.rectTransform.offsetMax = Vector2.zero;
                    image.rectTransform.offsetMin = Vector2.zero;
                    image.rectTransform.pivot = new Vector2(0.5f, 0.5f);

                    // Alpha 0 hides the image, but as a raycast target it still catches clicks
                    // meant for anything behind it.
                    image.color = new Color(255, 255, 255, 0);
                }
            }
        }

        static void closeRaycastBlockObj()
        {
            if (m_raycastBlockObj != null)
            {
                // Example: if one popup has finished opening but another is still closing, the
                // blocker stays active.
                if (m_listManagedPopup.Any(popup => popup.isAnimation) == false && m_loadingPopupCount == 0)
                {
                    m_raycastBlockObj.SetActive(false);
                }
            }
        }

        static List<BGManagedPopup> m_listManagedPopup = new List<BGManagedPopup>();
        static void updateActiveBG()
        {
            // Entries for destroyed popups compare equal to null under Unity's object equality and
            // are dropped first.
            m_listManagedPopup.RemoveAll(popup => popup == null);

            foreach (var popup in m_listManagedPopup)
            {
                if (popup != null && popup.m_BGObj != null)
                {
                    popup.m_BGObj.SetActive(false);
                }
            }
            // The last entry is the most recently opened or reopened popup.
            BGManagedPopup showedPopup = m_listManagedPopup.LastOrDefault();
            if (showedPopup != null)
            {
                if (showedPopup.m_BGObj != null)
                {
                    showedPopup.m_BGObj.SetActive(true);
                }
            }
            else
            {
                // When no popups are left and none is loading, the blocker is destroyed, and the
                // next call creates a new one.
                if (m_loadingPopupCount == 0)
                {
                    GameObject.Destroy(m_raycastBlockObj);
                }
            }
        }
    }
}
