/*
 * A popup built on UIPopupBase that fills in a title, a message and up to three buttons, and
 * resizes its frame and backgrounds. SetMessage measures the height of a single line to choose
 * centred or left alignment. SetOneButton and SetTwoButtons both route through SetThreeButtons,
 * which shows or hides each button slot depending on whether its handler is null.
 */
namespace Lambda.UGUILibrary
{
	using System;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class PopupCommon : UIPopupBase
	{
		[SerializeField]
		protected RectTransform titleGroupRect;

		[SerializeField]
		protected RectTransform messageGroupRect;

		[SerializeField]
		protected TextMeshProUGUI title;

		[SerializeField]
		protected TextMeshProUGUI message;

		[SerializeField]
		protected TextMeshProUGUI btn1Text;

		[SerializeField]
		protected TextMeshProUGUI btn2Text;

		[SerializeField]
		protected TextMeshProUGUI btn3Text;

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
			get { return this.message; }
		}

		public void SetMessage(string message)
		{
			if (message == null)
			{
				return;
			}
			// One character's preferred height gives the height of a single line, which the
			// comparison below uses.
			this.message.text = "A";
			float singleHeight = this.message.preferredHeight;
			this.message.text = message;
			//判斷是否超過一行的高度來調整對齊方式
			if (singleHeight == this.message.preferredHeight)
			{
				//置中
				this.message.alignment = TextAlignmentOptions.Midline;
			}
			else
			{
				//置左
				this.message.alignment = TextAlignmentOptions.MidlineLeft;
			}
		}

		/// <summary>
		/// Only the height changes and the width is kept. Nothing happens if groupFrame is
		/// unassigned.
		/// </summary>
		public void SetHeight(float height)
		{
			if (groupFrame != null)
			{
				groupFrame.sizeDelta = new Vector2(groupFrame.sizeDelta.x, height);
			}
		}

		public void HiddenTitle()
		{
			if (titleGroupRect && messageGroupRect)
			{
				titleGroupRect.gameObject.SetActive(false);
				// Raises the message group by half the hidden title's height. For example, a title
				// 60 units tall moves the message by 30.
				messageGroupRect.anchoredPosition += new Vector2(0, titleGroupRect.sizeDelta.y * 0.5f);
			}

		}

		/// <summary>
		/// A single button goes in the middle slot 2, and slots 1 and 3 are hidden.
		/// </summary>
		public void SetOneButton(string pBtnText1, Action<GameObject> pBtnHandler1)
		{
			this.SetThreeButtons(string.Empty, null, pBtnText1, pBtnHandler1, string.Empty, null);
		}

		/// <summary>
		/// Two buttons go in the outer slots 1 and 3, and the middle slot is hidden.
		/// </summary>
		public void SetTwoButtons(string pBtnText1, Action<GameObject> pBtnHandler1, string pBtnText3, Action<GameObject> pBtnHandler3)
		{
			this.SetThreeButtons(pBtnText1, pBtnHandler1, string.Empty, null, pBtnText3, pBtnHandler3);
		}

		public void SetThreeButtons(string pBtnText1, Action<GameObject> pBtnHandler1,
									string pBtnText2, Action<GameObject> pBtnHandler2,
									string pBtnText3, Action<GameObject> pBtnHandler3)
		{
			// The handler alone decides whether a slot is visible. Null or empty text keeps the
			// label already on the button. Each call adds a listener without removing earlier
			// ones.
			if (pBtnHandler1 != null)
			{
				if (!string.IsNullOrEmpty(pBtnText1))
				{
					btn1Text.text = pBtnText1;
				}
				btn1.gameObject.SetActive(true);
				btn1.onClick.AddListener(() =>
				{
					// Passes the clicked button's GameObject so a shared handler can tell which
					// button was pressed.
					pBtnHandler1(btn1.gameObject);
				});
			}
			else
			{
				btn1.gameObject.SetActive(false);
			}

			if (pBtnHandler2 != null)
			{
				if (!string.IsNullOrEmpty(pBtnText2))
				{
					btn2Text.text = pBtnText2;
				}
				btn2.gameObject.SetActive(true);
				btn2.onClick.AddListener(() =>
				{					
					pBtnHandler2(btn2.gameObject);
				});
			}
			else
			{
				btn2.gameObject.SetActive(false);
			}

			if (pBtnHandler3 != null)
			{
				if (!string.IsNullOrEmpty(pBtnText3))
				{
					btn3Text.text = pBtnText3;
				}
				btn3.gameObject.SetActive(true);				
				btn3.onClick.AddListener(() =>
				{
					pBtnHandler3(btn3.gameObject);
				});
			}
			else
			{
				btn3.gameObject.SetActive(false);
			}
		}


		/// <summary>
		/// Sets the title background's sizeDelta to the given size, and skips this when title_bg is
		/// unassigned.
		/// </summary>
		public void setTitleBgSize(Vector2 messageBgSize)
		{
			if (title_bg != null)
			{
				RectTransform _rt = title_bg.GetComponent<RectTransform>();
				_rt.sizeDelta = messageBgSize;
			}
		}


		public void setMessageBgSize(Vector2 messageBgSize)
		{
			if (message_bg != null)
			{
				RectTransform _rt = message_bg.GetComponent<RectTransform>();
				_rt.sizeDelta = messageBgSize;
			}
		}

		/// <summary>
		/// Gives every assigned button background the same size and skips any slot left unassigned.
		/// </summary>
		public virtual void setButtonSize(Vector2 btnSize)
		{
			if (btn1_bg != null)
			{
				RectTransform _rt = btn1_bg.GetComponent<RectTransform>();
				_rt.sizeDelta = btnSize;
			}

			if (btn2_bg != null)
			{
				RectTransform _rt = btn2_bg.GetComponent<RectTransform>();
				_rt.sizeDelta = btnSize;
			}

			if (btn3_bg != null)
			{
				RectTransform _rt = btn3_bg.GetComponent<RectTransform>();
				_rt.sizeDelta = btnSize;
			}

		}
	}
}
