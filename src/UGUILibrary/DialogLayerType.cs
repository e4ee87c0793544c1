/*
 * Dialog layer order where higher values are in front; the fixed layers are 97 to 99 and 255 is
 * the highest.
 */
namespace Lambda.UGUILibrary
{
    //ダイアログのレイヤーの指定
    //指定したレイヤーが高い場合は前面に配置
    //dlg_auto_Increment だけは自動計算する
    public enum DialogLayerType
    {
        auto_Increment = 0,      //モーダルウインドウだけ指定
        static_downloading = 97,
        static_loading = 98,
        static_systemError = 99,
        static_nomask_top = 255,
    }
}
