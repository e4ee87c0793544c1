/*
 * Shows a modal dialog with header and main text, a scrollable content area, OK, Cancel and
 * Confirm buttons and an optional close button. createUIDialog instantiates the prefab under a
 * parent; callers then set texts, actions and size with setWindowSize, and open it with fadein,
 * which scales m_viewObject up to 1 and fades the background image to alpha 0.4 with LeanTween. A
 * button click runs fadeout, and only after its tween completes does the dialog hide itself and
 * run that button's stored action. With m_updateState true, fadein, fadeout and destroy keep
 * GameManager's state.isDialog in step with whether the dialog is open.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lambda{
    public class UIDialog : MonoBehaviour
    {
        /// <summary>
        /// Width of one button in layout units; setWindowSize keeps the dialog at least this times
        /// m_buttonCount wide.
        /// </summary>
        private const int BUTTON_WIDTH = 194;

        [Header("Setting")]
        public int m_minWidth;
        public int m_minHeight;
        public int m_initWidth;
        public int m_initHeight;
        /// <summary>
        /// Tween durations in seconds: fadein uses m_inAnimeSpeed for its scale tweens, while both
        /// background fades and all of fadeout use m_outAnimeSpeed.
        /// </summary>
        public float m_inAnimeSpeed = 0.3f;
        public float m_outAnimeSpeed = 0.3f;
        /// <summary>
        /// Margins read only by setWindowSize when it places the header, buttons and viewport.
        /// </summary>
        public float m_buttonMargin = 10;
        public float m_headMargin = 10;
        public float m_sideMargin = 10;
        /// <summary>
        /// When true, each addContent item is moved to the first sibling slot, so it comes before
        /// older items.
        /// </summary>
        public bool m_addContentFirstSibling = false;

        /// <summary>
        /// Awake replaces any serialized value with an empty list; addContent appends to it and
        /// clearAllContent empties it.
        /// </summary>
        [Header("Content")]
        public System.Collections.Generic.List<GameObject> m_contentList;

        [Header("Info")]
        public RectTransform m_dialogTrans;
        public RectTransform m_viewportTrans;
        public RectTransform m_contentTrans;
        public RectTransform m_buttonTrans;
        public ScrollRect m_viewScrollRect;
        public bool m_isActiive;

        [Header("Object")]
        public GameObject m_BGObject;
        public Image m_BGImage;
        public GameObject m_viewObject;
        public CanvasGroup m_viewGroup;
        public TextMeshProUGUI m_headText;
        public TextMeshProUGUI m_mainText;
        public CustomButton m_okButton;
        public CustomButton m_cancelButton;
        public CustomButton m_confirmButton;
        public CustomButton m_closeButton;
        public TextMeshProUGUI m_okButtonText;
        public TextMeshProUGUI m_cancelButtonText;
        public TextMeshProUGUI m_confirmButtonText;

        private Action m_funcOKCallback;
        private Action m_funcCancelCallback;
        private Action m_funcConfirmCallback;

        /// <summary>
        /// 1 after setOnlyOK, 2 after setOKCancel; the Confirm button is not counted in
        /// setWindowSize's minimum width.
        /// </summary>
        private int m_buttonCount = 2;
        public bool m_updateState = true;

        public void Awake()
        {
            m_contentList = new System.Collections.Generic.List<GameObject>();

            // Starts hidden, transparent and click-through until fadein; button listeners are
            // added here once.
            setActiveObject(false);
            setEventListeners();
        }

        [ContextMenu("Fade in")]
        public void testfadein()
        {
            fadein(null);
        }

        [ContextMenu("Fade out")]
        public void testfadeout()
        {
            fadeout(null);
        }

        /// <summary>
        /// UIDialog 프리팹 생성 함수
        /// </summary>
        public static UIDialog createUIDialog(GameObject parent, bool linkUIManager = false)
        {
            // SetParent with false keeps the prefab's local position, rotation and scale under the
            // new parent rather than its world placement.
            GameObject goPrefab = LoadManager.load("Prefabs/UI/Dialog/UIDialog") as GameObject;
            GameObject goUIDialog = Instantiate(goPrefab);
            goUIDialog.transform.SetParent(parent.transform, false);

            if (linkUIManager)
            {
                GameManager.getInstance.UI.uiDialog = goUIDialog.GetComponent<UIDialog>();
            }
            return goUIDialog.GetComponent<UIDialog>();
        }

        /// <summary>
        /// Builds the dialog like createUIDialog but always registers it as
        /// UI.uiConnectionFaildDialog and returns nothing, so callers reach it through GameManager.
        /// </summary>
        public static void createUIConnectionFaildDialog(GameObject parent)
        {
            GameObject goPrefab = LoadManager.load("Prefabs/UI/Dialog/UIDialog") as GameObject;
            GameObject goUIDialog = Instantiate(goPrefab);
            goUIDialog.transform.SetParent(parent.transform, false);

            GameManager.getInstance.UI.uiConnectionFaildDialog = goUIDialog.GetComponent<UIDialog>();

        }

        public void setActionOK(System.Action callback)
        {
            m_funcOKCallback = callback;
        }

        public void setActionCancel(System.Action callback)
        {
            m_funcCancelCallback = callback;
        }

        public void setActionConfirm(System.Action callback)
        {
            m_funcConfirmCallback = callback;
        }

        public void setHeadString(string str)
        {
            m_headText.SetText(str);
        }

        public void setMainString(string str)
        {
            m_mainText.SetText(str);
        }

        public void setMainStringAlignment(TextAlignmentOptions option)
        {
            m_mainText.alignment = option;
        }

        public void setOKButtonString(string str)
        {
            m_okButtonText.SetText(str);
        }

        public void setCancelButtonString(string str)
        {
            m_cancelButtonText.SetText(str);
        }

        public void setConfirmButtonString(string str)
        {
            m_confirmButtonText.SetText(str);
        }

        /// <summary>
        /// 버튼에 액션 붙이는 함수
        /// </summary>
        public void setActionButton(Action okCallback, Action cancelCallback = null, Action confirmCallback = null)
        {
            // All three actions are replaced on every call, so an omitted argument leaves that
            // button closing the dialog with no action.
            clearButtonListAction();

            m_funcOKCallback = okCallback;
            m_funcCancelCallback = cancelCallback;
            m_funcConfirmCallback = confirmCallback;
        }

        /// <summary>
        /// 스크롤에 오브젝트 붙이는 함수
        /// </summary>
        public void addContent(GameObject go)
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(m_contentTrans, false);

            if (m_addContentFirstSibling)
            {
                rt.SetAsFirstSibling();
            }

            m_viewScrollRect.verticalNormalizedPosition = 1.0f;
            m_contentList.Add(go);
        }

        public void clearAllContent()
        {
            // Destroys every child of m_contentTrans, including ones not added through addContent;
            // Unity removes them at the end of the frame, while the list is emptied at once.
            foreach (Transform child in m_contentTrans)
            {
                Destroy(child.gameObject);
            }

            m_contentList.Clear();
        }

        public void setOnlyOK()
        {
            // Only the count and Cancel's visibility change, so call this before setWindowSize for
            // its minimum width to match.
            m_buttonCount = 1;
            m_cancelButton.gameObject.SetActive(false);
        }

        public void setOKCancel()
        {
            m_buttonCount = 2;
            m_cancelButton.gameObject.SetActive(true);
        }

        public void addCloseButton()
        {
            m_closeButton.gameObject.SetActive(true);

            // Closing this way clears all three actions first, so none of the OK, Cancel or
            // Confirm callbacks run.
            m_closeButton.onClick.AddListener(() =>
            {
                clearButtonListAction();
                fadeout(null);
            });
        }

        /// <summary>
        /// 다이얼로그 사이즈를 설정해준다.
        /// </summary>
        public void setWindowSize(float width, float height)
        {
            // Widens to fit the buttons: with two buttons and width 300, 300 is below 388, so
            // width becomes 400.
            if (width < BUTTON_WIDTH * m_buttonCount)
            {
                width = BUTTON_WIDTH * m_buttonCount + 12;
            }


            // Half extents, used as the distances from the middle to the top, bottom and side
            // edges in the placements below.
            float winWidth = width * 0.5f;
            float winHeight = height * 0.5f;

            m_dialogTrans.sizeDelta = new Vector2(width, height);
            m_viewScrollRect.verticalNormalizedPosition = 1.0f;

            //타이틀 조정
            float yy = winHeight - m_headText.rectTransform.sizeDelta.y / 2;
            // The header's centre sits half its height below the top, then m_headMargin lower:
            // height 400, header height 60 and margin 10 give yy 170 and y 160.
            Vector3 v3 = m_headText.transform.localPosition;
            v3.y = yy - m_headMargin;
            m_headText.transform.localPosition = v3;

            //버튼 조정
            v3 = m_okButton.transform.localPosition;
            // Buttons mirror the header about the middle, so in the same example they sit at y
            // -160.
            v3.y = -(yy - m_buttonMargin);
            m_okButton.transform.localPosition = v3;

            v3 = m_cancelButton.transform.localPosition;
            v3.y = -(yy - m_buttonMargin);
            m_cancelButton.transform.localPosition = v3;

            //뷰포트 조정
            v3 = m_viewportTrans.offsetMin;
            // The viewport spans the width minus m_sideMargin on each side; width 400 and margin
            // 10 put its edges at -190 and 190.
            v3.x = -(winWidth - m_sideMargin);
            // The bottom clears the button row with a margin on each side of it: winHeight 200,
            // m_buttonTrans height 60 and margin 10 give -120, and the top below clears the header
            // the same way, giving 120.
            v3.y = -(winHeight - m_buttonMargin - m_buttonTrans.sizeDelta.y - m_buttonMargin);
            m_viewportTrans.offsetMin = v3;

            v3 = m_viewportTrans.offsetMax;
            v3.x = winWidth - m_sideMargin;
            v3.y = winHeight - m_headMargin - m_headText.rectTransform.sizeDelta.y - m_headMargin;
            m_viewportTrans.offsetMax = v3;
        }

        public void initPosition(bool bForce = false)
        {
            // Start pose for fadein: dialog scale 0 and a transparent background; bForce also
            // hides it.
            Vector3 v3 = m_dialogTrans.localScale;
            v3.x = 0;
            v3.y = 0;
            m_dialogTrans.localScale = v3;

            setBGAlpha(0);

            if (bForce == true)
                setActiveObject(false);
        }

        public void finishPosition(bool bForce = false)
        {
            // Open pose: scale 1 and background alpha 0.4, the values fadein ends on and fadeout
            // starts from; bForce also shows it.
            Vector3 v3 = m_dialogTrans.localScale;
            v3.x = 1;
            v3.y = 1;
            m_dialogTrans.localScale = v3;

            setBGAlpha(0.4f);

            if (bForce == true)
                setActiveObject(true);
        }

        private void setActiveObject(bool bActive)
        {
            // One flag drives alpha, interactivity, raycast blocking and the background image, so
            // a hidden dialog neither shows nor takes clicks.
            if (bActive == true)
            {
                m_viewGroup.alpha = 1.0f;
                m_isActiive = true;
            }
            else
            {
                m_viewGroup.alpha = 0.0f;
                m_isActiive = false;
            }

            m_viewGroup.interactable = bActive;
            m_viewGroup.blocksRaycasts = bActive;

            m_BGImage.raycastTarget = bActive;
            m_BGImage.enabled = bActive;
        }

        public void fadein(System.Action completeCallback = null)
        {
            setActiveObject(true);

            if (m_updateState)
            {
                GameManager.getInstance.state.isDialog = true;
            }

            // Cancelling running tweens first lets fadein interrupt a fadeout before its
            // completion can hide the dialog again.
            LeanTween.cancel(m_viewObject);
            LeanTween.cancel(m_BGObject);

            initPosition();

            LeanTween.scaleX(m_viewObject, 1, m_inAnimeSpeed).setEaseOutBack();
            LeanTween.scaleY(m_viewObject, 1, m_inAnimeSpeed).setEaseOutBack();

            // Completion waits for the background fade; 0.4 is set again so the caller's callback
            // sees the exact end value.
            LeanTween.value(m_BGObject, 0, 0.4f, m_outAnimeSpeed).setOnUpdate((float value) =>
            {
                setBGAlpha(value);
            }).setOnComplete(() =>
            {
                setBGAlpha(0.4f);

                if (completeCallback != null)
                {
                    completeCallback();
                }
            });
        }

        public void fadeout(System.Action completeCallback = null)
        {
            // Interaction stops at once through the CanvasGroup on m_dialogTrans, which must
            // exist, before the close tween starts.
            m_dialogTrans.GetComponent<CanvasGroup>().interactable = false;

            LeanTween.cancel(m_viewObject);
            LeanTween.cancel(m_BGObject);

            // Snaps to the open pose first, so the close always starts from scale 1 and alpha 0.4,
            // even mid-fadein.
            finishPosition();

            LeanTween.scaleX(m_viewObject, 0, m_outAnimeSpeed).setEaseInCubic();
            LeanTween.scaleY(m_viewObject, 0, m_outAnimeSpeed).setEaseInCubic();

            LeanTween.value(m_BGObject, 0.4f, 0f, m_outAnimeSpeed).setOnUpdate((float value) =>
            {
                setBGAlpha(value);
            }).setOnComplete(() =>
            {
                setBGAlpha(0);
                // The dialog hides itself and clears its raycasts before the caller's callback
                // runs. isDialog is reset before that callback runs.
                setActiveObject(false);

                if (m_updateState)
                {
                    GameManager.getInstance.state.isDialog = false;
                }

                if (completeCallback != null)
                {
                    completeCallback();
                }
            });

        }

        public void destroy()
        {
            // destroy does not go through fadeout, so isDialog is cleared here instead.
            if (m_updateState)
            {
                GameManager.getInstance.state.isDialog = false;
            }

            Destroy(this.gameObject);
        }

        public void clearButtonListAction()
        {
            m_funcOKCallback = null;
            m_funcCancelCallback = null;
            m_funcConfirmCallback = null;
        }

        private void setEventListeners()
        {
            // The handlers read the action fields only after the close tween, so later setAction
            // calls take effect without new listeners.
            m_okButton.onClick.AddListener(() =>
            {
                onOKEventClick();
            });

            m_cancelButton.onClick.AddListener(() =>
            {
                onCancelEventClick();
            });

            m_confirmButton.onClick.AddListener(() =>
            {
                onConformEventClick();
            });
        }

        private void onOKEventClick()
        {
            // A button's action runs only after the close animation has finished. It is cleared
            // just before it runs, so it fires once per setup.
            fadeout(() =>
            {
                if (m_funcOKCallback != null)
                {
                    Action callback = m_funcOKCallback;
                    m_funcOKCallback = null;
                    callback();
                }
            });
        }

        private void onCancelEventClick()
        {
            fadeout(() =>
            {
                if (m_funcCancelCallback != null)
                {
                    Action callback = m_funcCancelCallback;
                    m_funcCancelCallback = null;
                    callback();
                }
            });
        }

        private void onConformEventClick()
        {
            fadeout(() =>
            {
                if (m_funcConfirmCallback != null)
                {
                    Action callback = m_funcConfirmCallback;
                    m_funcConfirmCallback = null;
                    callback();
                }
            });
        }

        private void setBGAlpha(float a)
        {
            Color color = m_BGImage.color;
            color.a = a;

            m_BGImage.color = color;
        }
    }

}
