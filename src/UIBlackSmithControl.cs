/*
 * Builds the blacksmith screen control from a prefab and runs its open and close transitions
 * through the GameManager UI manager. The factory initializes it as TYPE.CHARACTER with the
 * parent's MainBase, then passes it to the caller. openUI transitions to "BlackSmithBase" and
 * releases m_inAction once fade-in starts on the new object. closeUI requests removal of the
 * previous UI. When accepted, a coroutine waits for isClose, invokes the end callback and destroys
 * the control; when refused, m_inAction is cleared immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


namespace Lambda
{
    public class UIBlackSmithControl : UIControlBase
    {

        //----------------------------------------------------
        // Static Public Function
        //----------------------------------------------------
        public static void createBlackSmithControl(GameObject parent, Action<UIControlBase> createCallback)
        {
            create("Prefabs/UI/Control/UIBlackSmithControl", parent, (l_scpt) =>
            {
                var main = parent.GetComponent<MainBase>();
                // Initialization happens inside the load callback, before createCallback, so the
                // caller gets a ready control.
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

            // m_inAction is cleared after the end callback on both branches. If a UI base is open,
            // that happens only after it finishes closing.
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
            // Here null is passed as the fade-in action, so any fadeinfunc given to openUI is not
            // handed to the transition.
            GameManager.getInstance.UI.setTransion("BlackSmithBase", (g) => {
                g.GetComponent<UIController>().startFadein();
                m_inAction = false;
            },
            null,
            layerset
            );
        }

        override public void closeUI(Action endCallback = null)
        {
            base.closeUI(endCallback);

            // If removePrevUI returns false, no coroutine will clear m_inAction, so it is cleared
            // here.
            if(!GameManager.getInstance.UI.removePrevUI(() => {
                StartCoroutine(onCloseUI(endCallback));
            })) {
                m_inAction = false;
            }
        }

        IEnumerator onCloseUI(Action endCallback)
        {
            m_isClose = true;
            // Yields one frame per pass until isClose is true.
            while (!isClose){
                yield return null;
            }

            m_inAction = false;
            if (endCallback != null)
            {
                // The end callback runs before destory.
                endCallback();
            }

            destory();
            yield return null;
        }
    }
}
