using System.Collections.Generic;
using TMPro;

namespace Lambda
{
    /// <summary>
    /// How a script writes message layout. A line break inside a message is written as the two
    /// characters backslash and n, because each command takes one script line. "Message Align"
    /// takes one of the alignment names below.
    /// </summary>
    public static class ScenarioMessageAlignSettings
    {
        public const string LINE_BREAK_EXPRESSION = "\\n";

        public static readonly Dictionary<string, TextAlignmentOptions> ALIGNMENTS = new Dictionary<string, TextAlignmentOptions>
        {
            { "Left", TextAlignmentOptions.Left },
            { "Center", TextAlignmentOptions.Center },
            { "Right", TextAlignmentOptions.Right },
        };
    }
}
