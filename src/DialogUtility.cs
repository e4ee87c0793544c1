/*
 * Builds the game's dialogs and popups from prefab paths and returns the created component so the
 * caller can adjust it further. Most helpers ask DialogManager.Instance.CreateDialog for the
 * prefab, while the popup helpers use UIPopupBase.CreatePopup under a parent Transform the caller
 * supplies. Each helper then sets title and message, and wires the buttons through SetOneButton or
 * SetTwoButtons. The handler it wraps around the caller's callback usually closes the dialog first
 * and then invokes the callback. The WithoutAutoClose variants, and the withoutAutoClose style
 * flag of the system error dialog, leave closing to the caller.
 */
using UnityEngine;
using System;
using TMPro;
using Lambda.Net;
using Lambda.UGUILibrary;

namespace Lambda
{
    /// <summary>
    /// Stateless static helper: every public method builds a fresh dialog or popup on each call and
    /// keeps no reference to it afterwards.
    /// </summary>
    public class DialogUtility
    {
        //ダイアログ
        public const string Prefab_Path_DialogCommon = "Prefabs/Dialog/DialogCommon";
        /// <summary>
        /// Loaded here by the two private ShowBattleCommonDialog overloads instead of DialogCommon,
        /// unless the Mini style redirects them to the shared mini prefab.
        /// </summary>
        public const string Prefab_Path_DialogCommonBattle = "Prefabs/Dialog/DialogCommonBattle";
        public const string Prefab_Path_DialogCommonMini = "Prefabs/Dialog/DialogCommonMini";
        /// <summary>
        /// Instantiated through UIPopupBase.CreatePopup by ShowCommmonMiniPopup rather than through
        /// DialogManager.
        /// </summary>
        public const string Prefab_Path_CommonMiniPopup = "Prefabs/UI/Dialog/CommonMiniPopup";
        public const string Prefab_Path_HeroTraining = "Prefabs/UI/Hero/HeroTraining";
        public const string Prefab_Path_HeroTrainingDialog = "Prefabs/UI/Hero/HeroTrainingDialog";
        public const string Prefab_Path_HeroTrainingSuccess = "Prefabs/UI/Hero/HeroTrainingSuccess";
        public const string Prefab_Path_SortPopUp = "Prefabs/UI/UIItem/UISortPopUp";
        public const string Prefab_Path_HeroConceded = "Prefabs/UI/Hero/HeroConceded";
        public const string Prefab_Path_HeroConcededDialog = "Prefabs/UI/Hero/HeroConcededDialog";
        public const string Prefab_Path_HeroConcededSuccess = "Prefabs/UI/Hero/HeroConcededSuccess";
        public const string Prefab_Path_HeroInfoView = "Prefabs/UI/Hero/UIHeroInfo";
        public const string Prefab_Path_HeroRevolutionDialog = "Prefabs/UI/Hero/HeroRevolutionDialog";
        public const string Prefab_Path_HeroRevolutionInfo = "Prefabs/UI/Hero/HeroRevolutionInfo";
        public const string Prefab_Path_HeroReleaceDialog = "Prefabs/UI/Hero/HeroReleaceDialog";
        public const string Prefab_Path_HeroSingleReleaceDialog = "Prefabs/UI/Hero/HeroSingleReleaceDialog";
        public const string Prefab_Path_HeroRevolutionSuccessDialog = "Prefabs/UI/Hero/HeroRevolutionSuccessDialog";
        public const string Prefab_Path_EquipmentSelect = "Prefabs/UI/Hero/EquipmentSelect";
        public const string Prefab_Path_EquipmentChangeCheckDialog = "Prefabs/UI/Hero/EquipmentChangeCheckDialog";
        public const string Prefab_Path_EquipDialog = "Prefabs/UI/Hero/EquipDialog";
        /// <summary>
        /// Shared by both ShowCommonPopup overloads, which parent it under the Transform the caller
        /// passes.
        /// </summary>
        public const string Prefab_Path_PopupCommon = "Prefabs/Popup/PopupCommon";
        public const string Prefab_Path_BaseMoveCountMaxDialog = "Prefabs/UI/Search/BaseMoveCountMaxDialog";
        public const string Prefab_Path_BaseMoveDialog = "Prefabs/UI/Search/BaseMoveDialog";
        public const string Prefab_Path_BaseMoveedDialog = "Prefabs/UI/Search/BaseMoveedDialog";
        public const string Prefab_Path_GetActorDialog = "Prefabs/UI/Search/GetActorDialog";
        public const string Prefab_Path_GetActorResultDialog = "Prefabs/UI/Search/GetActorResultDialog";
        public const string Prefab_Path_MaterialErrorDialog = "Prefabs/UI/MaterialErrorDialog";
        public const string Prefab_Path_MoneyErrorDialog = "Prefabs/UI/Search/MoneyErrorDialog";
        public const string Prefab_Path_SearchDialog = "Prefabs/UI/Search/SearchDialog";
        public const string Prefab_Path_Start_Y_MAP_Dialog = "Prefabs/UI/Search/Start_Y_MAP_Dialog";
        public const string Prefab_Path_UpdateLocationDialog = "Prefabs/UI/Search/UpdateLocationDialog";
        public const string Prefab_Path_SearchCheckDialog = "Prefabs/UI/Search/SearchCheckDialog";
        public const string Prefab_Path_FacilityUpdateStartDialog = "Prefabs/UI/FacilityUpdate/UIFacilityUpdateStartDialog";
        public const string Prefab_Path_FacilityUpdateUseMoneyDialog = "Prefabs/UI/FacilityUpdate/UIFacilityUpdateUseMoneyDialog";
        public const string Prefab_Path_EquipmentDialog = "Prefabs/UI/Menu/UIEquipmentDialog";
        public const string Prefab_Path_SearchCountDialog = "Prefabs/UI/Search/SearchCountDialog";
        public const string Prefab_Path_EstablishmentDialog = "Prefabs/HUD/commonUi/EstablishmentDialog";
        public const string Prefab_Path_GachaCheckDialog = "Prefabs/HUD/commonUi/GachaCheckDialog";
        public const string Prefab_Path_IAPMonenyErrorDialog = "Prefabs/UI/Search/IAPMonenyErrorDialog";
        public const string Prefab_Path_BattleMatchingSearchingDialog = "Prefabs/UI/Battle/BattleMatchingSearchingDialog";
        public const string Prefab_Path_BattleResultPVPDialog = "Prefabs/UI/Battle/BattleResultPVPDialog";
        public const string Prefab_Path_BattlePVPArenaRankImageDialog = "Prefabs/UI/Battle/BattlePVPArenaRankImageDialog";
        public const string Prefab_Path_BattlePVPArenaRankDialog = "Prefabs/UI/Battle/BattlePVPArenaRankDialog";
        public const string Prefab_Path_BattlePVPRankingDialog = "Prefabs/UI/Battle/BattlePVPRankingDialog";
       
