using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// Effect commands. Load instantiates effect prefabs from the "effect" bundle under
    /// m_effectParent, hidden, and Show and Hide switch one on and off by name. Shake shakes the
    /// whole scene, Flush flashes the screen white, and WhiteFade fades to white and back; these
    /// three keep the listener running until they end, and a tap finishes them at once.
    /// </summary>
    public class EffectListener : CommandListener
    {
        public Transform m_effectParent;
        public Transform m_shakeTarget;
        public Image m_flashImage;
        public float m_flashTime = 0.3f;
        public float m_whiteFadeTime = 0.5f;

        private Dictionary<string, GameObject> m_effects = new Dictionary<string, GameObject>();
        private int m_loading;
        private ObjectShake m_shake;
        private LTDescr m_ltdFlash;

        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case ScenarioCommandConfig.EffectCommandLoad:
                    m_runningCommands.Insert(0, new CommandMethodObject(LoadRun, command, LoadUpdate));
                    break;
                case ScenarioCommandConfig.EffectCommandShow:
                    m_runningCommands.Insert(0, new CommandMethodObject(ShowRun, command));
                    break;
                case ScenarioCommandConfig.EffectCommandHide:
                    m_runningCommands.Insert(0, new CommandMethodObject(HideRun, command));
                    break;
                case ScenarioCommandConfig.EffectCommandShake:
                    m_runningCommands.Insert(0, new CommandMethodObject(ShakeRun, command, ShakeUpdate, ShakeExit));
                    break;
                case ScenarioCommandConfig.EffectCommandFlush:
                    m_runningCommands.Insert(0, new CommandMethodObject(FlushRun, command, FlashUpdate, FlashExit));
                    break;
                case ScenarioCommandConfig.EffectCommandWhiteFade:
                    m_runningCommands.Insert(0, new CommandMethodObject(WhiteFadeRun, command, FlashUpdate, FlashExit));
                    break;
                default:
                    UDebug.LogWarning("[ADV][Effect]まだ実装してない" + command.m_command);
                    break;
            }
            base.RunCommand(command);
        }

        /// <summary>
        /// The parameter is a comma list of effect names. Each instance is named after its effect,
        /// and loading a name again replaces the earlier instance.
        /// </summary>
        public bool LoadRun(ScenarioCommand command)
        {
            m_loading = 0;
            foreach (string id in command.m_parameter.Split(','))
            {
                m_loading++;
                ResourceManager.load<GameObject>("effect", id, (ro) =>
                {
                    GameObject effect = Instantiate(ro.asset<GameObject>(), m_effectParent, false);
                    effect.name = id;
                    effect.SetActive(false);
                    GameObject old;
                    if (m_effects.TryGetValue(id, out old))
                    {
                        Destroy(old);
                    }
                    m_effects[id] = effect;
                    m_loading--;
                }, true);
            }
            return false;
        }

        public bool LoadUpdate(ScenarioCommand command)
        {
            return m_loading <= 0;
        }

        /// <summary>
        /// A name that was not loaded is ignored.
        /// </summary>
        public bool ShowRun(ScenarioCommand command)
        {
            this.SetEffectActive(command.m_parameter, true);
            return true;
        }

        public bool HideRun(ScenarioCommand command)
        {
            this.SetEffectActive(command.m_parameter, false);
            return true;
        }

        private void SetEffectActive(string id, bool active)
        {
            GameObject effect;
            if (m_effects.TryGetValue(id, out effect))
            {
                effect.SetActive(active);
            }
        }

        public bool ShakeRun(ScenarioCommand command)
        {
            m_shake = m_shakeTarget.gameObject.AddComponent<ObjectShake>();
            m_shake.Shake(() =>
            {
                Destroy(m_shake);
                m_shake = null;
            });
            return false;
        }

        public bool ShakeUpdate(ScenarioCommand command)
        {
            return m_shake == null;
        }

        public void ShakeExit(ScenarioCommand command)
        {
            if (m_shake != null)
            {
                m_shake.ShakeCancel();
                Destroy(m_shake);
                m_shake = null;
            }
        }

        public bool FlushRun(ScenarioCommand command)
        {
            this.PlayFlash(1f, 0f, m_flashTime, 0);
            return false;
        }

        public bool WhiteFadeRun(ScenarioCommand command)
        {
            this.PlayFlash(0f, 1f, m_whiteFadeTime, 1);
            return false;
        }

        /// <summary>
        /// Tweens the white image's alpha; with pingPong set it goes there and back that many
        /// times and ends clear.
        /// </summary>
        private void PlayFlash(float from, float to, float time, int pingPong)
        {
            this.SetFlashAlpha(from);
            m_ltdFlash = LeanTween.value(from, to, time)
                .setOnUpdate((float f) => this.SetFlashAlpha(f))
                .setOnComplete(() =>
                {
                    this.SetFlashAlpha(0f);
                    m_ltdFlash = null;
                });
            if (pingPong > 0)
            {
                m_ltdFlash.setLoopPingPong(pingPong);
            }
        }

        public bool FlashUpdate(ScenarioCommand command)
        {
            return m_ltdFlash == null;
        }

        public void FlashExit(ScenarioCommand command)
        {
            if (m_ltdFlash != null)
            {
                LeanTween.cancel(m_ltdFlash.uniqueId);
                m_ltdFlash = null;
            }
            this.SetFlashAlpha(0f);
        }

        private void SetFlashAlpha(float alpha)
        {
            m_flashImage.color = new Color(1f, 1f, 1f, alpha);
        }
    }
}
