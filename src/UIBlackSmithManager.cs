/*
 * Switches between an item-creation tab and a selling tab and wires them together. The creation
 * tab notifies the sell tab directly, while the sell tab's requests set a flag that the next
 * Update turns into one material refresh on the creation tab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda{
public class UIBlackSmithManager : MonoBehaviour {
    #region Set Obj
    [HeaderAttribute("Set Obj")]
    [SerializeField] BlackSmithEquipItemCreateManager _createEquipItemTab;
    [SerializeField] BlackSmithEquipItemSellManager _sellEquipItemTab;
    #endregion

    UICommonHeader _header;
    bool _updateFlg = false;
    /// <summary>
    /// Shared across instances; OnDestroy destroys its object and clears the reference.
    /// </summary>
    public static SellPopUpWindow popUpWindow;

    void Start() {
        initialize();
    }

    void initialize(){
        _createEquipItemTab.gameObject.SetActive(true);
        _sellEquipItemTab.gameObject.SetActive(false);
        UserGameInfo user = GameManager.getInstance.user;
        _createEquipItemTab.initialize(user.userBaseInfo, updateSellTab);
        _sellEquipItemTab.initialize(user, requestUpdate);
    }

    void Update(){
        // Requests made within one frame collapse into a single refresh.
        if(_updateFlg){
            _createEquipItemTab.updateSyntheticMaterial();
            _updateFlg = false;
        }
    }

    void updateSellTab(){
        _sellEquipItemTab.updateSellTab();
    }

    public void requestUpdate(){
        _updateFlg = true;
    }

    public void onClickMenuTab(bool isCreateEquipItemTab){
        if(isCreateEquipItemTab){
            _createEquipItemTab.gameObject.SetActive(true);
            _sellEquipItemTab.gameObject.SetActive(false);
        }else{
            _createEquipItemTab.gameObject.SetActive(false);
            _sellEquipItemTab.gameObject.SetActive(true);
        }
    }

    void OnDestroy(){
        if(popUpWindow != null){
            Destroy(popUpWindow.gameObject);
            popUpWindow = null;
        }
    }
}
}
