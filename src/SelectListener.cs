/*
 * Drives scenario choices. ChoiceRun fills the choice buttons from a Choice command and opens the
 * select panel. A button click in SelectEvent passes the chosen jump label and index to
 * AdventureController, and ChoiceUpdate closes the panel once m_isNowSelect has been cleared.
 * m_isNowSelect is the shared flag that lets only one click count for each Choice command.
 */
namespace Lambda
{
    public class SelectListener : CommandListener
    {
        public UnityEngine.GameObject m_selectUIObject;
        public System.Collections.Generic.List<CustomButton> m_choiceButtons;
        public System.Collections.Generic.List<string> m_jumpLabels;
        public System.Collections.Generic.List<TMPro.TextMeshProUGUI> m_choiceTexts;
        public System.Collections.Generic.List<int> m_selected;
        [UnityEngine.SerializeField,ReadOnly]
        bool m_isNowSelect = false;
        
        public override void Start()
        {
            base.Start();


            for (int i = 0; i < m_choiceButtons.Count; i++)
            {
                // Copied on each iteration so that every listener keeps its own button index
                // rather than the shared loop variable.
                var Index = i;
                m_choiceButtons[i].onClick.AddListener(() => { this.SelectEvent(Index); });
            }
        }

        public void SelectEvent(int index)
        {
            if (!m_isNowSelect) return;
            // An index with no jump label is only logged, yet the selection still ends and the
            // index is still recorded.
            if (index < m_jumpLabels.Count)
            {
                AdventureController.SetJumpLabel(m_jumpLabels[index]);
                AdventureController.SetControlAuto();
                AdventureController.SetSelectChoice(index);
            }
            else
            {
                UDebug.LogError(TAGConstants.SCENARIO, "選択肢の結果が存在しない 選択したインデックス" + index);
            }
            m_isNowSelect = false;
            m_selected.Add(index);
        }

        public void EnableSelectUI(bool enable)
        {
            this.m_selectUIObject.SetActive(enable);
        }

        public void HideSelectUI()
        {
            for (int i = 0; i < m_choiceButtons.Count; i++)
            {
                m_choiceButtons[i].gameObject.SetActive(false);
            }
        }

        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case ScenarioCommandConfig.SelectCommandChoice:
                    m_runningCommands.Insert(0, new CommandMethodObject(ChoiceRun, command, ChoiceUpdate));
                    break;
            }
            base.RunCommand(command);
        }

        public bool ChoiceRun(ScenarioCommand command)
        {
            try
            {
                m_isNowSelect = true;
                var choices = command.m_parameter.Split(',');
                m_jumpLabels = new System.Collections.Generic.List<string>();
                // Hides all buttons first, so buttons left over from an earlier choice with more
                // options stay off.
                HideSelectUI();
                for (int i = 0; i < choices.Length; i++)
                {
                    // Each choice is label:text, so "a:Yes,b:No" gives labels a and b and button
                    // texts Yes and No. More choices than buttons, or a missing colon, throws into
                    // the catch.
                    var c = choices[i].Split(':');
                    m_jumpLabels.Add(c[0]);
                    m_choiceTexts[i].SetText(c[1]);
                    m_choiceButtons[i].gameObject.SetActive(true);
                }
                this.EnableSelectUI(true);

            }
            catch (System.Exception e)
            {
                m_isNowSelect = false;
                UDebug.LogException(e);
                this.HideSelectUI();
                this.EnableSelectUI(false);
                // On failure the panel is closed and true is returned, the same value ChoiceUpdate
                // gives once the selection is over.
                return true;
            }
            return false;
        }
        public bool ChoiceUpdate(ScenarioCommand command)
        {
            if (!m_isNowSelect) this.EnableSelectUI(false);
            // Hides the panel and returns true once a choice has been made; until then it returns
            // false.
            return !m_isNowSelect;
        }
    }
}