        /// <summary>
        /// The system error dialog picks one of these three sizes from the Mini, Medium and Large
        /// flags of its style argument.
        /// </summary>
        public const string Prefab_Path_SystemError_Mini = "Prefabs/Dialog/DialogSystemError_Mini";
        public const string Prefab_Path_SystemError_Medium = "Prefabs/Dialog/DialogSystemError_Medium";
        public const string Prefab_Path_SystemError_Large = "Prefabs/Dialog/DialogSystemError_Large";
        public const string Prefab_Path_Loading = "Prefabs/Dialog/DialogLoading";
        public const string Prefab_Path_Download = "Prefabs/Dialog/DialogDownload";


        // 引数を含む update排除のため ダミー
        private static Action avx;

        // Dialog



		// システムエラーダイアログ 1
		public static DialogSystemError ShowSystemErrorDialog( string pTitle, string pMessage, string btnConfirmText, Action<bool> onConfirm ,
			Lambda.UGUILibrary.DialogCommon.Style dialogStyle = Lambda.UGUILibrary.DialogCommon.Style.Default)
		{
			// Passing null for the cancel text makes the full overload below build a dialog with
			// only the confirm button.
			return ShowSystemErrorDialog( pTitle, pMessage, btnConfirmText, onConfirm, null, null, dialogStyle );
		}

