using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Lambda
{
    /// <summary>
    /// Background commands. Each is pushed to the front of the running queue. Load keeps the
    /// listener running until every sprite in its comma-separated list has arrived.
    /// </summary>
    public class BackgroundListener : CommandListener
    {
        public Image m_bg;
        public List<Sprite> m_bgSprites;
        private int m_loading;

        public override void RunCommand(ScenarioCommand command)
        {
            switch (command.m_command)
            {
                case "Load":
                    m_runningCommands.Insert(0, new CommandMethodObject(LoadRun, command, LoadUpdate));
                    break;
                case "Set":
                    m_runningCommands.Insert(0, new CommandMethodObject(SetRun, command));
                    break;
                case "Show":
                    m_runningCommands.Insert(0, new CommandMethodObject(ShowRun, command));
                    break;
                case "Hide":
                    m_runningCommands.Insert(0, new CommandMethodObject(HideRun, command));
                    break;
            }
            base.RunCommand(command);
        }

        public bool LoadRun(ScenarioCommand command)
        {
            this.LoadBackGroundImage(command.m_parameter);
            return false;
        }

        public bool LoadUpdate(ScenarioCommand command)
        {
            m_isRunning =this.LoadBackGroundWait();
            return !m_isRunning;
        }

        public bool SetRun(ScenarioCommand command)
        {
            for (int i = 0; i < m_bgSprites.Count; i++)
            {
                // Matches by sprite name, which is the texture name. An unknown name leaves the
                // background unchanged but still completes the command.
                if (m_bgSprites[i].name.Equals(command.m_parameter))
                {
                    m_bg.sprite = m_bgSprites[i];
                    m_bg.SetNativeSize();

                    //背景をエリア内に収まるようにする
                    Vector2 pos = m_bg.rectTransform.anchoredPosition;

                    //中央合わせ
                    pos.y = 0;
                    m_bg.rectTransform.anchoredPosition = pos;
                    return true;
                }
            }
            return true;
        }

        public bool ShowRun(ScenarioCommand command)
        {
            m_bg.color = new Color(1, 1, 1, 1);
            return true;
        }

        public bool HideRun(ScenarioCommand command)
        {
            m_bg.color = new Color(1, 1, 1, 0);
            return true;
        }

        public void LoadBackGroundImage(string ids)
        {
            string[] idlist = ids.Split(',');
            // A fresh list replaces the old one, and the sprites are added in the order their
            // loads complete, which may differ from the order in the list.
            m_bgSprites = new List<Sprite>();
            m_loading = 0;
            for (int i = 0; i < idlist.Length; i++)
            {
                string n = "bg";
                string fname = idlist[i];
                m_loading++;
                // Each id loads from the "bg" bundle. The callback skips a result with no texture
                // but still counts it as finished.
                ResourceManager.load<Texture2D>(n, fname, (ro) =>
                 {
                     Texture2D tex = ro != null ? ro.asset<Texture2D>() : null;
                     if (tex == null)
                     {
                         m_loading--;
                         return;
                     }
                     Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                     sp.name = tex.name;
                     m_bgSprites.Add(sp);
                     m_loading--;
                 }, true);
            }
        }

        public bool LoadBackGroundWait()
        {
            return m_loading > 0;
        }
    }
}
