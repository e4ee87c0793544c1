/*
 * Builds the scenario backlog. LogInit turns every command group into up to two log items, one for
 * its last message and one for its choices, before any of them has been seen. During play,
 * AddShowCommandGroupIndex marks the groups that were shown and AddSelectdCommandIndex records
 * picks. ShowLog then shows only items of marked groups and pairs the select items, in list order,
 * with the recorded picks. The scroll view stays at zero scale until Update moves it to the bottom
 * a few frames later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class ScenarioLogController : MonoBehaviour
    {
        [SerializeField]
        GameObject m_logObject;
        [SerializeField]
        ScrollRect m_scroll;
        [SerializeField]
        Transform m_contentParent;
        [SerializeField]
        ScenarioLogItem m_originItem;
        [SerializeField]
        List<ScenarioLogItem> m_logItems;
        [SerializeField]
        List<int> m_showedIndex;
        [SerializeField]
        List<int> m_selectedIndex;
        [SerializeField]
        CustomButton m_closeButton;

        float scrollAreaSizeY = 0f;

        /// <summary>
        /// Set by ShowLog; Update counts updatecount down and then scrolls.
        /// </summary>
        private bool updateScrollPosition = false;
        private int updatecount;
        // Use this for initialization
        void Start()
        {
            m_closeButton.onClick.AddListener(() => this.HideLog());
        }

        // Update is called once per frame
        void Update()
        {
            if (updateScrollPosition)
            {

                // Post-decrement: with updatecount at 2, this fires on the third Update after
                // ShowLog. A normalized position of 0 is the bottom of the ScrollRect, and the
                // scale is restored only at that point.
                if (updatecount-- <= 0)
                {
                    m_scroll.verticalNormalizedPosition = 0f;
                    updateScrollPosition = false;
                    updatecount = 0;
                    m_scroll.transform.localScale = Vector3.one;
                }
            }
        }

        public void LogInit(List<ScenarioCommandGroup> scgList)
        {
            this.m_logItems = new List<ScenarioLogItem>();
            // Declared outside the group loop, so a speaker name carries over to later groups
            // until another Name command appears.
            string name = string.Empty;
            foreach (var group in scgList)
            {
                // Reset for each group; a second Text command in the same group replaces the
                // first.
                var message = string.Empty;
                List<string> selectBottons = null;
                foreach (var command in group.m_groups)
                {
                    try
                    {
                        switch (command.m_commandType)
                        {
                            case ScenarioCommand.COMMANDTYPE.MESSAGE:
                                if (command.m_command.Equals(ScenarioCommandConfig.MessageCommandName))
                                {
                                    name = command.m_parameter;
                                }
                                else if (command.m_command.Equals(ScenarioCommandConfig.MessageCommandText))
                                {
                                    // Line-break markers become real newlines, and <Player>
                                    // becomes the user's name, before any wrapping.
                                    var str = command.m_parameter.Replace(ScenarioMessageAlignSettings.LINE_BREAK_EXPRESSION, "\n");
                                    str = str.Replace("<Player>", GameManager.getInstance.user.userInfo.userName);
                                    var strSt = str.Split('\n');
                                    var replaceLogText = string.Empty;
                                    foreach (var strOriginal in strSt)
                                    {
                                        var st = strOriginal;
                                        // Lines with no < or > are cut into 20-character chunks,
                                        // so a 45-character line becomes 20, 20 and 5. Lines
                                        // holding a tag are left whole.
                                        if (strOriginal.IndexOfAny("<>".ToCharArray()) < 0)
                                        {
                                            while (st.Length > 20)
                                            {
                                                replaceLogText += "\n" + st.Substring(0, 20);
                                                st = st.Substring(20);
                                            }
                                        }
                                        replaceLogText += "\n" + st;
                                    }
                                    // Drops the newline added before the first piece.
                                    replaceLogText = replaceLogText.TrimStart('\n');
                                    message = replaceLogText;
                                }
                                break;
                            case ScenarioCommand.COMMANDTYPE.SELECT:
                                selectBottons = new List<string>();
                                var sep_temp1 = command.m_parameter.Split(',');
                                foreach (var t in sep_temp1)
                                {
                                    var sep_temp2 = t.Split(':');
                                    // Keeps the text after the colon of each label:text pair. A
                                    // pair without a colon throws, and the catch leaves the list
                                    // holding the choices read so far.
                                    selectBottons.Add(sep_temp2[1]);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        UDebug.Log(e.ToString());
                    }
                }

                // A group with both text and choices yields two items, with the message first.
                if (!message.isNullOrEmpty())
                {
                    var scenarioLogItem = Instantiate(m_originItem, m_contentParent);
                    scenarioLogItem.SetCommandGroupIndex(group.GroupIndex);
                    scenarioLogItem.SetMessageData(name, message);
                    this.m_logItems.Add(scenarioLogItem);
                }

                if (selectBottons != null)
                {
                    var scenarioLogItem = Instantiate(m_originItem, m_contentParent);
                    scenarioLogItem.SetCommandGroupIndex(group.GroupIndex);
                    scenarioLogItem.SetSelectChoicesData(selectBottons);
                    this.m_logItems.Add(scenarioLogItem);
                }
            }
        }

        public void AddShowCommandGroupIndex(int index)
        {
            // Duplicates are ignored, so each group is marked only once.
            if (m_showedIndex.Contains(index)) return;
            m_showedIndex.Add(index);
        }

        /// <summary>
        /// Every pick is recorded in order, the same choice index of two choice groups included.
        /// </summary>
        public void AddSelectdCommandIndex(int index)
        {
            m_selectedIndex.Add(index);
        }

        [ContextMenu("ShowLog")]
        public void ShowLog()
        {
            var j = 0;
            foreach (var it in m_logItems)
            {
                if (m_showedIndex.Contains(it.LogCommandGroupIndex))
                {
                    it.Show(true);
                    if (it.IsSelectItem)
                    {
                        // j advances only on select items of shown groups. Once the recorded picks
                        // run out, any further select items are hidden again.
                        if (j < m_selectedIndex.Count)
                        {
                            it.ShowSelectChoices(m_selectedIndex[j++]);
                        }
                        else
                        {
                            it.Show(false);
                        }
                    }
                }
            }
            updateScrollPosition = true;
            updatecount = 2;
            m_logObject.SetActive(true);
            // Zero scale hides the scroll content until Update restores it after scrolling.
            m_scroll.transform.localScale = Vector3.zero;
        }

        public void LateUpdate()
        {
        }


        [ContextMenu("HideLog")]
        public void HideLog()
        {
            m_logObject.SetActive(false);
        }
    }
}
