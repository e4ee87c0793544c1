/*
 * Drives a message dialog with a title, a message and up to three buttons, all wired in the Unity
 * inspector. Callers set text through SetTitle and SetMessage, then set buttons through the one-,
 * two- or three-button methods. The one- and two-button methods route into SetThreeButtons, which
 * shows or hides each button and hands its handler to replaceListener. The three listener fields
 * keep the delegate last attached to each button so that the next call can remove it. The
 * remaining methods resize the frame and the title, message and button backgrounds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace Lambda.UGUILibrary
{
    public class DialogCommon : UIDialogBase
    {
        /// <summary>
        /// Values are separate bits, so styles combine with bitwise OR: Medium | text_left is 4 +
        /// 131072 = 131076.
        /// </summary>
        [Flags]
        public enum Style : ulong
        {
            Default = 1,
            Mini = 2,
            Medium = 4,
            Large = 16,
            text_center = 65536,
            text_left = 131072,
            text_right = 262144,

            withoutAutoClose = 16777216,
        }

        [SerializeField] protected RectTransform titleGroupRect;
        [SerializeField] protected RectTransform messageGroupRect;

        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected TextMeshProUGUI message;

        [SerializeField] protected TextMeshProUGUI btn1Text;
        [SerializeField] protected TextMeshProUGUI btn2Text;
        [SerializeField] protected TextMeshProUGUI btn3Text;

        public Button btn1;
        public Button btn2;
        public Button btn3;

        public Image title_bg;
        public Image message_bg;

        public Image btn1_bg;
        public Image btn2_bg;
        public Image btn3_bg;

        public RectTransform groupFrame;

        /// <summary>
        /// Hold the wrapper delegate currently attached to each button. replaceListener reads and
        /// overwrites them through ref.
        /// </summary>
        private UnityAction btn1Listener;
        private UnityAction btn2Listener;
        private UnityAction btn3Listener;

        /// <summary>
        /// A null title leaves the current text unchanged, while an empty string clears it.
        /// </summary>
        public void SetTitle(string title)
        {
            if (title == null)
            {
                return;
            }
            this.title.text = title;
        }

        public TextMeshProUGUI text_message
        {
            get
            {
                return this.message;
            }
        }

        public void SetMessageAlign(TextAlignmentOptions pAlign)
        {
            message.alignment = pAlign;
        }

        /// <summary>
        /// Same null rule as SetTitle, but the caller's alignment is applied instead of the one
        /// chosen automatically by the single-argument overload.
        /// </summary>
        public void SetMessage(string message, TextAlignmentOptions pAlign)
        {
            if (message == null)
            {
                return;
            }

            this.message.text = "A";
            float halfHeight = this.message.preferredHeight;

            this.message.text = message;
            this.message.alignment = pAlign;
        }

        /// <summary>
        /// Chooses alignment from wrapping. It first measures the height of the one-letter text "A"
        /// as the one-line height, then sets the real text and measures again.
        /// </summary>
        public void SetMessage(string message)
        {
            if (message == null)
            {
                return;
            }

            this.message.text = "A";
            float halfHeight = this.message.preferredHeight;

            this.message.text = message;

            // Equal heights mean the message fits on one line, so it is centered. A message that
            // wraps onto a second line is taller and is left-aligned at mid height.
            if (halfHeight == this.message.preferredHeight)
            {
                this.message.alignment = TextAlignmentOptions.Midline;
            }
            else
            {
                this.message.alignment = TextAlignmentOptions.MidlineLeft;
            }
        }

        /// <summary>
        /// 需要保证title和message的位置，在Awake的时候已设置正确
        /// </summary>
        public void SetHeight(float height)
        {
            // Only the frame's height changes and its width is kept. Nothing happens when
            // groupFrame is unassigned.
            if (groupFrame != null)
            {
                groupFrame.sizeDelta = new Vector2(groupFrame.sizeDelta.x, height);
            }
        }

        /// <summary>
        /// Hides the title group and moves the message group up by half the title's height, so a
        /// title 80 high moves the message up 40. The title keeps its size, so each further call
        /// moves the message up again.
        /// </summary>
        public void HiddenTitle()
        {
            if(titleGroupRect && messageGroupRect)
            {
                titleGroupRect.gameObject.SetActive(false);
                messageGroupRect.anchoredPosition += new Vector2(0f, titleGroupRect.sizeDelta.y * 0.5f);
            }
        }

        /// <summary>
        /// The single button goes into the middle slot, btn2, and btn1 and btn3 are hidden.
        /// </summary>
        public void SetOneButton(string pBtnText1, Action<GameObject> pBtnHandler1)
        {
            SetThreeButtons(string.Empty, null, pBtnText1, pBtnHandler1, string.Empty, null);
        }

        /// <summary>
        /// Uses the outer slots btn1 and btn3 and hides btn2.
        /// </summary>
        public void SetTwoButtons(string pBtnText1, Action<GameObject> pBtnHandler1, string pBtnText3, Action<GameObject> pBtnHandler3)
        {
            SetThreeButtons(pBtnText1, pBtnHandler1, string.Empty, null, pBtnText3, pBtnHandler3);
        }

        /// <summary>
        /// For each slot, a null handler hides the button if it is assigned, while a non-null
        /// handler requires both the button and its text field to be assigned. A null or empty
        /// label keeps the text the button already shows.
        /// </summary>
        public void SetThreeButtons(string pBtnText1, Action<GameObject> pBtnHandler1, string pBtnText2, Action<GameObject> pBtnHandler2, string pBtnText3, Action<GameObject> pBtnHandler3)
        {
            if (pBtnHandler1 != null)
            {
                if (!string.IsNullOrEmpty(pBtnText1))
                {
                    this.btn1Text.text = pBtnText1;
                }
                btn1.gameObject.SetActive(true);
                replaceListener(btn1, ref btn1Listener, pBtnHandler1);
            }
            else if (btn1 != null)
            {
                btn1.gameObject.SetActive(false);
            }

            if (pBtnHandler2 != null)
            {
                if (!string.IsNullOrEmpty(pBtnText2))
                {
                    this.btn2Text.text = pBtnText2;
                }
                btn2.gameObject.SetActive(true);
                replaceListener(btn2, ref btn2Listener, pBtnHandler2);
            }
            else if (btn2 != null)
            {
                btn2.gameObject.SetActive(false);
            }

            if (pBtnHandler3 != null)
            {
                if (!string.IsNullOrEmpty(pBtnText3))
                {
                    this.btn3Text.text = pBtnText3;
                }
                btn3.gameObject.SetActive(true);
                replaceListener(btn3, ref btn3Listener, pBtnHandler3);
            }
            else if (btn3 != null)
            {
                btn3.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The listener added by an earlier call is replaced, so one click runs only the latest handler.
        /// </summary>
        private void replaceListener(Button btn, ref UnityAction listener, Action<GameObject> handler)
        {
            if (listener != null)
            {
                btn.onClick.RemoveListener(listener);
            }
            // The wrapper passes this button's GameObject to the handler, so one handler can serve
            // several buttons and tell them apart.
            listener = delegate {
                handler(btn.gameObject);
            };
            btn.onClick.AddListener(listener);
        }

        /// <summary>
        /// Sizes the title background despite the parameter's name, and does nothing when title_bg
        /// is unassigned.
        /// </summary>
        public void setTitleBgSize(Vector2 messageBgSize)
        {
            if (title_bg != null)
            {
                RectTransform message_Tran = title_bg.GetComponent<RectTransform>();
                message_Tran.sizeDelta = messageBgSize;
            }
        }

        public void setMessageBgSize(Vector2 messageBgSize)
        {
            if (message_bg != null)
            {
                RectTransform message_Tran = message_bg.GetComponent<RectTransform>();
                message_Tran.sizeDelta = messageBgSize;
            }
        }

        /// <summary>
        /// Gives each assigned button background the same size and skips unassigned ones.
        /// </summary>
        public virtual void setButtonSize(Vector2 btnSize)
        {
            if (btn1_bg != null)
            {
                RectTransform btn1_Tran = btn1_bg.GetComponent<RectTransform>();
                btn1_Tran.sizeDelta = btnSize;
            }

            if (btn2_bg != null)
            {
                RectTransform btn2_Tran = btn2_bg.GetComponent<RectTransform>();
                btn2_Tran.sizeDelta = btnSize;
            }

            if (btn3_bg != null)
            {
                RectTransform btn3_Tran = btn3_bg.GetComponent<RectTransform>();
                btn3_Tran.sizeDelta = btnSize;
            }         
        }
    }
}
