/*
 * Normalises scenario text and cuts it into brace-delimited command groups, then hands those
 * groups out in order or by label. LoadScenarioData must run first: it cleans the text and
 * rebuilds m_commandGroups through Analyze. GetNextCommandGroup and GetCommandGroupFromLabel share
 * m_groupIndex, so a label lookup moves the sequential reading position to the group after the one
 * it found.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

namespace Lambda
{
    public class ScenarioAnalyzer : MonoBehaviour
    {
        [TextArea(5, 7)]
        public string raw_data;
        [TextArea(5, 7)]
        public string processed_data;
        [SerializeField, ReadOnly]
        int m_groupIndex = 0;
        public List<ScenarioCommandGroup> m_commandGroups;
        public List<ScenarioCommandGroup> CommandGroup
        {
            get { return m_commandGroups; }
        }
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        public ScenarioCommandGroup GetNextCommandGroup()
        {
            // Post-increment: returns the current group and then advances. Past the end of the
            // list, the list indexer throws.
            return m_commandGroups[m_groupIndex++];
        }

        public ScenarioCommandGroup GetCommandGroupFromLabel(string label)
        {
            var ret = (ScenarioCommandGroup)null;
            foreach (var g in m_commandGroups)
            {
                if (g.CheckLabel(label))
                {
                    ret = g;
                    // GroupIndex equals the group's position in the list, so this points
                    // GetNextCommandGroup at the following group.
                    m_groupIndex = g.GroupIndex + 1;
                    break;
                }
            }
            // On a miss, null is returned and the read position is left unchanged.
            if (ret == null)
            {
                UDebug.LogErrorFormat(TAGConstants.SCENARIO, "ラベルが見つからない {0}", label);
            }
            return ret;
        }

        public void LoadScenarioData(string data)
        {
            m_groupIndex = 0;
            processed_data = data;
            processed_data = Regex.Replace(processed_data, @"\r\n", "\n");
            // A block comment together with the spaces and tabs around it becomes one space. This keeps
            // the tokens on either side from running together.
            processed_data = Regex.Replace(processed_data, @"[ \t]*/\*[\s\S]*?\*/[ \t]*", " ");
            // Strips a line comment together with all whitespace before it, newlines included, so
            // a line holding only a comment merges into the line above.
            processed_data = Regex.Replace(processed_data, @"[\s]*//.*", string.Empty);
            // Puts a closing and an opening brace on separate lines, so "}  {" becomes two lines.
            processed_data = Regex.Replace(processed_data, @"}[\s]*{", "}\n{");
            processed_data = Regex.Replace(processed_data, @"\n+", "\n");
            processed_data = Regex.Replace(processed_data, @"^\n", string.Empty);
            // These two passes trim leading and trailing whitespace on each line, so an indented "
            // {" still equals "{" in Analyze.
            processed_data = Regex.Replace(processed_data, @"\n[\s]+", "\n");
            processed_data = Regex.Replace(processed_data, @"[\s]+\n", "\n");
            raw_data = data;
            Analyze();
        }

        void Analyze()
        {
            var lineSt = processed_data.Split('\n');
            m_commandGroups = new List<ScenarioCommandGroup>();
            ScenarioCommandGroup tmpGroup = null;
            bool isCreateGroup = false;
            var lineNo = 0;
            foreach (var line in lineSt)
            {
                if (line.isNullOrEmpty())
                {
                    continue;
                }
                // A brace counts only when it stands alone on its line. A new "{" before a "}"
                // drops the group that is still open.
                if (line.Equals("{"))
                {
                    tmpGroup = new ScenarioCommandGroup(this.m_commandGroups.Count);
                    isCreateGroup = true;
                }
                else if (line.Equals("}"))
                {
                    if (tmpGroup != null)
                    {
                        this.m_commandGroups.Add(tmpGroup);
                        isCreateGroup = false;
                        tmpGroup = null;
                    }
                }
                else if (isCreateGroup)
                {
                    tmpGroup.AddCommandData(line, lineNo);
                }
                else
                {
                    // Lines outside any group are skipped without advancing lineNo, so lineNo
                    // counts only brace lines and in-group lines.
                    continue;
                }
                lineNo++;
            }
        }

    }
}