		// システムエラーダイアログ 2
		public static DialogSystemError ShowSystemErrorDialog( string pTitle, string pMessage,
			string btnConfirmText, Action<bool> onConfirm, string btnCancelText, Action<bool> onCancel,
			Lambda.UGUILibrary.DialogCommon.Style dialogStyle = Lambda.UGUILibrary.DialogCommon.Style.Default)
		{
			// Mini is the default when no size flag is set. The three checks run in order and do
			// not stop early, so with several size flags the last match wins: Medium|Large gives
			// the Large prefab.
			string path = Prefab_Path_SystemError_Mini;

			if( dialogStyle.HasFlag( DialogCommon.Style.Mini ) )
			{
				path = Prefab_Path_SystemError_Mini;
			}
			if( dialogStyle.HasFlag( DialogCommon.Style.Medium ) )
			{
				path = Prefab_Path_SystemError_Medium;
			}
			if( dialogStyle.HasFlag( DialogCommon.Style.Large ) )
			{
				path = Prefab_Path_SystemError_Large;
			}

			// Passes true as the second argument, where every other helper in this class passes
			// false.
			DialogSystemError dlg = DialogManager.Instance.CreateDialog<DialogSystemError>( path,
				true );

			// Alignment follows the same last-match rule as the size: text_left|text_right ends as
			// Right, and no alignment flag leaves Center.
			TextAlignmentOptions mode = TextAlignmentOptions.Center;
			if( dialogStyle.HasFlag(Lambda.UGUILibrary.DialogCommon.Style.text_center) )
			{
				mode = TextAlignmentOptions.Center;
			}
			if( dialogStyle.HasFlag(Lambda.UGUILibrary.DialogCommon.Style.text_left) )
			{
				mode = TextAlignmentOptions.Left;
			}
			if( dialogStyle.HasFlag(Lambda.UGUILibrary.DialogCommon.Style.text_right) )
			{
				mode = TextAlignmentOptions.Right;
			}

			dlg.SetTitle( pTitle );
			dlg.SetMessage( pMessage, mode );
			// Captured by the button handlers below. With withoutAutoClose set, a press still runs
			// the callback but leaves the dialog open, and the caller must close it through the
			// returned instance.
			bool autoClose = !dialogStyle.HasFlag(Lambda.UGUILibrary.DialogCommon.Style.withoutAutoClose);

			// Only a null cancel text selects the one-button layout; an empty string still
			// produces two buttons.
			if( btnCancelText == null )
			{
				// OK ボタンだけのシンプルな構成
				dlg.SetOneButton( btnConfirmText, ( btn ) =>
				{
					// The button's BoxCollider, if it has one, is disabled before anything else,
					// so that collider takes no further hits even when autoClose is off and the
					// dialog stays up.
					Collider collider = btn.GetComponent<BoxCollider>();
					if( collider != null )
						collider.enabled = false;
					// The dialog is closed before onConfirm runs, so the callback sees a dialog
					// that is already closing.
					if( autoClose == true )
						dlg.OnClose( btn );
					if( onConfirm != null )
						onConfirm( true );
				} );
			}
			else
			{
				// Cancel / OK ボタン
				dlg.SetTwoButtons( btnCancelText, ( btn ) =>
				{
					// The two-button handlers do not disable colliders. Cancel reports false and
					// confirm reports true to their respective callbacks.
					if( autoClose == true )
						dlg.OnClose( btn );
					if( onCancel != null )
						onCancel( false );
				}, btnConfirmText, ( btn ) =>
				{
					if( autoClose == true )
						dlg.OnClose( btn );
					if( onConfirm != null )
						onConfirm( true );
				} );
			}

			return dlg;
		}

        //通信エラーなどで表示するダイアログ
        public static DialogCommon ShowErrorDialogBackTitle()
        {
            // The mini prefab is used, and pressing the close button closes the dialog and then
            // asks AppManager to change to the "Title" scene.
            DialogCommon dialog = ShowCommonDialog("エラー", "エラーが発生したため、タイトルへ戻ります。", "閉じる", () =>
            {
                AppManager.getInstance.changeScene("Title", true, null);
            }, DialogCommon.Style.Mini);

            return dialog;
        }


