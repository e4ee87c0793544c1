using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Lambda.UGUILibrary
{
    /// <summary>
    /// Base of the dialogs that DialogManager creates: runs the ready coroutine, shows the dialog,
    /// and on close removes it from the manager and calls OnCloseCompleteCallback.
    /// </summary>
    public class UIDialogBase : MonoBehaviour
    {
        const float AnimTime = 0.15f;
        const float HiddenScale = 0.5f;

        /// <summary>
        /// Runs once the dialog has been removed, after the close animation.
        /// </summary>
        public Action OnCloseCompleteCallback;

        /// <summary>
        /// ClearAllDialogs removes only dialogs with this set; the others stay across scene loads.
        /// </summary>
        public bool levelloadclear = true;

        Transform m_animParentTrans;
        bool m_isBtnValid;
        bool m_isClosing;

        /// <summary>
        /// The transform the open and close animations scale. Null until the dialog starts.
        /// </summary>
        public Transform animParentTrans
        {
            get { return m_animParentTrans; }
        }

        public virtual DialogLayerType layerType
        {
            get { return DialogLayerType.auto_Increment; }
        }

        /// <summary>
        /// Dims the screen behind the dialog with the root's mask.
        /// </summary>
        public virtual bool isUseMask
        {
            get { return true; }
        }

        /// <summary>
        /// Blocks taps behind the dialog with the root's background button.
        /// </summary>
        public virtual bool isUseBgButton
        {
            get { return true; }
        }

        public bool IsAutoIncrementLayer()
        {
            return layerType == DialogLayerType.auto_Increment;
        }

        IEnumerator Start()
        {
            m_animParentTrans = transform;
            updateBackground();
            yield return OnStartReadyCR();
            yield return scaleAnimation(HiddenScale, 1f);
            m_isBtnValid = true;
            OnShowDialogFinished();
        }

        /// <summary>
        /// Runs before the dialog is shown; subclasses set up their parts here.
        /// </summary>
        public virtual IEnumerator OnStartReadyCR()
        {
            yield break;
        }

        protected virtual void OnShowDialogFinished()
        {
        }

        /// <summary>
        /// With ignoreBtnValid false the close is refused unless the dialog is fully shown and not
        /// already closing.
        /// </summary>
        public virtual void OnClose(GameObject button = null, bool ignoreBtnValid = true)
        {
            if (!ignoreBtnValid && !m_isBtnValid)
            {
                return;
            }
            m_isBtnValid = false;
            if (m_isClosing)
            {
                return;
            }
            m_isClosing = true;
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(closeCR());
            }
            else
            {
                closeComplete();
            }
        }

        IEnumerator closeCR()
        {
            // A dialog closed before its Start (a loading overlay whose request is answered at
            // once) shrinks its own transform.
            if (m_animParentTrans == null)
            {
                m_animParentTrans = transform;
            }
            yield return scaleAnimation(1f, HiddenScale);
            closeComplete();
        }

        void closeComplete()
        {
            updateBackground();
            if (DialogManager.Instance != null)
            {
                DialogManager.Instance.RemoveDialog(this);
            }
            else
            {
                Destroy(gameObject);
            }
            if (OnCloseCompleteCallback != null)
            {
                OnCloseCompleteCallback();
            }
        }

        IEnumerator scaleAnimation(float from, float to)
        {
            for (float t = 0f; t < AnimTime; t += Time.unscaledDeltaTime)
            {
                m_animParentTrans.localScale = Vector3.one * Mathf.Lerp(from, to, t / AnimTime);
                yield return null;
            }
            m_animParentTrans.localScale = Vector3.one * to;
        }

        /// <summary>
        /// The root's mask and background button are on while any open dialog under it asks for them.
        /// </summary>
        void updateBackground()
        {
            DialogUIRoot root = GetComponentInParent<DialogUIRoot>();
            if (root == null || root.uiAnchor == null)
            {
                return;
            }
            var openDialogs = root.uiAnchor.GetComponentsInChildren<UIDialogBase>().Where(dialog => !dialog.m_isClosing).ToList();
            bool useMask = openDialogs.Any(dialog => dialog.isUseMask);
            if (root.dialogBgMask != null)
            {
                root.dialogBgMask.gameObject.SetActive(useMask);
                root.dialogBgMask.alpha = useMask ? root.dialogBgMaskAlpha : 0f;
            }
            if (root.dialogBgBtn != null)
            {
                root.dialogBgBtn.gameObject.SetActive(openDialogs.Any(dialog => dialog.isUseBgButton));
            }
        }
    }
}
