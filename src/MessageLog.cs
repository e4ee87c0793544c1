/*
 * Runs a log panel that fills itself. A coroutine started from Start appends a generated,
 * time-stamped line to logs about every ten real-time seconds and redraws logText with the newest
 * line first. logButton switches the panel between a 45-high strip and a 500-high view with
 * scrollbars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class MessageLog : MonoBehaviour
{
    public GameObject         m_bg              = null;
    public RectTransform      m_logArea         = null;
    public Image              m_scrollberBg     = null;
    public Image              m_scrollberHandle = null;

    /// <summary>
    /// Set true when LogUpdate starts; setting it false ends the loop after the current one-second
    /// wait.
    /// </summary>
    public bool               isLogUpdateRunning = false;

    public List<string>       logs = new List<string>();

    public TextMeshProUGUI    logText;
    public CustomButton       logButton;

    // Start is called before the first frame update
    void Start()
    {
        logButton.onClick.AddListener(() =>
        {
            // A height above 45 means the panel is open, so a click collapses it and hides the
            // background and scrollbar; any other height opens it.
            if (m_logArea.sizeDelta.y > 45) {
                m_bg.SetActive(false);
                m_scrollberBg    .enabled = false;
                m_scrollberHandle.enabled = false;
                m_logArea.sizeDelta = new Vector2(m_logArea.sizeDelta.x, 45);
            }
            else
            {
                m_bg.gameObject.SetActive(true);
                m_scrollberBg    .enabled = true;
                m_scrollberHandle.enabled = true;
                m_logArea.sizeDelta = new Vector2(m_logArea.sizeDelta.x, 500);
            }
        });

        StartCoroutine(LogUpdate());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator LogUpdate() {
        isLogUpdateRunning = true;
        short count = 0;
        while (isLogUpdateRunning)
        {
            // count rises once per second, so the first line appears after ten waits and then
            // every ten seconds. Trimming happens before the add, so the list holds at most 101
            // entries afterwards.
            if (count >= 10) {
                if (logs.Count > 100) {
                    logs.RemoveRange(0, logs.Count - 100);
                }

                string[] _county = new string[] { "市", "町", "村", "区" };
                string[] _rarity = new string[] { "SR", "SSR", "UR" };
                // SR is picked 80% of the time; otherwise a second roll gives SSR 80% of the time,
                // so SSR lands at about 16% and UR at about 4%.
                string log = System.DateTime.Now.ToString("HH:mm") + " " +
                    "金の八咫烏、【○○" + _county[UnityEngine.Random.Range(0, 4)] + "】を旋回中、" +
                    (UnityEngine.Random.Range(0, 100) < 80 ? _rarity[0] : (UnityEngine.Random.Range(0, 100) < 80 ? _rarity[1] : _rarity[2])) + "が手に入るかも・・・!?";
                logs.Add(log);
                logText.SetText(string.Join("\n", Enumerable.Reverse(logs).ToArray()));
                count = 0;
            }

            count++;
            yield return new WaitForSecondsRealtime(1);
        }
    }
}
