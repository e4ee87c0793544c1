/*
 * Shows a dialog that takes an ID and a password and switches the game to another account. Both
 * fields are narrowed when editing ends, and the confirm button is enabled only while both hold
 * text. Confirm checks the input locally first, then locks every control while APICall.SwitchUser
 * runs as a coroutine. The callback picks a result dialog by outcome and unlocks the controls. On
 * success the completion dialog sends the app back to the Logo scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Lambda.UGUILibrary;
using Lambda.Net;
using TMPro;
using System.Text.RegularExpressions;

namespace Lambda
{
	public class SwitchUserDialog : UIDialogBase
	{
		private const string Prefab_Path = "Prefabs/Dialog/SwitchUserDialog";

		[SerializeField]
		[Header("Input Obj")]
		private TMP_InputField m_idInputField;

		[SerializeField]
		private TMP_InputField m_passwordInputField;

		[SerializeField]
		[Header("Dialog Obj")]
		private CustomButton m_cancelButton;

		[SerializeField]
		private CustomButton m_confirmButton;

		private bool m_isCommunication;

		/// <summary>
		/// Builds the dialog from the prefab at Prefab_Path through DialogManager.
		/// </summary>
		public static SwitchUserDialog create()
		{
			return DialogManager.Instance.CreateDialog<SwitchUserDialog>(Prefab_Path, false);
		}

		public override IEnumerator OnStartReadyCR()
		{
			m_cancelButton.onClick.AddListener(onClickCancelButton);
			m_confirmButton.onClick.AddListener(onClickConfirmButton);
			// The handler ignores its argument and rewrites the field with its ToNarrow form
			// before it recomputes the confirm button state.
			m_idInputField.onEndEdit.AddListener(delegate(string _)
			{
				m_idInputField.text = m_idInputField.text.ToNarrow();
				onEditEndText();
			});
			m_passwordInputField.onEndEdit.AddListener(delegate(string _)
			{
				m_passwordInputField.text = m_passwordInputField.text.ToNarrow();
				onEditEndText();
			});
			return base.OnStartReadyCR();
		}

		private void onClickCancelButton()
		{
			// Cancel is ignored while m_isCommunication is true.
			if (!m_isCommunication)
			{
				base.OnClose(null);
			}
		}

		private void onClickConfirmButton()
		{
			string text = m_idInputField.text;
			if (text.Length <= 0)
			{
				DialogUtility.ShowCommonDialog("アカウント引継ぎ", "IDが入力されていません", "閉じる", null, DialogCommon.Style.Mini);
				return;
			}
			string text2 = m_passwordInputField.text;
			// Needs 12 to 20 ASCII letters or digits with at least one lowercase letter, one
			// uppercase letter and one digit, so "Abcdefghij12" passes and "abcdefghij12" fails.
			if (!Regex.IsMatch(text2, "^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])[a-zA-Z0-9]{12,20}$"))
			{
				DialogUtility.ShowCommonDialog("アカウント引継ぎ", "パスワードは英字大小、数字の3種を含む12文字以上20文字以内で入力してください", "閉じる", null, DialogCommon.Style.Mini);
				return;
			}
			// Locking the controls stops a second submit or a cancel while the request runs.
			setDialogInteractable(false);
			StartCoroutine(APICall.SwitchUser(delegate(APIResult _result)
			{
				if (_result.isError)
				{
					// Error codes 10001 and 10002 get the wrong-credentials message; every other
					// error gets the generic failure message.
					if (_result.errorCode == "10001" || _result.errorCode == "10002")
					{
						DialogUtility.ShowCommonDialog("アカウント引継ぎ", "引継ぎIDかパスワードが間違っています", "閉じる", null, DialogCommon.Style.Mini);
					}
					else
					{
						DialogUtility.ShowCommonDialog("アカウント引継ぎ", "引継ぎに失敗しました", "閉じる", null, DialogCommon.Style.Mini);
					}
				}
				else
				{
					// The scene change runs only when the player closes the completion dialog,
					// while this dialog closes at once.
					DialogUtility.ShowCommonDialog("アカウント引継ぎ", "引継ぎが完了しました", "閉じる", delegate
					{
						GameManager.getInstance.UI.endScene();
						AppManager.getInstance.changeScene("Logo");
					}, DialogCommon.Style.Mini);
					base.OnClose(null);
				}
				// This runs for every outcome and turns confirm back on even if a field has since
				// been emptied.
				setDialogInteractable(true);
			}, text, text2));
		}

		private void setDialogInteractable(bool isInteractable)
		{
			m_idInputField.interactable = isInteractable;
			m_passwordInputField.interactable = isInteractable;
			m_cancelButton.interactable = isInteractable;
			m_confirmButton.interactable = isInteractable;
		}

		private void onEditEndText()
		{
			m_confirmButton.interactable = (!string.IsNullOrEmpty(m_idInputField.text) && !string.IsNullOrEmpty(m_passwordInputField.text));
		}
	}
}
