/*
 * A Unity UI component for one scenario log entry: it keeps a command group index and shows either
 * a speaker name with tag-stripped text, or a choice entry whose chosen option is shown in red.
 * Choices must be stored before ShowSelectChoices.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System.Text.RegularExpressions;

namespace Lambda
{
    [System.Serializable]
    public class ScenarioLogItem : MonoBehaviour
    {
        public int m_index;                     // コマンドグループインデックス
        public string m_nameStr;                // ログ名
        public string m_textStr;                // ログ文章
        public TextMeshProUGUI m_name;          // ログ名
        public TextMeshProUGUI m_text;          // ログ文章
        public List<string> m_seletcStrs = new List<string>();

        public int LogCommandGroupIndex
        {
            get { return m_index; }
        }

        public bool IsSelectItem
        {
            // True once SetSelectChoicesData has stored a nonempty list.
            get { return m_seletcStrs.Count > 0; }
        }

        // コマンドグループインデックスの設定
        public void SetCommandGroupIndex(int index)
        {
            m_index = index;
        }

        // メッセージ情報を設定
        public void SetMessageData(string name, string text)
        {
            m_name.SetText(name);

            // The lazy match removes each tag separately, so "<b>Hi</b>" becomes "Hi" instead of
            // losing everything between the first "<" and last ">".
            string str = "<.*?>";
            string removeStr = Regex.Replace(text, str, string.Empty);
            m_text.SetText(removeStr);
        }

        // 選択肢情報を設定
        public void SetSelectChoicesData(List<string> choices)
        {
            m_name.SetText("<選択>");
            m_seletcStrs = choices;
        }

        // 選択肢表示
        public void ShowSelectChoices(int select)
        {
            // An out-of-range index is caught here, leaving text and colors unchanged.
            try
            {
                m_text.SetText(m_seletcStrs[select]);
                m_name.color = Color.red;
                m_text.color = Color.red;

            }
            catch (System.Exception) { }
        }

        public void Show(bool enable = true)
        {
            gameObject.SetActive(enable);
        }
    }
};
