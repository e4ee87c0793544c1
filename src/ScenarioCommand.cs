/*
 * Parses one scenario line made of a type, a command and an optional parameter separated by
 * spaces, and classifies the type word against the names in ScenarioCommandConfig.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ScenarioCommand
{
    public enum COMMANDTYPE
    {
        ACTOR,
        LABEL,
        BACKGROUND,
        MESSAGE,
        MASK,
        SELECT,
        CONTROL,
        EFFECT,
        BGM,
        SE,
        NONE
    }

    public string m_commandTypeName;
    public COMMANDTYPE m_commandType;
    public string m_command;
    public string m_parameter;
    public string m_data;
    public int index = -1;
    public int scriptLineNo;

    public ScenarioCommand(string data, int lineNo)
    {
        m_data = data;
        scriptLineNo = lineNo;
        // Splits into at most three parts, so the parameter keeps its inner spaces. "Message Text
        // Hello there" gives Message, Text and "Hello there". A line with a single word makes
        // commandst[1] throw.
        var commandst = data.Split(new char[] { ' ' }, 3);
        m_commandType = CheckCommandType(commandst[0]);
        m_command = commandst[1];
        if (commandst.Length > 2)
        {
            m_parameter = commandst[2];
        }
        else
        {
            m_parameter = string.Empty;
        }
    }

    public COMMANDTYPE CheckCommandType(string type)
    {
        // Keeps the raw type word, except for actor types, which are stored as the bare name.
        m_commandTypeName = type;
        var ret = COMMANDTYPE.NONE;
        // Uses Contains, not Equals, so any type word holding Actor matches and the rest is read
        // as the actor number. Actor2 gives index 2; with no number, TryParse leaves index at 0.
        if (type.Contains(ScenarioCommandConfig.CommandTypeActor))
        {
            ret = COMMANDTYPE.ACTOR;
            m_commandTypeName = ScenarioCommandConfig.CommandTypeActor;
            int.TryParse(type.Replace(ScenarioCommandConfig.CommandTypeActor, string.Empty), out index);
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeLabel))
        {
            ret = COMMANDTYPE.LABEL;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeBackground))
        {
            ret = COMMANDTYPE.BACKGROUND;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeMessage))
        {
            ret = COMMANDTYPE.MESSAGE;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeMask))
        {
            ret = COMMANDTYPE.MASK;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeSelect))
        {
            ret = COMMANDTYPE.SELECT;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeControl))
        {
            ret = COMMANDTYPE.CONTROL;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeEffect))
        {
            ret = COMMANDTYPE.EFFECT;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeBGM))
        {
            ret = COMMANDTYPE.BGM;
        }
        else if (type.Equals(ScenarioCommandConfig.CommandTypeSE))
        {
            ret = COMMANDTYPE.SE;
        }
        else
        {
            // An unknown type only asserts and yields NONE; the command is still built.
            UDebug.Assert(false, string.Format("【{0}】 コマンドタイプの解析に失敗 {1}", type, this.m_data.ToString())); ;
        }
        return ret;
    }
}
