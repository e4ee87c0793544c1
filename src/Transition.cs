/*
 * Fades m_ruleImage through _transitionMaterial by raising the material's _Alpha property from 0
 * to 1 over m_transitionTime seconds, then runs an optional completion callback. PlayTransition
 * stops any running coroutine and starts Animate through BeginTransition, and CancelTransition
 * ends the loop early through m_cancel. ShowMask and HideMask write the finished material state at
 * once, with no animation. Every path reads m_color, m_brightness and m_useSetColor when it writes
 * the material, so set them first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lambda
{
    public class Transition : MonoBehaviour
    {
        [SerializeField]
        Image m_ruleImage;

        [SerializeField, ReadOnly]
        float m_transitionTime = 1f;

        [SerializeField]
        Material _transitionMaterial;

        [SerializeField]
        Color m_color = Color.black;

        [SerializeField]
        bool m_brightness;

        [SerializeField]
        bool m_useSetColor;

        Action completeTransition;

        /// <summary>
        /// Handle of the running BeginTransition, null when idle; CancelTransition reads it to tell
        /// whether a transition is in progress.
        /// </summary>
        Coroutine m_coroutine;

        [SerializeField, ReadOnly]
        bool m_cancel;



        void Start()
        {
        }

        public void SetColor(Color color)
        {
            m_color = color;
        }

        public void EnableSetColor(bool enable)
        {
            m_useSetColor = enable;
        }

        public void SetRuleSprite(Sprite sp)
        {
            m_ruleImage.sprite = sp;
        }

        public void SetTexture(Texture tex)
        {
            _transitionMaterial.SetTexture("_ColorTex",tex);
        }

        [ContextMenu("Show")]
        public void ShowMask()
        {
            m_brightness = false;
            EnableMask();
        }

        [ContextMenu("Hide")]
        public void HideMask()
        {
            m_brightness = true;
            EnableMask();
        }

        void EnableMask()
        {
            // Writes the finished state at once with _Alpha 1; it neither assigns the material to
            // m_ruleImage nor stops a running transition.
            _transitionMaterial.SetColor("_Color", m_color);
            _transitionMaterial.SetFloat("_Brightness", m_brightness ? 0 : 1);
            _transitionMaterial.SetFloat("_UseSetColor", m_useSetColor ? 1 : 0);
            _transitionMaterial.SetFloat("_Alpha", 1);
            // Showing (m_brightness false) leaves the image as a raycast target so it blocks UI
            // clicks beneath it; hiding lets them through.
            m_ruleImage.raycastTarget = !m_brightness;
        }

        [ContextMenu("fadeIn")]
        public void PlayInTransiton()
        {
            PlayTransition(false);
        }

        [ContextMenu("fadeOut")]
        public void PlayOutTransiton()
        {
            PlayTransition(true);
        }

        /// <summary>
        /// Calling this while a transition is running stops that one, so that it neither calls
        /// this one's callback nor clears its handle, and starts this one on the same material.
        /// </summary>
        public void PlayTransition(bool flag , Action finishCallBack = null)
        {
            // Stopping the old coroutine first keeps two loops from writing _Alpha to the same
            // material.
            if (m_coroutine != null)
                StopCoroutine(m_coroutine);
            completeTransition = finishCallBack;
            m_brightness = flag;
            m_coroutine = StartCoroutine(BeginTransition());
        }

        public void CancelTransition()
        {
            if (m_coroutine != null)
                m_cancel = true;
            else if (m_cancel == true)
            {
                // With nothing running, a leftover flag is cleared here, since a set flag would
                // make the next Animate skip its loop entirely.
                m_cancel = false;
            }
          
        }

        IEnumerator BeginTransition()
        {
            yield return Animate(_transitionMaterial, m_transitionTime);
            // Reached only when Animate runs to its end; a coroutine stopped by PlayTransition
            // leaves the handle to be overwritten there.
            m_coroutine = null;
        }

        IEnumerator Animate(Material material, float time)
        {
            m_ruleImage.material = material;
            m_ruleImage.raycastTarget = true;
            float current = 0;
            material.SetColor("_Color", m_color);
            material.SetFloat("_Brightness", m_brightness ? 0 : 1);
            material.SetFloat("_UseSetColor", m_useSetColor ? 1 : 0);

            // With m_transitionTime 1 and 0.25 s frames, _Alpha is written as 0, 0.25, 0.5 and
            // 0.75, then current reaches 1, the loop exits and the write below sets 1. A time of 0
            // or less skips the loop, so the division never sees zero.
            while (current < time && !m_cancel)
            {
                material.SetFloat("_Alpha", current / time);
                yield return new WaitForEndOfFrame();
                current += Time.deltaTime;
            }
            // This also runs when the loop ends through cancellation, so the completion callback
            // fires for cancelled transitions too. It is cleared before it runs, so a transition
            // that it starts keeps its own callback.
            if (completeTransition != null)
            {
                Action callback = completeTransition;
                completeTransition = null;
                callback();
            }


            // Pins the end value 1 whether the loop finished, landed short of 1 or was cancelled.
            material.SetFloat("_Alpha", 1);
            m_ruleImage.raycastTarget = !m_brightness;
            m_cancel = false;
        }
    }
}
