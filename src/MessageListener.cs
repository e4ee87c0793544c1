using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Message window commands: the speaker name, the alignment and the text, which is typed
    /// out a few characters per frame. A tap (ExitCommand) shows the whole text at once.
    /// </summary>
    public class MessageListener : CommandListener
    {
        public TextMeshProUGUI m_nameText;
        public TextMeshProUGUI m_messageText;
        /// <summary>
        /// Typing speed in characters per second.
        /// </summary>
        public float m_textSpeed = 30f;

        private int m_textLength;
        private float m_visibleCount;

        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case ScenarioCommandConfig.MessageCommandText:
                    m_runningCommands.Insert(0, new CommandMethodObject(SetTextRun, command, TextUpdate, TextExit));
                    break;
                case ScenarioCommandConfig.MessageCommandName:
                    m_runningCommands.Insert(0, new CommandMethodObject(SetNameRun, command));
                    break;
                case ScenarioCommandConfig.MessageCommandAlign:
                    m_runningCommands.Insert(0, new CommandMethodObject(SetAlignRun, command));
                    break;
                default:
                    UDebug.LogWarning("[ADV][Message]まだ実装してない" + command.m_command);
                    break;
            }
            base.RunCommand(command);
        }

        /// <summary>
        /// Sets the text with nothing visible yet. "&lt;Player&gt;" becomes the player's name, as
        /// in the log. The visible length leaves out rich-text tags, which take no room on screen.
        /// An empty text is done at once.
        /// </summary>
        public bool SetTextRun(ScenarioCommand command)
        {
            string text = command.m_parameter.Replace(ScenarioMessageAlignSettings.LINE_BREAK_EXPRESSION, "\n");
            text = text.Replace("<Player>", GameManager.getInstance.user.userInfo.userName);
            m_messageText.SetText(text);
            m_textLength = Regex.Replace(text, "<.*?>", string.Empty).Length;
            m_visibleCount = 0f;
            m_messageText.maxVisibleCharacters = 0;
            return m_textLength == 0;
        }

        public bool TextUpdate(ScenarioCommand command)
        {
            m_visibleCount += m_textSpeed * Time.deltaTime;
            m_messageText.maxVisibleCharacters = Mathf.Min((int)m_visibleCount, m_textLength);
            return m_visibleCount >= m_textLength;
        }

        public void TextExit(ScenarioCommand command)
        {
            m_messageText.maxVisibleCharacters = m_textLength;
        }

        public bool SetNameRun(ScenarioCommand command)
        {
            m_nameText.SetText(command.m_parameter);
            return true;
        }

        /// <summary>
        /// An alignment name that ScenarioMessageAlignSettings does not know leaves the
        /// alignment as it was.
        /// </summary>
        public bool SetAlignRun(ScenarioCommand command)
        {
            TextAlignmentOptions alignment;
            if (ScenarioMessageAlignSettings.ALIGNMENTS.TryGetValue(command.m_parameter, out alignment))
            {
                m_messageText.alignment = alignment;
            }
            return true;
        }
    }
}
