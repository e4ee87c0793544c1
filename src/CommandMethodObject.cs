using System;

namespace Lambda
{
    /// <summary>
    /// One queued scenario command: a run step, an update step polled until it returns true,
    /// and an exit step that puts the command in its end state when it is cut short. A run step
    /// that returns true finishes the command; with no update step the command also ends after
    /// its run step, whatever it returned.
    /// </summary>
    public class CommandMethodObject
    {
        Func<ScenarioCommand, bool> m_run;
        Func<ScenarioCommand, bool> m_update;
        Action<ScenarioCommand> m_exit;
        ScenarioCommand m_command;
        bool m_started;

        public CommandMethodObject(Func<ScenarioCommand, bool> run, ScenarioCommand command, Func<ScenarioCommand, bool> update = null, Action<ScenarioCommand> exit = null)
        {
            m_run = run;
            m_command = command;
            m_update = update;
            m_exit = exit;
        }

        /// <summary>
        /// Runs the next step and returns true once the command is done.
        /// </summary>
        public bool Step()
        {
            if (!m_started)
            {
                m_started = true;
                return m_run(m_command) || m_update == null;
            }
            return m_update(m_command);
        }

        public void Exit()
        {
            if (!m_started && this.Step())
            {
                return;
            }
            if (m_exit != null)
            {
                m_exit(m_command);
            }
        }
    }
}
