/*
 * Maps each mask scenario command to its run, update and exit handlers and inserts them into the
 * running command list before passing the command to the base listener. Load and the two fades
 * return false from their run step. Each is paired with an update step that reports true once
 * every Load callback has arrived or m_isFading has been cleared. SetRule and SetTexture look up
 * textures that a prior Load has put into m_textures.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Screen mask commands, played through a Transition. Load fetches rule textures from the
    /// "mask" bundle, as BackgroundListener does from "bg"; SetRule and SetTexture pick one of
    /// them by name. FadeOut covers the screen through the rule and FadeIn uncovers it; both keep
    /// the listener running until the transition ends, and a tap finishes them at once.
    /// </summary>
    public class MaskListener : CommandListener
    {
        public Transition m_transition;
        public List<Texture2D> m_textures;
        /// <summary>
        /// Count of bundle loads still pending. It is raised for each name before the request and
        /// lowered in that request's callback.
        /// </summary>
        private int m_loading;
        /// <summary>
        /// Set when a fade starts. It is cleared by the transition's completion callback or by
        /// FadeExit.
        /// </summary>
        private bool m_isFading;

        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case ScenarioCommandConfig.MaskCommandLoad:
                    // Inserting at index 0 puts the newest command first in the running list.
                    m_runningCommands.Insert(0, new CommandMethodObject(LoadRun, command, LoadUpdate));
                    break;
                case ScenarioCommandConfig.MaskCommandSetRule:
                    m_runningCommands.Insert(0, new CommandMethodObject(SetRuleRun, command));
                    break;
                case ScenarioCommandConfig.MaskCommandSetTexture:
                    m_runningCommands.Insert(0, new CommandMethodObject(SetTextureRun, command));
                    break;
                case ScenarioCommandConfig.MaskCommandSetWhite:
                    m_runningCommands.Insert(0, new CommandMethodObject(SetWhiteRun, command));
                    break;
                case ScenarioCommandConfig.MaskCommandSetBlack:
                    m_runningCommands.Insert(0, new CommandMethodObject(SetBlackRun, command));
                    break;
                case ScenarioCommandConfig.MaskCommandFadeIn:
                    m_runningCommands.Insert(0, new CommandMethodObject(FadeInRun, command, FadeUpdate, FadeExit));
                    break;
                case ScenarioCommandConfig.MaskCommandFadeOut:
                    m_runningCommands.Insert(0, new CommandMethodObject(FadeOutRun, command, FadeUpdate, FadeExit));
                    break;
                case ScenarioCommandConfig.MaskCommandShow:
                    m_runningCommands.Insert(0, new CommandMethodObject(ShowRun, command));
                    break;
                case ScenarioCommandConfig.MaskCommandHide:
                    m_runningCommands.Insert(0, new CommandMethodObject(HideRun, command));
                    break;
                case ScenarioCommandConfig.MaskCommandFront:
                    m_runningCommands.Insert(0, new CommandMethodObject(FrontRun, command));
                    break;
                case ScenarioCommandConfig.MaskCommandBack:
                    m_runningCommands.Insert(0, new CommandMethodObject(BackRun, command));
                    break;
            }
            base.RunCommand(command);
        }

        /// <summary>
        /// The parameter is a comma list of texture names; the list replaces the one loaded
        /// before.
        /// </summary>
        public bool LoadRun(ScenarioCommand command)
        {
            // A fresh list means textures from an earlier Load drop out of lookup even before the
            // new ones arrive.
            m_textures = new List<Texture2D>();
            m_loading = 0;
            // Each comma-separated name is used as it stands, without trimming, so "a, b" requests
            // "a" and " b".
            foreach (string id in command.m_parameter.Split(','))
            {
                // Incremented before the request, so a callback that arrives immediately cannot
                // push the count below zero.
                m_loading++;
                ResourceManager.load<Texture2D>("mask", id, (ro) =>
                {
                    // Textures are added in arrival order, not parameter order. Lookup is by name,
                    // so the order does not matter.
                    m_textures.Add(ro.asset<Texture2D>());
                    m_loading--;
                }, true);
            }
            return false;
        }

        public bool LoadUpdate(ScenarioCommand command)
        {
            // Done once the callback for every request has run.
            return m_loading <= 0;
        }

        /// <summary>
        /// An unknown name leaves the rule as it was.
        /// </summary>
        public bool SetRuleRun(ScenarioCommand command)
        {
            Texture2D tex = this.FindTexture(command.m_parameter);
            if (tex != null)
            {
                // Builds a sprite covering the whole texture, with a centred pivot, for use as the
                // transition rule.
                m_transition.SetRuleSprite(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
            }
            return true;
        }

        public bool SetTextureRun(ScenarioCommand command)
        {
            Texture2D tex = this.FindTexture(command.m_parameter);
            if (tex != null)
            {
                m_transition.SetTexture(tex);
            }
            return true;
        }

        private Texture2D FindTexture(string name)
        {
            // Returns the first texture whose asset name matches exactly, or null if none does.
            return m_textures.Find(t => t.name == name);
        }

        public bool SetWhiteRun(ScenarioCommand command)
        {
            m_transition.SetColor(Color.white);
            m_transition.EnableSetColor(true);
            return true;
        }

        public bool SetBlackRun(ScenarioCommand command)
        {
            m_transition.SetColor(Color.black);
            m_transition.EnableSetColor(true);
            return true;
        }

        public bool FadeInRun(ScenarioCommand command)
        {
            m_isFading = true;
            // true plays the transition as a fade-in. The callback clears m_isFading when the
            // transition completes.
            m_transition.PlayTransition(true, () => m_isFading = false);
            return false;
        }

        public bool FadeOutRun(ScenarioCommand command)
        {
            m_isFading = true;
            m_transition.PlayTransition(false, () => m_isFading = false);
            return false;
        }

        public bool FadeUpdate(ScenarioCommand command)
        {
            // Finished once the completion callback has cleared the flag.
            return !m_isFading;
        }

        /// <summary>
        /// The cancelled transition still ends fully applied, so the mask is left in the state the
        /// fade was heading for.
        /// </summary>
        public void FadeExit(ScenarioCommand command)
        {
            // Cancels any transition still playing and clears the flag directly rather than
            // waiting for the completion callback.
            m_transition.CancelTransition();
            m_isFading = false;
        }

        public bool ShowRun(ScenarioCommand command)
        {
            m_transition.ShowMask();
            return true;
        }

        public bool HideRun(ScenarioCommand command)
        {
            m_transition.HideMask();
            return true;
        }

        public bool FrontRun(ScenarioCommand command)
        {
            // As the last sibling, the mask draws on top of its UI siblings.
            m_transition.transform.SetAsLastSibling();
            return true;
        }

        public bool BackRun(ScenarioCommand command)
        {
            // As the first sibling, the mask draws behind its UI siblings.
            m_transition.transform.SetAsFirstSibling();
            return true;
        }
    }
}
