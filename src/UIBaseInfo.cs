/*
 * Base component for icon-style UI entries: subclasses override initialize, setItemIcon and
 * refreshIcon, and the setters store callbacks for click, initialisation, icon creation and
 * equip-state change. Each setter replaces any earlier callback rather than adding to it.
 */
using System;
using UnityEngine;

namespace Lambda
{
    public class UIBaseInfo : MonoBehaviour
    {
        /// <summary>
        /// ボタンが押された
        /// </summary>
        protected Action<UIBaseInfo> callBack;
        /// <summary>
        /// 初期化完了
        /// </summary>
        protected Action<UIBaseInfo> initializeAction;
        /// <summary>
        /// アイコンを作り終わった後に呼ばれる
        /// </summary>
        protected Action<UIBaseInfo, DataInfoBase> _initIconAction;
        /// <summary>装備状態が変わった場合の処理</summary>
        protected Action<UIBaseInfo> _stateChangeAction;


        /// <summary>
        /// アイコンの作成
        /// </summary>
        public virtual void initialize()
        {
        }

        /// <summary>
        /// アイテムの設定
        /// </summary>
        public virtual void setItemIcon(DataInfoBase itemData)
        {
        }

        /// <summary>
        /// UIの再描画を行います
        /// </summary>
        public virtual void refreshIcon()
        {
        }

        /// <summary>
        /// Stores the callback, replacing any previous one; this base class does not invoke any of
        /// the stored callbacks itself.
        /// </summary>
        public void setInitializeAction(Action<UIBaseInfo> callBack)
        {
            initializeAction = callBack;
        }


        /// <summary>
        /// 押された時に発動する関数設定
        /// </summary>
        /// <param name="call"></param>
        public void setOnClick(Action<UIBaseInfo> call)
        {
            callBack = call;
        }
        public void setInitIconAction(Action<UIBaseInfo, DataInfoBase> call)
        {
            _initIconAction = call;
        }
        public void setStateChangeAction(Action<UIBaseInfo> call)
        {
            _stateChangeAction = call;
        }
    }
}
