/*
 * Queues each BGM scenario command as a handler at the front of the running list and leaves the
 * rest to CommandListener.RunCommand. The handlers call SoundManager, and the two fade fields are
 * the only state kept between commands. Handlers that need a parameter return false without acting
 * when it is empty. All others return true.
 */
namespace Lambda
{
    /// <summary>
    /// Maps BGM script commands to SoundManager calls. SetFadeIn and SetFadeOut take seconds and
    /// apply to the Play and Stop commands that follow; a value of zero or less plays and stops
    /// without a fade. Whether a track loops comes from the sound master.
    /// </summary>
    public class BGMListener : CommandListener
    {
        /// <summary>
        /// Until a SetFadeIn or SetFadeOut command arrives, both fades stay at -1.
        /// </summary>
        private float m_fadeInTime = -1f;
        private float m_fadeOutTime = -1f;

        /// <summary>
        /// This prefix marks this listener's warnings in the log.
        /// </summary>
        string logPrefix = "[ADV][BGM]";

        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case ScenarioCommandConfig.BGMCommandLoad:
                    // Each new command goes in at index 0, ahead of any earlier commands still in
                    // the list.
                    m_runningCommands.Insert(0, new CommandMethodObject(LoadRun, command));
                    break;
                case ScenarioCommandConfig.BGMCommandPlay:
                    m_runningCommands.Insert(0, new CommandMethodObject(PlayRun, command));
                    break;
                case ScenarioCommandConfig.BGMCommandStop:
                    m_runningCommands.Insert(0, new CommandMethodObject(StopRun, command));
                    break;
                case ScenarioCommandConfig.BGMCommandPause:
                    m_runningCommands.Insert(0, new CommandMethodObject(PauseRun, command));
                    break;
                case ScenarioCommandConfig.BGMCommandResume:
                    m_runningCommands.Insert(0, new CommandMethodObject(ResumeRun, command));
                    break;
                case ScenarioCommandConfig.BGMCommandSetVolume:
                    m_runningCommands.Insert(0, new CommandMethodObject(VolumeRun, command));
                    break;
                case ScenarioCommandConfig.BGMCommandSetFadeIn:
                    m_runningCommands.Insert(0, new CommandMethodObject(FadeInRun, command));
                    break;
                case ScenarioCommandConfig.BGMCommandSetFadeOut:
                    m_runningCommands.Insert(0, new CommandMethodObject(FadeOutRun, command));
                    break;
                default:
                    // Unknown commands only log a warning, but they still reach base.RunCommand.
                    UDebug.LogWarning(logPrefix + "まだ実装してない" + command.m_command);
                    break;
            }
            base.RunCommand(command);
        }

        /// <summary>
        /// The parameter is a comma list of BGM names, all preloaded.
        /// </summary>
        public bool LoadRun(ScenarioCommand command)
        {
            if (string.IsNullOrEmpty(command.m_parameter)) return false;
            // Names are split on commas without trimming: "a,b" preloads "a" and "b", but "a, b"
            // preloads " b" with its leading space.
            foreach (var bgm in command.m_parameter.Split(','))
            {
                SoundManager.getInstance.preloadBGM(bgm);
            }
            return true;
        }

        public bool PlayRun(ScenarioCommand command)
        {
            if (string.IsNullOrEmpty(command.m_parameter)) return false;
            // Both stored fade times are passed with every play.
            SoundManager.getInstance.playBGM(command.m_parameter, m_fadeInTime, m_fadeOutTime);
            return true;
        }

        public bool StopRun(ScenarioCommand command)
        {
            // The parameter is ignored, and the stored fade-out time always applies.
            SoundManager.getInstance.stopBGM(m_fadeOutTime);
            return true;
        }

        public bool PauseRun(ScenarioCommand command)
        {
            SoundManager.getInstance.pauseBGM();
            return true;
        }

        public bool ResumeRun(ScenarioCommand command)
        {
            SoundManager.getInstance.resumeBGM();
            return true;
        }

        public bool VolumeRun(ScenarioCommand command)
        {
            if (string.IsNullOrEmpty(command.m_parameter)) return false;
            // The parameter is parsed as a float, and an empty one is rejected above.
            SoundManager.getInstance.setVolumeBGM(Util.TryParseToFloat(command.m_parameter));
            return true;
        }

        public bool FadeInRun(ScenarioCommand command)
        {
            // "1.5" gives a fade of 1.5 seconds. An unparsable value falls back to -1, which turns
            // the fade off.
            m_fadeInTime = Util.TryParseToFloat(command.m_parameter, -1f);
            return true;
        }

        public bool FadeOutRun(ScenarioCommand command)
        {
            m_fadeOutTime = Util.TryParseToFloat(command.m_parameter, -1f);
            return true;
        }
    }
}
