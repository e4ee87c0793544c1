using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Base of the scenario listeners. A subclass turns each command into a CommandMethodObject,
    /// inserts it at the front of m_runningCommands and calls base.RunCommand. The queue runs
    /// oldest first, one command at a time, so the commands of one listener keep script order:
    /// a command whose run step does not finish holds back the ones after it until its update
    /// step reports done.
    /// </summary>
    public class CommandListener : MonoBehaviour
    {
        protected List<CommandMethodObject> m_runningCommands = new List<CommandMethodObject>();
        /// <summary>
        /// Set by a subclass while work of its own (such as a load) is pending; the listener
        /// counts as running until the subclass clears it.
        /// </summary>
        protected bool m_isRunning;

        public bool IsRunning
        {
            get { return m_isRunning || m_runningCommands.Count > 0; }
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Starts the queue at once, so a command that finishes in its run step is done in the
        /// frame it was issued.
        /// </summary>
        public virtual void RunCommand(ScenarioCommand command)
        {
            this.StepCommands();
        }

        void Update()
        {
            this.StepCommands();
        }

        void StepCommands()
        {
            while (m_runningCommands.Count > 0)
            {
                CommandMethodObject oldest = m_runningCommands[m_runningCommands.Count - 1];
                if (!oldest.Step())
                {
                    return;
                }
                m_runningCommands.Remove(oldest);
            }
        }

        /// <summary>
        /// Cuts every queued command short in script order: one not yet started is run first,
        /// and one still running gets its exit step, which puts it in its end state.
        /// </summary>
        public void ExitCommand()
        {
            var commands = new List<CommandMethodObject>(m_runningCommands);
            m_runningCommands.Clear();
            for (int i = commands.Count - 1; i >= 0; i--)
            {
                commands[i].Exit();
            }
        }
    }
}
