namespace Lambda
{
    /// <summary>
    /// Label commands. The group's own label is read by ScenarioCommandGroup when the script is
    /// parsed, so "Set", "Init", "Start" and "End" only mark the group here. "Jump" sets the label
    /// the adventure goes to on the next advance instead of the following group.
    /// </summary>
    public class LabelListener : CommandListener
    {
        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case ScenarioCommandConfig.LabelCommandJump:
                    m_runningCommands.Insert(0, new CommandMethodObject(JumpRun, command));
                    break;
            }
            base.RunCommand(command);
        }

        public bool JumpRun(ScenarioCommand command)
        {
            AdventureController.SetJumpLabel(command.m_parameter);
            return true;
        }
    }
}
