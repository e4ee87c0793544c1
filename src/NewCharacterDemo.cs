/*
 * Builds the character-acquisition cut-in. create loads and instantiates a prefab, InitImage fills
 * it with a character's standing image, name and description, and Close wires the close button to
 * run the caller's callback and destroy the view's parent. The standing image comes through an
 * asynchronous resource load, so it can appear after the text is set. SetSkipAction optionally
 * shows a skip button that tears the demo down and runs the given action.
 */
using UnityEngine;
using Lambda;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class NewCharacterDemo : TimeLineDemoController
{
    [SerializeField]
    private GameObject m_SkipButton;
    [SerializeField]
    private GameObject m_AlphaButton;

    public static NewCharacterDemo create(MasterCharacterInfo info, System.Action finishCallback)
    {
        GameObject origin = (GameObject)LoadManager.load("CutIn/Prefabs/CharaGetScenario");
        GameObject gameObject = Instantiate(origin);
        gameObject.name = origin.name;
        NewCharacterDemo demo = gameObject.GetComponent<NewCharacterDemo>();
        demo.InitImage(info);
        demo.Close(finishCallback);
        return demo;
    }

    public void SetCreateImage(Sprite sprite)
    {
        // Viewを探す
        Transform mainView = transform.Find("View").Find("CharaGetScenarioCanvas1");

        // Adding Image to a new GameObject also adds the RectTransform that the anchoredPosition
        // line uses. Sibling index 0 draws it behind the canvas's other children.
        GameObject image = new GameObject();
        image.transform.SetParent(mainView);
        image.transform.SetSiblingIndex(0);
        Image img = image.AddComponent<Image>();
        img.sprite = sprite;
        image.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150.0f);
        image.transform.localScale = Vector2.one;
        img.SetNativeSize();
    }

    public void InitImage(MasterCharacterInfo info)
    {
        // 立ち絵生成
        Transform mainView   = m_viewObject.transform.Find("CharaGetScenarioCanvas1");
        GameObject standImage = mainView.Find("adv_2 (1)").gameObject;
        // The placeholder only supplies a y position. The loaded image goes into the same parent
        // at sibling index 1 and takes the placeholder's anchored y while keeping its own x.
        standImage.SetActive(false);
        string resName = "adv_1";
        ResourceManager.load<GameObject>("character/" + info.characterID, resName, (ResourceOperation assets) =>
        {
            // Unity's overloaded null check makes this false if the placeholder was destroyed
            // before the load finished. In that case nothing is instantiated.
            if(standImage != null)
            {
                GameObject stand = assets.asset<GameObject>();
                GameObject character = Instantiate(stand, standImage.transform.parent);
                Vector2 tmpVec       = character.transform.GetComponent<RectTransform>().anchoredPosition;
                character.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmpVec.x, standImage.GetComponent<RectTransform>().anchoredPosition.y);
                character.transform.SetSiblingIndex(1);
            }
        }, true, false);
        // 名前生成
        Canvas canvas = m_viewObject.transform.Find("CharaGetScenarioCanvas3").GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
        string name = info.name2;
        GameObject nameTextObject                = mainView.Find("NameArea").GetChild(0).gameObject;
        nameTextObject.GetComponent<TextMeshProUGUI>().text = name;

        // キャラクター説明
        string explains = info.pickup_flaver;
        GameObject textTextObject                = mainView.Find("MessageText").gameObject;
        textTextObject.GetComponent<TextMeshProUGUI>().text = explains;
    }

    public void Close(System.Action finishCallback)
    {
        GameObject closeButton = m_viewObject.transform.Find("CharaGetScenarioCanvas2").Find("GameObject").Find("Close").gameObject;
        closeButton.GetComponent<CustomButton>().onClick.AddListener(() => 
        {
            // The callback runs before Destroy is requested on the view's parent object.
            GameObject parent = m_viewObject.transform.parent.gameObject;
            finishCallback?.Invoke();
            Destroy(parent);
        });
    }

    public void SetSkipAction(UnityAction skipAction)
    {
        if(skipAction != null)
        {
            m_SkipButton.SetActive(true);
            // Old listeners are removed first, so repeated calls replace the skip action instead
            // of stacking. A null skipAction leaves the button as it was.
            m_SkipButton.GetComponent<CustomButton>().onClick.RemoveAllListeners();
            m_SkipButton.GetComponent<CustomButton>().onClick.AddListener(() =>
            {
                // m_endCallback is cleared before destroy() runs, and skipAction is invoked after
                // it.
                m_endCallback = null;
                destroy();
                skipAction.Invoke();
            });
        }
    }

    void testCode()
    {
    }

    public override void play()
    {
        base.play();
    }

    /// <summary>
    /// Overridden with an empty body, so the base playEnd is not called.
    /// </summary>
    public override void playEnd()
    {

    }
}
