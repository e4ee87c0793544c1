/*
 * Builds the battle result screen control from a prefab and runs its open and close transitions
 * through the GameManager UI manager. The factory initializes it as TYPE.CHARACTER with the
 * parent's MainBase before the caller's callback runs. openUI transitions to "BattleResultBase"
 * and releases m_inAction after fade-in starts on the new object. closeUI requests removal of the
 * previous UI. If accepted, a coroutine waits for isClose, calls the end callback and destroys the
 * control; if refused, m_inAction is cleared at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


namespace Lambda
{
    public class UIBattleResultControl : UIControlBase
    {

        //----------------------------------------------------
        // Static Public Function
        //----------------------------------------------------
        public static void createBattleResultControl(GameObject parent, Action<UIControlBase> createCallback)
        {
            create("Prefabs/UI/Control/UIBattleResultControl", parent, (l_scpt) =>
            {
                var main = parent.GetComponent<MainBase>();
                // init must run before createCallback, so the caller never sees an uninitialized
                // control.
                l_scpt.init(TYPE.CHARACTER, main);

                if (createCallback != null)
                {
                    createCallback(l_scpt);
                }
            });
        }


        //----------------------------------------------------
        // Public Function
        //----------------------------------------------------
        override public void closeAnyUI(GameObject main, Action endCallback = null)
        {
            base.closeAnyUI(main, endCallback);

            // On both branches m_inAction is cleared after the end callback. With an open UI base,
            // both wait until that UI has closed.
            if (m_mainBase.UIBase != null)
            {
                m_mainBase.UIBase.closeUI(() =>
                {
                    if(endCallback != null)
                    {
                        endCallback();
                    }

                    m_inAction = false;
                });
            }
            else
            {
                if (endCallback != null)
                {
                    endCallback();
                }

                m_inAction = false;
            }
        }


        override public void openUI(Action fadeinfunc = null)
        {
            base.openUI();

            LayerSet layerset = m_mainBase.myPageLayerSet;
            // The lambda receives the created screen object; m_inAction stays set until then.
            GameManager.getInstance.UI.setTransion("BattleResultBase", (g) => {
                g.GetComponent<UIController>().startFadein();
                m_inAction = false;
            },
            fadeinfunc,
            layerset
            );
        }

        override public void closeUI(Action endCallback = null)
        {
            base.closeUI(endCallback);

            // A false return means the close coroutine will not start, so m_inAction is cleared
            // here instead.
            if(!GameManager.getInstance.UI.removePrevUI(() => {
                StartCoroutine(onCloseUI(endCallback));
            })) {
                m_inAction = false;
            }
        }

        IEnumerator onCloseUI(Action endCallback)
        {
            m_isClose = true;
            // Waits frame by frame until isClose becomes true, after m_isClose has been set.
            while (!isClose){
                yield return null;
            }

            m_inAction = false;
            if (endCallback != null)
            {
                // The callback runs before destory, while the control still exists.
                endCallback();
            }

            destory();
            yield return null;
        }
    }
}
