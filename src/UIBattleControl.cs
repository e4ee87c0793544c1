/*
 * Builds the battle screen control from a prefab under a parent object and runs its open and close
 * transitions through the GameManager UI manager. The static factory initializes the new control
 * as TYPE.BATTLE with the parent's MainBase before handing it to the caller. openUI asks for a
 * transition to "NetworkBattleBase" and clears m_inAction once the new screen object arrives.
 * closeUI asks the manager to remove the previous UI. Only when that request is accepted does it
 * start a coroutine that waits for isClose, runs the end callback and destroys the control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Lambda
{
    public class UIBattleControl : UIControlBase
    {

        //----------------------------------------------------
        // Static Public Function
        //----------------------------------------------------
        public static void createBattleControl(GameObject parent, Action<UIControlBase> createCallback)
        {
            // The load callback gets the created script. The parent must carry a MainBase, and
            // init has to run before the caller's callback so the caller receives an initialized
            // control.
            create("Prefabs/UI/Control/UIBattleControl", parent, (l_scpt) =>
            {
                var main = parent.GetComponent<MainBase>();
                l_scpt.init(TYPE.BATTLE, main);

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
            // If the main object has a UI base, the end callback waits until that UI finishes
            // closing; otherwise it runs at once.
            if (m_mainBase.UIBase != null)
            {
                m_mainBase.UIBase.closeUI(() =>
                {
                    if(endCallback != null)
                    {
                        endCallback();
                    }
                });
            }
            else
            {
                if (endCallback != null)
                {
                    endCallback();
                }
            }
        }

        public void openUI_old()
        {
            AppManager.getInstance.changeScene("BattleMain", true, null);
        }


        override public void openUI(Action fadeinfunc = null)
        {
            base.openUI();

            LayerSet layerset = m_mainBase.myPageLayerSet;
            // The first lambda receives the new screen object, so m_inAction stays set until that
            // object exists and its fade-in has started.
            GameManager.getInstance.UI.setTransion("NetworkBattleBase", (g) => {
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

            // When removePrevUI returns false, no close sequence will follow, so m_inAction is
            // cleared here; otherwise onCloseUI clears it.
            if(!GameManager.getInstance.UI.removePrevUI(() => {
                StartCoroutine(onCloseUI(endCallback));
            })) {
                m_inAction = false;
            }
        }

        IEnumerator onCloseUI(Action endCallback)
        {
            // m_isClose is set before polling, and the loop yields one frame at a time until
            // isClose reports true.
            m_isClose = true;
            while (!isClose){
                yield return null;
            }

            m_inAction = false;
            // The end callback runs before destory, so it still sees a live control.
            if (endCallback != null)
            {
                endCallback();
            }

            destory();
            yield return null;
        }

        public void closeUI_old(Action endCallback = null)
        {
            base.closeUI(endCallback);
            m_inAction = false;
        }

        IEnumerator onCloseUI_old(Action endCallback)
        {
            m_isClose = true;
            while (!m_isClose)
            {
                yield return null;
            }
            
            m_inAction = false;
            if (endCallback != null)
            {
                endCallback();
            }

            destory();

            yield return null;
        }
    }
}
