/*
 * A matchmaking wait dialog with a cancel button and an updatable message line. Init shows the
 * cancel button and registers a handler that runs the optional onCancel action and then closes the
 * dialog. OnStartReadyCR waits frame by frame until the base class's animParentTrans is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda.UGUILibrary
{
/// <summary>
/// ダイアログ
/// </summary>
public class BattleMatchingSearchingDialog : UIDialogBase {
    public Button btnCancel;

    [SerializeField] protected TextMeshProUGUI updateMsgText;    // アップデートメッセージテキスト

    /// <summary>
    /// ダイアログの初期化
    /// </summary>
    public void Init(Action onCancel) {
        btnCancel.gameObject.SetActive(true);
        // AddListener appends, so each Init call adds another handler to the button.
        btnCancel.onClick.AddListener(() => {
            if(onCancel != null) {
                onCancel();
            }
            // Closes after the cancel action, whether or not one was given.
            OnClose();
        });
    }

    /// <summary>
    /// 表示開始時の処理．各パーツの表示の更新などに使います
    /// </summary>
    public override IEnumerator OnStartReadyCR() {
        // Yields one frame at a time until animParentTrans is set, and never ends if it stays
        // null.
        while (animParentTrans == null) { yield return null; }
    }

    /// <summary>
    /// メッセージ文更新
    /// </summary>
    /// <param name="updateMsg"></param>
    public void UpdateMessage(string updateMsg) {
        updateMsgText.text = updateMsg;
    }

    /// <summary>
    /// メッセージ文クリア
    /// </summary>
    public void ClearMessage() {
        updateMsgText.text = String.Empty;
    }
}
}
