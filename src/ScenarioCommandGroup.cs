/*
 * Collects the commands parsed from one brace block, keeps the block's position among the groups
 * and takes its label from any Label command in it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ScenarioCommandGroup
{
    public string m_groupName = "group";
    [SerializeField]
    string m_Label;
    int m_groupIndex;
    public List<ScenarioCommand> m_groups;

    public ScenarioCommandGroup()
    {
        m_groupName = "group";
        m_groups = new List<ScenarioCommand>();
        m_Label = string.Empty;
    }

    public ScenarioCommandGroup(int groupIndex)
    {
        m_groupName = "group" + groupIndex;
        m_groupIndex = groupIndex;
        m_groups = new List<ScenarioCommand>();
        m_Label = string.Empty;
    }

    public string label
    {
        get { return m_Label; }
    }

    public int GroupIndex
    {
        get { return m_groupIndex; }
    }

    public void AddCommandData(string commandData, int lineNo)
    {
        var command = new ScenarioCommand(commandData, lineNo);
        // Label Set uses its parameter, and other Label words use the word itself. A later Label
        // command replaces m_Label, while m_groupName keeps every label appended.
        if (command.m_commandType == ScenarioCommand.COMMANDTYPE.LABEL)
        {
            if (command.m_command.Equals(ScenarioCommandConfig.LabelCommandSet))
            {
                m_Label = command.m_parameter;
            }
            else
            {
                m_Label = command.m_command;
            }
            m_groupName += "[" + m_Label + "]";
        }
        m_groups.Add(command);
    }

    /// <summary>
    /// Ordinal, case-sensitive comparison.
    /// </summary>
    public bool CheckLabel(string checkLabel)
    {
        return m_Label.Equals(checkLabel);
    }

    public bool IsEndCommandGroup()
    {
        return this.CheckLabel(ScenarioCommandConfig.LabelCommandEnd);
    }

    public bool IsInitCommandGroup()
    {
        return this.CheckLabel(ScenarioCommandConfig.LabelCommandInit);
    }
}