        //ロード中に表示するダイアログ
		public static DialogLoading ShowDialogLoading( System.Action<float> pOnAllTasksProressUpdate=null,System.Action pOnAllTasksComplete=null, DialogTask[] tasks = null )
		{
			// Passes false to CreateDialog like the other non-error helpers. All three Init
			// arguments may be null through their defaults.
			DialogLoading dlg = DialogManager.Instance.CreateDialog<DialogLoading>( Prefab_Path_Loading, false );

			// Progress and completion callbacks and the task list are handed straight to the
			// dialog's Init, which is responsible for running them.
			dlg.Init ( pOnAllTasksProressUpdate, pOnAllTasksComplete, tasks);

			return dlg;
		}
        //ダウンロード中に表示するダイアログ
		public static DialogDownload ShowDialogDownload( System.Action<float> pOnAllTasksProressUpdate=null,System.Action pOnAllTasksComplete=null, DialogTask[] tasks = null )
		{
			// Same setup as the loading dialog but with the download prefab and the DialogDownload
			// component.
			DialogDownload dlg = DialogManager.Instance.CreateDialog<DialogDownload>( Prefab_Path_Download, false );

			dlg.Init ( pOnAllTasksProressUpdate, pOnAllTasksComplete, tasks);

			return dlg;
		}

