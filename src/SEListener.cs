/*
 * Turns scenario SE commands into queued sound actions. RunCommand wraps each recognised command
 * in a CommandMethodObject, puts it at the front of m_runningCommands and then hands over to the
 * base listener. The handlers use the SoundManager singleton, fetched on the first command, to
 * preload, play, stop or set the volume of sound effects.
 */
namespace Lambda
{
    public class SEListener : CommandListener
    {
        private SoundManager _smanager;
        private static System.Action atd;

        string logPrefix = "[ADV][SE]";

        public override void RunCommand(ScenarioCommand command)
        {
            // Fetched lazily, so the handlers below can rely on _smanager being set once
            // RunCommand has been called.
            if (this._smanager == null)
            {
                _smanager = SoundManager.getInstance;
            }
            // Only the command word is checked here, not the command type.
            switch (command.m_command)
            {
                case ScenarioCommandConfig.SECommandLoad:
                    m_runningCommands.Insert(0, new CommandMethodObject(LoadRun, command));
                    break;
                case ScenarioCommandConfig.SECommandPlay:
                    m_runningCommands.Insert(0, new CommandMethodObject(PlayRun, command));
                    break;
                case ScenarioCommandConfig.SECommandStop:
                    m_runningCommands.Insert(0, new CommandMethodObject(StopRun, command));
                    break;
                case ScenarioCommandConfig.SECommandSetVolume:
                    m_runningCommands.Insert(0, new CommandMethodObject(VolumeRun, command));
                    break;
                // Unknown words are only logged; the base listener still runs.
                default:
                    UDebug.LogWarning(logPrefix + "まだ実装してない" + command.m_command);
                    break;
            }
            base.RunCommand(command);
        }

        public bool LoadRun(ScenarioCommand command)
        {
            if (string.IsNullOrEmpty(command.m_parameter)) return false;
            // Example: "a,b" preloads a and b, each with an empty callback.
            var seNames = command.m_parameter.Split(',');
            foreach (var se in seNames)
            {
                _smanager.preloadSE(se, () => { });
            }
            return true;
        }

        public bool PlayRun(ScenarioCommand command)
        {
            if (string.IsNullOrEmpty(command.m_parameter)) return false;
            var seol = command.m_parameter.Split(',');
            if (seol.Length <= 0) return false;
            // Only the first comma-separated name is played; the rest are ignored.
            var fileName = seol[0];
            _smanager.playSE(fileName);
            return true;
        }

        public bool StopRun(ScenarioCommand command)
        {
            _smanager.stopSE();
            return true;
        }

        public bool VolumeRun(ScenarioCommand command)
        {
            if (string.IsNullOrEmpty(command.m_parameter)) return false;
            var volst = command.m_parameter.Split(',');
            // Exactly one value is accepted, so "0.5,1" returns false and leaves the volume
            // unchanged.
            if (volst.Length != 1) return false;
            var vol = Util.TryParseToFloat(volst[0]);
            SoundManager.getInstance.setVolumeSE(vol);
            return true;
        }
    }
}
