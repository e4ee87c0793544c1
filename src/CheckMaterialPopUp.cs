/*
 * Asks the player to confirm the materials a crafting action will use, listing owned and required
 * counts for three materials and the selected enpu item. On start, it disables its own buttons and
 * the shared header, back button and footer, sets _isCommunication to block repeat taps, and calls
 * the caller's action with a completion callback. That completion restores the shared UI and
 * closes the popup. The close-complete callback then clears the flag and re-enables the buttons.
 * createPopup (synchronous prefab) and loadAndCreatePopup (base-class loader for
 * CheckMaterialPopup) both finish by calling initialize.
 */
using System.Collections;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace Lambda
{
    public class CheckMaterialPopUp : BGManagedPopup
    {
        private const string Prefab_path = "Prefabs/UI/BlackSmith/checkPopUp";
       
        [Header("Set Obj")]
        [SerializeField] TextMeshProUGUI _reitetsuAmountText;
        [SerializeField] TextMeshProUGUI _reishiAmountText;
        [SerializeField] TextMeshProUGUI _reijuAmountText;
        [SerializeField] TextMeshProUGUI _enpuAmountText;

        [Space(3)]
        [SerializeField] TextMeshProUGUI _useReitetsuAmountText;
        [SerializeField] TextMeshProUGUI _useReishiAmountText;
        [SerializeField] TextMeshProUGUI _useReijuAmountText;
        [SerializeField] TextMeshProUGUI _useEnpuAmountText;

        [Space(3)]
        [SerializeField] TextMeshProUGUI _enpuName;
        [SerializeField] TextMeshProUGUI _enpuDeadLine;

        [Space(3)]
        [SerializeField] CustomButton _cancelBtn;
        [SerializeField] CustomButton _startBtn;

        /// <summary>
        /// Start-button handler supplied by the caller. It receives a completion action that
        /// restores the shared UI and closes this popup.
        /// </summary>
        private System.Action<System.Action> _createAction;

		/// <summary>
		/// Set while the caller's action runs; both buttons ignore taps until the close-complete
		/// callback clears it.
		/// </summary>
		private bool _isCommunication;

        public static CheckMaterialPopUp createPopup(Transform parent, 
                                                    UserBasicInfo userData,
                                                    EquipEnpuInfo enpuData, 
                                                    int useReitetsuAmount, 
                                                    int useReishiAmount, 
                                                    int useReijuAmount,  
                                                    System.Action<System.Action> create)
        {
            var popup = UIPopupBase.CreatePopup<CheckMaterialPopUp>(Prefab_path, parent);
            popup.initialize(userData, enpuData, useReitetsuAmount, useReishiAmount, useReijuAmount, create);
            return popup;
        }



        public static IEnumerator loadAndCreatePopup(Transform parent,
													UserBasicInfo userData,
													EquipEnpuInfo enpuData,
													int useReitetsuAmount,
                                                    int useReishiAmount,
                                                    int useReijuAmount,
													System.Action<System.Action> create,
													System.Action<CheckMaterialPopUp> popupCreateCallback)
		{
			System.Action<CheckMaterialPopUp> createCallback = (popup) => {
				popup.initialize(userData, enpuData, useReitetsuAmount, useReishiAmount, useReijuAmount, create);

				if (popupCreateCallback != null) popupCreateCallback(popup);
			};

			yield return loadAndCreatePopup<CheckMaterialPopUp>(
							 PopupType.CheckMaterialPopup,
			                 parent, 0, Vector3.zero, createCallback);
		}

        public override IEnumerator OnStartReadyCR() {
			return base.OnStartReadyCR();
		}



        /// <summary>
        /// Fills the owned and required counts, then rebuilds both button listeners. The listeners
        /// read _createAction when tapped, so assigning it at the end still takes effect before any
        /// tap.
        /// </summary>
        public void initialize(UserBasicInfo userData,
                                EquipEnpuInfo enpuData,
                                int useReitetsuAmount,
                                int useReishiAmount,
                                int useReijuAmount,  
                                System.Action<System.Action> create)
        {

            _reitetsuAmountText.text = userData.userEquipReitetsuAmount.ToString()  + "個所有";
            _reishiAmountText.text = userData.userEquipReishiAmount.ToString()  + "個所有";
            _reijuAmountText.text = userData.userEquipReijuAmount.ToString()  + "個所有";

            _useReitetsuAmountText.text = "×" + useReitetsuAmount.ToString();
            _useReishiAmountText.text = "×" + useReishiAmount.ToString();
            _useReijuAmountText.text = "×" + useReijuAmount.ToString();

            _enpuName.text = enpuData.enpuName;
            _enpuAmountText.text = enpuData.enpuAmount.ToString() + "個所有";
            _useEnpuAmountText.text = enpuData.needEnpu.ToString();
            _enpuDeadLine.text = enpuData.deadLine;

            // Clearing listeners first keeps a repeated initialize on the same popup from stacking
            // handlers.
            _cancelBtn.onClick.RemoveAllListeners();
            _startBtn.onClick.RemoveAllListeners();
            _cancelBtn.onClick.AddListener(() => 
            {
				if (_isCommunication)
				{
					return;
				}

                OnClose();
            });

            _startBtn.onClick.AddListener(() =>
            {
                if (_isCommunication)
                {
					return;
                }
				// The tutorial mask is hidden on every accepted tap, even when no create action is
				// set.
				TutorialController.instance.hideTutorialMask();
                if (_createAction != null)
                {
					// Locking happens before the caller's action starts, so neither a second tap
					// nor the header, back button or footer can act while it runs.
					_isCommunication = true;
					_startBtn.interactable = false;
					_cancelBtn.interactable = false;

					UIManager ui = GameManager.getInstance.UI;
					ui.setInteractableCommonHeader(false);
					ui.setInteractableBackButton(false);
					ui.setInteractiveMypageFooter(false);

                    // The completion re-enables the shared header, back button and footer, then
                    // closes. The popup's own buttons and the flag are reset afterwards by the
                    // close-complete callback.
                    _createAction(() => {
						ui.setInteractableCommonHeader(true);
						ui.setInteractableBackButton(true);
						ui.setInteractiveMypageFooter(true);

						OnClose();
                    });
                }
            });

			setOnCloseCompleteCallback(()=> {
				_isCommunication = false;

				_startBtn.interactable = true;
				_cancelBtn.interactable = true;
			});

            _createAction = create;
        }

        private void Update() {
            
        }
    }
}