		//共通コールバック1を受け取るダイアログ
		public static DialogCommon ShowCommonDialog(string pTitle, string pMessage, string btnText = "OK", Action onCloseDialog = null, Lambda.UGUILibrary.DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
		{
			// This and the other common helpers compare the style with ==, not HasFlag, so only
			// exactly Mini selects the mini prefab. Mini|text_left stays on DialogCommon, and
			// other style flags have no effect here.
			string path = Prefab_Path_DialogCommon;

			//マスタメンテダイアログが(1280×720に対して)かなり小さいので、miniスタイルに落とし込む 
			if(dialogStyle == DialogCommon.Style.Mini)
			{
				path = Prefab_Path_DialogCommonMini;
			}

			DialogCommon dlg = DialogManager.Instance.CreateDialog<DialogCommon>( path, false );

			dlg.SetTitle( pTitle );
			dlg.SetMessage( pMessage );
			// Single button: disable its BoxCollider if present, close the dialog, then run
			// onCloseDialog with no arguments.
			dlg.SetOneButton( btnText, ( btn ) =>
			{
				Collider collider = btn.GetComponent<BoxCollider>();
				if( collider != null )
					collider.enabled = false;
				dlg.OnClose( btn );
				if( onCloseDialog != null )
					onCloseDialog();
			} );

			return dlg;
		}

		//共通コールバック2を受け取るダイアログ
		public static DialogCommon ShowCommonDialog(string pTitle, string pMessage
			, string btnConfirmText, Action<GameObject> onConfirm
			, string btnCancelText, Action<GameObject> onCancel
			 , Lambda.UGUILibrary.DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
		{
			string path = Prefab_Path_DialogCommon;

			//マスタメンテダイアログが(1280×720に対して)かなり小さいので、miniスタイルに落とし込む 
			if(dialogStyle == DialogCommon.Style.Mini)
			{
				path = Prefab_Path_DialogCommonMini;
			}
			DialogCommon dlg = DialogManager.Instance.CreateDialog<DialogCommon>( path, false );

			dlg.SetTitle( pTitle );
			dlg.SetMessage( pMessage );
			// SetTwoButtons takes the cancel label and handler first and the confirm pair second.
			// Each handler closes the dialog and then passes the pressed button's GameObject to
			// its callback.
			dlg.SetTwoButtons(btnCancelText, ( btn ) =>
			{
				dlg.OnClose( btn );
				if( onCancel != null )
					onCancel( btn );
			}, btnConfirmText, ( btn ) =>
			{
				dlg.OnClose( btn );
				if( onConfirm != null )
					onConfirm( btn );
			} );

			return dlg;
		}

		//OKボタン1つの共通ダイアログ(ダイアログを自動的に閉じない)
		public static DialogCommon ShowCommonDialogWithoutAutoClose(string pTitle, string pMessage, string btnText = "OK", Action<GameObject,DialogCommon> onCloseDialog = null , Lambda.UGUILibrary.DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
		{
			string path = Prefab_Path_DialogCommon;

			//マスタメンテダイアログが(1280×720に対して)かなり小さいので、miniスタイルに落とし込む 
			if(dialogStyle == DialogCommon.Style.Mini)
			{
				path = Prefab_Path_DialogCommonMini;
			}
			// Same prefab choice as ShowCommonDialog, but the button handler below never calls
			// OnClose.
			DialogCommon dlg = DialogManager.Instance.CreateDialog<DialogCommon>( path, false );

			dlg.SetTitle( pTitle );
			dlg.SetMessage( pMessage );
			// The handler disables the button's BoxCollider and hands both the button and the
			// dialog to the callback, which decides whether to close. With a null callback the
			// collider is still disabled and the dialog stays open.
			dlg.SetOneButton( btnText, ( btn ) =>
			{
				Collider collider = btn.GetComponent<BoxCollider>();
				if( collider != null )
					collider.enabled = false;
				if( onCloseDialog != null )
					onCloseDialog(btn,dlg);
			} );

			return dlg;
		}

		//Cancel / OK ボタンの共通ダイアログ(ダイアログを自動的に閉じない)
		public static DialogCommon ShowCommonDialogWithoutAutoClose(string pTitle, string pMessage
			, string btnConfirmText, Action<GameObject, DialogCommon> onConfirm
			, string btnCancelText, Action<GameObject, DialogCommon> onCancel
			 , Lambda.UGUILibrary.DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
		{
			string path = Prefab_Path_DialogCommon;

			//マスタメンテダイアログが(1280×720に対して)かなり小さいので、miniスタイルに落とし込む 
			if(dialogStyle == DialogCommon.Style.Mini)
			{
				path = Prefab_Path_DialogCommonMini;
			}
			DialogCommon dlg = DialogManager.Instance.CreateDialog<DialogCommon>( path, false );

			dlg.SetTitle( pTitle );
			dlg.SetMessage( pMessage );
			// Neither handler closes the dialog or disables a collider, so each press runs its
			// callback again with the button and the dialog.
			dlg.SetTwoButtons(btnCancelText, ( btn ) =>
			{
				if( onCancel != null )
					onCancel( btn, dlg );
			}, btnConfirmText, ( btn ) =>
			{
				if( onConfirm != null )
					onConfirm( btn, dlg );
			} );

			return dlg;
		}


        //BattleはBattleScene以下に生成されるので、ほかと違う形を取っている

        private static DialogCommon ShowBattleCommonDialog(string pTitle, string pMessage, string btnText = "閉じる", Action onCloseDialog = null, DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
        {
            // Uses the battle prefab by default, but Mini switches to the same mini prefab the
            // non-battle helpers use.
            string path = Prefab_Path_DialogCommonBattle;

            //マスタメンテダイアログが(1280×720に対して)かなり小さいので、miniスタイルに落とし込む 
            if(dialogStyle == DialogCommon.Style.Mini)
            {
                path = Prefab_Path_DialogCommonMini;
            }

            DialogCommon dlg = DialogManager.Instance.CreateDialog<DialogCommon>( path, false );

            dlg.SetTitle( pTitle );
			dlg.SetMessage( pMessage );
			// Same one-button behaviour as ShowCommonDialog: disable the collider, close, then run
			// onCloseDialog.
			dlg.SetOneButton( btnText, ( btn ) =>
			{
				Collider collider = btn.GetComponent<BoxCollider>();
				if( collider != null )
					collider.enabled = false;
				dlg.OnClose( btn );
				if( onCloseDialog != null )
					onCloseDialog();
			} );

			return dlg;
		}

		/// <summary>
		/// Private two-button form. The public wrappers below supply fixed Japanese labels for
		/// confirm and cancel, so callers only pass callbacks.
		/// </summary>
		private static DialogCommon ShowBattleCommonDialog(string pTitle, string pMessage
	   , string btnConfirmText, Action<GameObject> onConfirm
	   , string btnCancelText, Action<GameObject> onCancel
		, Lambda.UGUILibrary.DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
		{
			string path = Prefab_Path_DialogCommonBattle;

			//マスタメンテダイアログが(1280×720に対して)かなり小さいので、miniスタイルに落とし込む 
			if(dialogStyle == DialogCommon.Style.Mini)
			{
				path = Prefab_Path_DialogCommonMini;
			}
			DialogCommon dlg = DialogManager.Instance.CreateDialog<DialogCommon>( path, false );

			dlg.SetTitle( pTitle );
			dlg.SetMessage( pMessage );
			// Each handler closes the dialog before invoking its callback with the pressed button.
			dlg.SetTwoButtons(btnCancelText, ( btn ) =>
			{
				dlg.OnClose( btn );
				if( onCancel != null )
					onCancel( btn );
			}, btnConfirmText, ( btn ) =>
			{
				dlg.OnClose( btn );
				if( onConfirm != null )
					onConfirm( btn );
			} );

			return dlg;
		}

        // 閉じるボタンのみのダイアログ（バトルシーン専用）
        public static DialogCommon ShowBattleCommonDialog_Close(string pTitle, string pMessage, Action onCloseDialog = null, DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
        {
            // Fixes the button label to the Japanese "close" text and forwards everything else to
            // the one-button battle dialog.
            return ShowBattleCommonDialog( pTitle, pMessage, "閉じる", onCloseDialog, dialogStyle );
        }

        // はいいいえのダイアログ（バトルシーン専用）
        public static DialogCommon ShowBattleCommonDialog_YesNo(string pTitle, string pMessage, Action<GameObject> onConfirm, Action<GameObject> onCancel, DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
        {
            // Yes is wired to onConfirm and No to onCancel; the private overload puts the No
            // button first in SetTwoButtons.
            return ShowBattleCommonDialog( pTitle, pMessage, "はい", onConfirm, "いいえ", onCancel, dialogStyle );
        }

		// 決定キャンセルダイアログ（バトルシーン専用）
		public static DialogCommon ShowBattleCommonDialog_ConfirmCancel(string pTitle, string pMessage, Action<GameObject> onConfirm, Action<GameObject> onCancel, DialogCommon.Style dialogStyle = DialogCommon.Style.Default)
		{
			// Same as the yes/no form but labelled confirm and cancel.
			return ShowBattleCommonDialog( pTitle, pMessage, "決定", onConfirm, "キャンセル", onCancel, dialogStyle );
		}

        // 装備アイテムダイアログ
        public static UIEquipmentDialog ShowEquipmentDialog(EquipItemInfo selectedItemInfo, Action onClickSellBtn, Action onClickCancelBtn = null)
        {
            // No style choice here; the dialog's initialize receives the item together with the
            // sell and optional cancel actions.
            UIEquipmentDialog dlg = DialogManager.Instance.CreateDialog<UIEquipmentDialog>(
                DialogUtility.Prefab_Path_EquipmentDialog, false );

            dlg.initialize(selectedItemInfo, onClickSellBtn, onClickCancelBtn);

            return dlg;
        }        


        /// <summary>
        /// 探索ダイアログを表示します。
        /// </summary>
        public static SearchDialog ShowSearchDialogView(string path = Prefab_Path_SearchDialog)
        {
            // The path parameter lets callers load a different prefab that still carries a
            // SearchDialog component. No initialisation is done, so the caller sets the dialog up
            // through the returned instance.
            SearchDialog dlg = DialogManager.Instance.CreateDialog<SearchDialog>( path, false );
            return dlg;
        }

		public static BattleMatchingSearchingDialog ShowBattleMatchingSearchingDialog( System.Action onCancel )
		{
			// Init receives only the cancel action; this helper attaches no close or confirm
			// handling.
			BattleMatchingSearchingDialog dlg = DialogManager.Instance.CreateDialog<BattleMatchingSearchingDialog>(Prefab_Path_BattleMatchingSearchingDialog,false);
            dlg.Init(onCancel);
            return dlg;
		}

		public static BattleResultPVPDialog ShowBattleResultPVPDialog( PvPBattleStartRcvMessage battleStartResult , PvPBattleEndRcvMessage battleEndResult, Action onGoNext = null)
		{
			BattleResultPVPDialog dlg = DialogManager.Instance.CreateDialog<BattleResultPVPDialog>(Prefab_Path_BattleResultPVPDialog,false);
			// Both the start and end server messages are handed to Init along with the optional
			// onGoNext action.
			dlg.Init(battleStartResult, battleEndResult, onGoNext);
			return dlg;
		}


        // PvPランキング表示
        public static DialogCommon ShowBattlePVPArenaRankImageDialog(System.Action onCloseDialog = null)
        {
            string path = Prefab_Path_BattlePVPArenaRankImageDialog;

            // The rank image prefab is driven through the plain DialogCommon component, with no
            // title or message set.
            DialogCommon dlg = DialogManager.Instance.CreateDialog<DialogCommon>(path, false);

            // An empty label is given to the single button, which otherwise behaves like
            // ShowCommonDialog's button: disable the collider, close, then call back.
            dlg.SetOneButton(string.Empty, (btn) =>
            {
                Collider collider = btn.GetComponent<BoxCollider>();
                if (collider != null)
                    collider.enabled = false;
                dlg.OnClose(btn);
                if (onCloseDialog != null)
                    onCloseDialog();
            });

            return dlg;
        }


        // PvPランキング表示
        public static BattlePVPArenaRankDialog ShowBattlePVPArenaRankDialog()
        {
            BattlePVPArenaRankDialog dlg = DialogManager.Instance.CreateDialog<BattlePVPArenaRankDialog>(Prefab_Path_BattlePVPArenaRankDialog, false);
            // Init takes no arguments, so whatever the rank dialog shows is loaded by the dialog
            // itself.
            dlg.Init();
            return dlg;
        }
        
        /// <summary>
        /// ミニポップアップを表示する
        /// </summary>
        public static CommonMiniPopup ShowCommmonMiniPopup(Transform popupParent, string pMessage, Action onCloseCallback = null)
        {
            // Created under popupParent at sibling index 0 and local position zero, with the
            // sibling index set automatically and the parent layer not applied. These are the same
            // positional arguments ShowCommonPopup exposes as parameters.
            CommonMiniPopup popup = UIPopupBase.CreatePopup<CommonMiniPopup>(Prefab_Path_CommonMiniPopup, popupParent, 0, Vector3.zero, true, false);
            popup.setContentText(pMessage);
            // Unlike the other helpers, the caller's callback runs before the popup closes, and
            // OnClose is passed null instead of a button.
            popup.closeBtn.onClick.AddListener(() => {
                if (onCloseCallback != null)
                { 
                    onCloseCallback();
                }
                popup.OnClose(null);
            });

            return popup;
        }

        /// <summary>
        /// ポップアップを表示する。
        /// </summary>
        public static PopupCommon ShowCommonPopup(Transform popupParent, Vector3 localPos, string pTitle, string pMessage, string btnText = "OK", Action onClosePopup = null, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            // Parent, sibling index, local position and the two flags are forwarded unchanged to
            // CreatePopup.
            PopupCommon popup = UIPopupBase.CreatePopup<PopupCommon>(Prefab_Path_PopupCommon, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);

            popup.SetTitle(pTitle);
            popup.SetMessage(pMessage);
            // The one-button handler matches the dialog helpers: disable the BoxCollider if
            // present, close the popup, then run onClosePopup.
            popup.SetOneButton(btnText, (btn) =>
            {
                Collider collider = btn.GetComponent<BoxCollider>();
                if (collider != null)
                    collider.enabled = false;
                popup.OnClose(btn);
                if (onClosePopup != null)
                    onClosePopup();
            });

            return popup;
        }

        /// <summary>
        /// ポップアップを表示する。
        /// </summary>
        public static PopupCommon ShowCommonPopup(Transform popupParent, Vector3 localPos, string pTitle
            , string pMessage
            , string btnConfirmText, Action<GameObject> onConfirm
            , string btnCancelText, Action<GameObject> onCancel
            , int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            PopupCommon popup = UIPopupBase.CreatePopup<PopupCommon>(Prefab_Path_PopupCommon, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);

            popup.SetTitle(pTitle);
            popup.SetMessage(pMessage);
            // Cancel is given first, then confirm. Both handlers close the popup before passing
            // the pressed button to the caller's callback.
            popup.SetTwoButtons(btnCancelText, (btn) =>
            {
                popup.OnClose(btn);
                if (onCancel != null)
                    onCancel(btn);
            }, btnConfirmText, (btn) =>
            {
                popup.OnClose(btn);
                if (onConfirm != null)
                    onConfirm(btn);
            });

            return popup;
        }
    }
}
