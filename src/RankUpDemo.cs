/*
 * Shows the rank-up cut-in. create instantiates the prefab, and Init writes the before and after
 * ranks, makes the button call endAction and destroy the object, and starts playback at once.
 */
using UnityEngine;
using Lambda;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class RankUpDemo : TimeLineDemoController
{
    [SerializeField]
    private TextMeshProUGUI   m_beforeText;
    [SerializeField]
    private TextMeshProUGUI   m_afterText;
    [SerializeField]
    private CustomButton      m_Button;
   
    public static RankUpDemo create(int before, int after, UnityAction endAction = null)
    {
        GameObject origin = (GameObject)LoadManager.load("CutIn/Prefabs/RankUP");
        GameObject gameObject        = (GameObject)Object.Instantiate((Object)origin);
        gameObject.name              = origin.name;
        RankUpDemo component         = gameObject.GetComponent<RankUpDemo>();
        component.Init(before, after, endAction);
        return component;
    }

    public void Init(int before, int after, UnityAction endAction = null)
    {
        m_beforeText.text = "段位 " + before.ToString();
        // The after text gets only the number, while the before text carries the prefix.
        m_afterText.text = "" + after.ToString();

        m_Button.onClick.AddListener(() =>
        {
            // endAction runs before the object is destroyed, and a null endAction is skipped.
            endAction?.Invoke();
            Destroy(this.gameObject);
        });
        play();
    }

    public override void play()
    {
        base.play();
    }

    public override void playEnd()
    {
        base.playEnd();
    }
}
