/*
 * Builds and drives the player profile menu: createInstance loads and parents the prefab, then
 * initialize fills the view from GameManager's user data and wires every button. Name and comment
 * edits open a shared editing popup. Its decide button runs checkTextAndOpenErrorDialog, then a
 * yes/no dialog, then the onProfileUpdate coroutine, which writes the new text into the user data,
 * calls APICall.UpdateProfil and restores the old text on error. The awaken toggle flips
 * _evolutionFlg and the user's favoriteHeroIsAwaken together before sending the same update call.
 * setFavoriteCharacterImage keys on m_userFavoriteCharacterId, so initialize sets that before the
 * first draw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Lambda.UGUILibrary;
using Lambda.Net;

namespace Lambda
{
    public class UIMenuProfileController : MonoBehaviour
    {
        /// <summary>
        /// View holding every label, button and image this controller reads and writes; it must be
        /// assigned in the prefab, since nothing here creates or finds it.
        /// </summary>
        [SerializeField]
        private UIMenuProfileView m_profileView;

        /// <summary>
        /// Selects which user field an edit targets; onProfileUpdate and
        /// checkTextAndOpenErrorDialog branch on it for the backup, the length limit and the dialog
        /// labels.
        /// </summary>
        private enum ProfileType
        {
            Name,
            Comment
        }

        /// <summary>
        /// Character ID of the favorite hero, used as the image lookup key; it keeps its previous
        /// value when getHero finds no hero.
        /// </summary>
        private string m_userFavoriteCharacterId = string.Empty;
        /// <summary>
        /// Labels inserted into the completion dialog text that onProfileUpdate builds at its end.
        /// </summary>
        private const string PROFILE_USER_NAME = "ユーザー名";
        private const string PROFILE_USER_COMMENT = "ユーザーコメント";
        /// <summary>
        /// Whether the awakened card is shown; the evolution button keeps it equal to the user's
        /// favoriteHeroIsAwaken so the image load callback can detect a later toggle.
        /// </summary>
        private bool _evolutionFlg = false;

        /// <summary>
        /// Loads the profile prefab by resource path, instantiates it under parent and calls
        /// initialize, so the returned controller is ready to use; the prefab root must carry this
        /// component or GetComponent returns null and initialize throws.
        /// </summary>
        public static UIMenuProfileController createInstance(GameObject parent)
        {
            string path = "Prefabs/UI/Menu/UIMenuProfile";
            GameObject loadObj = (GameObject)LoadManager.load(path);
            GameObject instane = UnityEngine.Object.Instantiate<GameObject>(loadObj);

            // Passing false keeps the prefab's local transform values instead of its world
            // position, so the menu sits relative to parent and is then placed at its local
            // origin.
            instane.transform.SetParent(parent.transform, false);
            instane.transform.localPosition = Vector3.zero;

            UIMenuProfileController controller = instane.GetComponent<UIMenuProfileController>();
            controller.initialize();

            return controller;
        }

        /// <summary>
        /// Copies the current user data into the view once and registers all button listeners;
        /// calling it again would add a second set of listeners to the same buttons.
        /// </summary>
        public void initialize()
        {
            UserGameInfo userGameInfo = GameManager.getInstance.user;

            // ユーザー名
            m_profileView.userNameText.text = userGameInfo.userInfo.userName;
            // ユーザーコメント
            m_profileView.userCommentText.text = userGameInfo.userBaseInfo.userComment;

            // 覚醒後きられかどうか
            _evolutionFlg = userGameInfo.userHeroInfo.favoriteHeroIsAwaken;

            // お気に入りキャラ
            long favoriteCharaId = userGameInfo.userHeroInfo.favoriteCharaId;
            // getHero can return null, and both the image key and the evolution button state below
            // handle that case.
            HeroInfo favoriteHero = userGameInfo.userHeroInfo.getHero(favoriteCharaId);
            if (favoriteHero != null)
            {
                m_userFavoriteCharacterId = favoriteHero.characterID;
            }

            // Drawn only after m_userFavoriteCharacterId is set, since the image lookup uses it.
            setFavoriteCharacterImage(_evolutionFlg);

            // 進化ボタンの表示
            if (!_evolutionFlg)
            {
                // 現在覚醒前なので覚醒後への切り替えボタンを表示
                m_profileView.evolutionBtnText.text = "覚醒後に切り替え";
                // Before awakening, switching is allowed only if the favorite hero has awakened;
                // with no hero found the button stays disabled.
                if (favoriteHero != null)
                {
                    // if being activated.
                    m_profileView.evolutionButton.interactable = favoriteHero.isAwaken;
                }
                else
                {
                    // when disabling.
                    m_profileView.evolutionButton.interactable = false;
                }
            }
            else
            {
                // 現在覚醒後なので覚醒前への切り替えボタンを表示
                m_profileView.evolutionBtnText.text = "覚醒前に切り替え";
                // 常に覚醒前に戻すことができるので、ボタンはその時選択してるキャラの進化度合に依存せず、有効
                m_profileView.evolutionButton.interactable = true;
            }

            // ユーザーID
            m_profileView.userIdText.text = userGameInfo.userInfo.printableUserID.ToString();

            // ユーザー名変更ボタン
            m_profileView.userNameEditingButton.onClick.AddListener(() =>
            {
                // The popup is placed on the canvas named UIFrontCanvas in the my-page layer set;
                // FirstOrDefault yields null when none matches, which leads to the back-to-title
                // error dialog.
                GameObject uiCanvas =
                    GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases
                        .Where(x => x.name == "UIFrontCanvas")
                        .FirstOrDefault();

                if (uiCanvas != null)
                {
                    // loadAndCreatePopup runs as a coroutine and hands over the created popup, so
                    // all listener setup below happens only after loading finishes.
                    StartCoroutine(UICommentEditingPopup.loadAndCreatePopup(uiCanvas, popUp =>
                    {
                        // テキストの設定
                        popUp.title.text = "ユーザー名の変更";
                        // The displayed limit of 10 matches the name textLimit in
                        // checkTextAndOpenErrorDialog; changing one means changing the other.
                        popUp.limitText.text = $"最大{10}文字";

                        // 入力時押せるまでは決定ボタンは押せないようにする
                        popUp.decideButton.interactable = false;
                        // Recolors the decide label to match its disabled state; every
                        // interactable change below is followed by this call.
                        popUp.changeDecideButtonTextColor(popUp.decideButton.interactable);

                        // 決定
                        popUp.decideButton.onClick.AddListener(() =>
                        {
                            // Blocks a second update from repeated yes taps; it is shared only by
                            // the two dialog callbacks created on this one decide click.
                            bool isCommunication = false;
                            // 入力文字にNG文字が含まれていた場合、ダイアログを出して以下の処理を行わない
                            if (checkTextAndOpenErrorDialog(popUp.inputText.text, ProfileType.Name, popUp.transform))
                                return;

                            // The confirmation stays open during the request because it does not
                            // close itself; onProfileUpdate closes it through dlg once the call
                            // returns.
                            DialogUtility.ShowCommonDialogWithoutAutoClose(
                                "ユーザー名の変更確認",
                                "ユーザー名を変更します。よろしいですか",
                                "はい",
                                (GameObject obj, DialogCommon dlg) =>
                                {
                                    if (isCommunication)
                                        return;

                                    isCommunication = true;

                                    IEnumerator onUpdate = onProfileUpdate(m_profileView, popUp, dlg, ProfileType.Name);
                                    StartCoroutine(onUpdate);
                                },
                                "いいえ",
                                (GameObject obj, DialogCommon dlg) =>
                                {
                                    // 通信中
                                    if (isCommunication)
                                        return;

                                    // The no button closes the dialog only while no update is
                                    // running.
                                    dlg.OnClose(null, false);

                                },
                                DialogCommon.Style.Mini);
                        });

                        // キャンセル
                        popUp.cancelButton.onClick.AddListener(() => popUp.OnClose(null));

                        // ポップアップ閉じる
                        popUp.closeButton.onClick.AddListener(() => popUp.OnClose(null));

                        // 入力フィールドをタップした時
                        popUp.tapField.onClick.AddListener(() =>
                        {
                            // Tapping clears the shown text and focuses the real input field, so
                            // typing starts from empty.
                            popUp.inputText.text = string.Empty;
                            popUp.inputField.ActivateInputField();
                        });

                        // テキストが入力された時
                        popUp.inputField.onEndEdit.AddListener(
                            (inputFieldText) =>
                            {
                                // onEndEdit passes the final field text; empty text restores the
                                // placeholder and disables decide, so decide cannot be pressed
                                // until something has been entered.
                                if (inputFieldText == string.Empty)
                                {
                                    // 未入力の時プレイスホルダーを表示
                                    popUp.inputText.text = "タップで入力";

                                    // 未入力の時決定ボタンを押せなくする
                                    popUp.decideButton.interactable = false;
                                }
                                else
                                {
                                    // 入力時入力情報を表示
                                    popUp.inputText.text = inputFieldText;

                                    // 入力時決定ボタンを押せるようにする
                                    popUp.decideButton.interactable = true;
                                }

                                popUp.changeDecideButtonTextColor(popUp.decideButton.interactable);
                            }
                        );
                    }));
                }
                else
                {
                    DialogUtility.ShowErrorDialogBackTitle();
                }
            });

            // ユーザーコメント変更ボタン
            m_profileView.userCommentEditingButton.onClick.AddListener(() =>
            {
                // Same canvas lookup and null handling as the name edit button.
                GameObject uiCanvas =
                    GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases
                        .Where(x => x.name == "UIFrontCanvas")
                        .FirstOrDefault();

                if (uiCanvas != null)
                {
                    StartCoroutine(UICommentEditingPopup.loadAndCreatePopup(uiCanvas, popUp =>
                    {
                        // テキストの設定
                        popUp.title.text = "ユーザーコメントの変更";
                        // The displayed limit of 17 matches the comment textLimit in
                        // checkTextAndOpenErrorDialog.
                        popUp.limitText.text = $"最大{17}文字";

                        // 入力時押せるまでは決定ボタンは押せないようにする
                        popUp.decideButton.interactable = false;
                        popUp.changeDecideButtonTextColor(popUp.decideButton.interactable);

                        // 決定
                        popUp.decideButton.onClick.AddListener(() =>
                        {
                            bool isCommunication = false;

                            // 入力文字にNG文字が含まれていた場合、ダイアログを出して以下の処理を行わない
                            if (checkTextAndOpenErrorDialog(popUp.inputText.text, ProfileType.Comment, popUp.transform))
                                return;

                            // Same confirmation flow as the name edit, with ProfileType.Comment
                            // routing the update to userComment.
                            DialogUtility.ShowCommonDialogWithoutAutoClose(
                                "ユーザコメントの変更確認",
                                "ユーザコメントを変更します。よろしいですか",
                                "はい",
                                (GameObject obj, DialogCommon dlg) =>
                                {
                                    if (isCommunication)
                                        return;

                                    isCommunication = true;

                                    IEnumerator onUpdate = onProfileUpdate(m_profileView, popUp, dlg, ProfileType.Comment);
                                    StartCoroutine(onUpdate);
                                },
                                "いいえ",
                                (GameObject obj, DialogCommon dlg) =>
                                {
                                    // 通信中
                                    if (isCommunication)
                                        return;

                                    dlg.OnClose(null, false);
                                },
                                DialogCommon.Style.Mini);
                        });

                        // キャンセル
                        popUp.cancelButton.onClick.AddListener(() => popUp.OnClose(null));

                        // ポップアップ閉じる
                        popUp.closeButton.onClick.AddListener(() => popUp.OnClose(null));

                        // 入力フィールドをタップした時
                        popUp.tapField.onClick.AddListener(() =>
                        {
                            popUp.inputText.text = string.Empty;
                            popUp.inputField.ActivateInputField();
                        });

                        // テキストが入力された時
                        popUp.inputField.onEndEdit.AddListener(
                            (inputFieldText) =>
                            {
                                if (inputFieldText == string.Empty)
                                {
                                    // 未入力の時プレイスホルダーを表示
                                    popUp.inputText.text = "タップで入力";

                                    // 未入力の時決定ボタンを押せなくする
                                    popUp.decideButton.interactable = false;
                                }
                                else
                                {
                                    // 入力時入力情報を表示
                                    popUp.inputText.text = inputFieldText;

                                    // 入力時決定ボタンを押せるようにする
                                    popUp.decideButton.interactable = true;
                                }

                                popUp.changeDecideButtonTextColor(popUp.decideButton.interactable);
                            }
                        );
                    }));
                }
                else
                {
                    DialogUtility.ShowErrorDialogBackTitle();
                }
            });

            // 進化ボタン
            m_profileView.evolutionButton.onClick.AddListener(() =>
            {
                // Both the local flag and the user's favoriteHeroIsAwaken are flipped before the
                // request starts; the success branch reads _evolutionFlg to choose the image and
                // label.
                _evolutionFlg = !_evolutionFlg;
                userGameInfo.userHeroInfo.favoriteHeroIsAwaken = _evolutionFlg;
                StartCoroutine(APICall.UpdateProfil(
                    (APIResult _result) =>
                    {
                        // On error only the failure popup appears; the image, label and my-page
                        // hero display are not refreshed.
                        if (_result.isError)
                        {
                            DialogUtility.ShowCommmonMiniPopup(this.transform, "プロフィールの更新に失敗しました", null);
                            return;
                        }

                        // Redraws the card in the new state, then asks my-page to refresh its
                        // favorite hero display when my-page exists.
                        setFavoriteCharacterImage(_evolutionFlg);
                        MyPageMapMain myPageMapMain = GameManager.getInstance.UI.myPageMapMain;
                        if (myPageMapMain != null)
                        {
                            myPageMapMain.showFaivorHero();
                        }

                        // The label names the opposite state, because the button always switches
                        // away from what is currently shown.
                        if (_evolutionFlg)
                        {
                            // 現在覚醒後なので覚醒前への切り替えボタンを表示
                            m_profileView.evolutionBtnText.text = "覚醒前に切り替え";
                            DialogUtility.ShowCommonDialog("覚醒後に切り替え", "覚醒後に切り替えました", "はい", (Action)null, DialogCommon.Style.Default);
                        }
                        else
                        {
                            // 現在覚醒前なので覚醒後への切り替えボタンを表示
                            m_profileView.evolutionBtnText.text = "覚醒後に切り替え";
                            DialogUtility.ShowCommonDialog("覚醒前に切り替え", "覚醒前に切り替えました", "はい", (Action)null, DialogCommon.Style.Default);
                        }
                    }));
            });

            // 武将変更ボタン
            m_profileView.favoriteCharaChangeButton.onClick.AddListener(() =>
            {
                // Yes moves my-page to the character screen, where the favorite is changed; no
                // only closes the dialog.
                DialogUtility.ShowCommonDialog(
                    "お気に入り武将の変更",
                    "お気に入り武将を変更しますか",
                    "はい",
                    _ =>
                    {
                        var myPageMapMain = GameManager.getInstance.UI.myPageMapMain;

                        myPageMapMain.changeUI(
                            UIControlBase.TYPE.CHARACTER,
                            null,
                            null,
                            false,
                            null);

                    },
                    "いいえ",
                    (Action<GameObject>)null, DialogCommon.Style.Mini);
            });

            // IDコピー
            m_profileView.copyButton.onClick.AddListener(() =>
            {
                // Copies the printable user ID to the system clipboard as text, then confirms with
                // a dialog.
                GUIUtility.systemCopyBuffer = GameManager.getInstance.user.userInfo.printableUserID.ToString();
                DialogUtility.ShowCommonDialog(
                    "ユーザーID",
                    "ユーザIDをコピーしました",
                    "はい",
                    (Action)null, DialogCommon.Style.Mini);
            });
        }

        /// <summary>
        /// Runs one profile update: keeps the old value, writes the popup's input into the user
        /// data, waits for APICall.UpdateProfil, then shows an error popup or a success dialog. The
        /// confirmation dialog is closed in both outcomes, but the edit popup is closed only on
        /// success, so the user can correct the text and try again.
        /// </summary>
        private IEnumerator onProfileUpdate(UIMenuProfileView profileView, UICommentEditingPopup popUp, DialogCommon dialog, ProfileType changeProfileType)
        {
            UserGameInfo userGameInfo = GameManager.getInstance.user;

            // 失敗時元に戻す
            string backup = string.Empty;
            // The new value is written before the call and the old one kept in backup, so the
            // error callback can restore it.
            if (changeProfileType == ProfileType.Name)
            {
                backup = userGameInfo.userInfo.userName;
                userGameInfo.userInfo.userName = popUp.inputField.text;
            }
            else if (changeProfileType == ProfileType.Comment)
            {
                backup = userGameInfo.userBaseInfo.userComment;
                userGameInfo.userBaseInfo.userComment = popUp.inputField.text;
            }

            // メニューを開けるかどうか
            bool cancelOpenMenu = false;

            // エラー番号は文字数オーバーシリアライズ時
            bool isOverLength = false;
            // Error code "100" sets isOverLength and "101" sets isIncludeNGWord; any other error
            // code leaves both false and ends in the generic failure message.
            bool isIncludeNGWord = false;

            // The callback only records results in these locals; the dialogs are shown after the
            // yield, once the call has finished.
            var _finishCallback = new UnityAction<APIResult>(
                (APIResult _result) =>
                {
                    if (_result.isError)
                    {
                        if (changeProfileType == ProfileType.Name)
                        {
                            userGameInfo.userInfo.userName = backup;
                        }
                        else if (changeProfileType == ProfileType.Comment)
                        {
                            userGameInfo.userBaseInfo.userComment = backup;
                        }

                        // 文字数オーバーかどうかのエラーならフラグ立てとく
                        isOverLength = _result.errorCode == "100";
                        isIncludeNGWord = _result.errorCode == "101";

                        cancelOpenMenu = true;
                        return;
                    }
                });
            // Yielding the API enumerator nests it in this coroutine, so the lines below run only
            // after the callback has set the flags.
            yield return APICall.UpdateProfil(_finishCallback);

            // 通信が終わったら確認ダイアログ閉じる
            dialog.OnClose(null, false);

            // エラーなら
            if (cancelOpenMenu)
            {
                // Error popups are attached to the edit popup, which stays open.
                if (isOverLength)
                {
                    DialogUtility.ShowCommmonMiniPopup(popUp.transform, "文字数が長すぎます", null);
                }
                else if (isIncludeNGWord)
                {
                    DialogUtility.ShowCommmonMiniPopup(popUp.transform, "使用不可能な文字列が含まれています", null);
                }
                else
                {
                    DialogUtility.ShowCommmonMiniPopup(popUp.transform, "プロフィールの更新に失敗しました", null);
                }

                yield break;
            }

            // 終了ダイアログ作成
            string changeProfileName = string.Empty;
            // For example, Comment picks PROFILE_USER_COMMENT, which both the header and the body
            // text below are built around.
            if (changeProfileType == ProfileType.Name)
            {
                changeProfileName = PROFILE_USER_NAME;
            }
            else if (changeProfileType == ProfileType.Comment)
            {
                changeProfileName = PROFILE_USER_COMMENT;
            }
            string headerText = $"{changeProfileName}の変更完了";
            string mainText = $"{changeProfileName}の変更が完了しました。";
            DialogUtility.ShowCommonDialog(
                headerText,
                mainText,
                "はい",
                (Action)null, DialogCommon.Style.Mini);

            // テキストの更新
            if (changeProfileType == ProfileType.Name)
            {
                // The label is refreshed from user data, which now holds the accepted input.
                profileView.userNameText.text = userGameInfo.userInfo.userName;
            }
            else if (changeProfileType == ProfileType.Comment)
            {
                profileView.userCommentText.text = userGameInfo.userBaseInfo.userComment;
            }

            popUp.OnClose(null);
            yield return null;
        }

        /// <summary>
        /// 文字数がリミットを超えているかどうかのチェックと、使用不可能文字を含んでいないかのチェック
        /// </summary>
        private bool checkTextAndOpenErrorDialog(string text, ProfileType changeProfileType, Transform errorDialogParent)
        {
            // リミット文字列
            int textLimit = 10;

            // The limit is 10 for names and 17 for comments, the same numbers the popups display.
            if (changeProfileType == ProfileType.Comment)
            {
                textLimit = 17;
            }

            // The second argument is true only for names; a true result means the text is
            // rejected.
            bool checkText = Util.checkNGWord(text, changeProfileType == ProfileType.Name);

            // Length only chooses the message: a rejected 20-character comment exceeds 17 and gets
            // the too-long text, while a rejected 5-character name gets the unusable-characters
            // text. The length comparison does not by itself decide the result.
            if (checkText)
            {
                // 言葉がNG文字を含んでいる場合ダイアログを追加して終わりにする
                DialogUtility.ShowCommmonMiniPopup(errorDialogParent,
                    text.Length > textLimit ? "文字数が制限よりも多いです" : "使用できない文字が含まれています", null);
            }

            // True makes the decide handler stop before the confirmation dialog.
            return checkText;
        }

        /// <summary>
        /// Shows the awakened or normal card image for m_userFavoriteCharacterId, applying it at
        /// once when getImageWithLoad returns one and otherwise waiting for the load callback.
        /// </summary>
        private void setFavoriteCharacterImage(bool isAwake)
        {
            // 進化表示判定
            UIResourceStorage.ImageResourceCategory imageCategory = UIResourceStorage.ImageResourceCategory.CharaCard;
            if (isAwake)
            {
                imageCategory = UIResourceStorage.ImageResourceCategory.AwakenCharaCard;
            }

            //  画像のセット
            bool nowAwaken = isAwake;
            ImageContainer resultImageContainer =
                UIResourceStorage.getInstance().getImageWithLoad(
                    m_userFavoriteCharacterId,
                    imageCategory,
                    () =>
                    {
                        // 進化状態が変更されてたらなにもしない
                        if (nowAwaken != GameManager.getInstance.user.userHeroInfo.favoriteHeroIsAwaken)
                        {
                            return;
                        }

                        // The callback receives no image, so it looks up the loaded one again by
                        // the same key and category.
                        ImageContainer resultImageContainer2 =
                            UIResourceStorage.getInstance().getImage(m_userFavoriteCharacterId, imageCategory);

                        if (resultImageContainer2 != null)
                        {
                            m_profileView.favoriteCharaImage.sprite = resultImageContainer2.sprite;
                            m_profileView.favoriteCharaImage.material = resultImageContainer2.material;
                        }
                    }
                );

            // A non-null result means the image was already available, and it is applied right
            // away.
            if (resultImageContainer != null)
            {
                m_profileView.favoriteCharaImage.sprite = resultImageContainer.sprite;
                m_profileView.favoriteCharaImage.material = resultImageContainer.material;
            }
        }
    }
}
