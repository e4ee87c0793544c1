/*
 * Runs the search cut-in. On Start it flags the game as in a demo, hides the map view and loads a
 * SearchSub1Demo, which it fills with item icons once the map footer reports its images loaded.
 * While it runs, a touch that begins sets Time.timeScale to 4, and a touch that ends restores the
 * saved scale. When the sub demo finishes or forces its end, this restores the map view, time
 * scale and demo flag, calls the finish callback and destroys itself. create instantiates the
 * prefab and stores that callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
public class SearchDemo : MonoBehaviour {
    System.Action m_finishCallBack;

    public enum SEARCHTYPE
    {
        BOX10 = 0, //10連
        ONE = 1, //1連
        MAX = 2,
    }

    [SerializeField]
    [Header("<test>")]
    public List<GameObject> m_items;

    public List<GameObject> m_chars;

    public GameObject m_BaseIcon;

    public class SearchDemoInfo
    {
        public int type;
        public string id;
        public bool isRare;
        public int colType;

        public SearchDemoInfo()
        {
            type = 0;
            id = string.Empty;
            isRare = false;
            colType = 0;
        }
    }

    void Start () {
        StartCoroutine(Demo());
	}

    private IEnumerator Demo()
    {
        GameManager.getInstance.state.isDemo = true;
        // The footer is found by object name, so it must be in the scene when the demo starts.
        var m_MapData = GameObject.Find("UIMapFooter").GetComponent<MapDataSetting>();
        DemoController.changeMapSceneView(false);

        // Saved so the exit path restores the scale the game had before any fast-forward.
        var defaultTImeScale = Time.timeScale;

        bool isStart1 = true;

        SearchSub1Demo demo1 = null;
        yield return SearchSub1Demo.LoadAndCreate((SearchSub1Demo _demo1) =>
        {
            demo1 = _demo1;
        }, () =>
        {
            isStart1 = false;
        }, null);

        bool isInit = false;

		while(isStart1)
		{
            // Icons are built once, on the first frame the map data has its images loaded.
            if(!isInit && m_MapData.isLoadImage){
                InitImage(m_MapData,demo1);
                isInit = true;
            }

			if(demo1 != null && demo1.isFinishForce == true)
			{
				break;
			}

			TouchUtility touch = GameManager.getInstance.touchUtility;
			TouchInfo tinfo = touch.GetPhase();
            if (tinfo.state == TouchUtility.TouchState.Ended)
            {
                Time.timeScale = defaultTImeScale;
            }
			else if (tinfo.state == TouchUtility.TouchState.Began)
            {
                Time.timeScale = 4;
            }
            yield return null;
		}
        yield return null;

        DemoController.changeMapSceneView(true);
        Time.timeScale = defaultTImeScale;

        GameManager.getInstance.state.isDemo = false;

        if (m_finishCallBack != null)
        {
            m_finishCallBack();
            // Cleared so the callback runs only once.
            m_finishCallBack = null;
        }

        Destroy(gameObject);
	}

    void InitImage(MapDataSetting mapData,SearchSub1Demo demo)
    {
        var icons = new List<ImageContainer>();

        var data = mapData._search_item_result;
        // 何個出すか
        int MAX = 10;

        int count = 0;
        // Only the first MAX results get icons, and later ones are skipped, but initialize still
        // receives the full result list.
        foreach(var item in mapData._search_item_result)
        {
            if (count >= MAX)
                continue;

            var container = UIResourceUtility.getIcon(item.ItemCategory, item.ItemID);
            icons.Add(container);

            ++count;
        }

        // The flag is cleared before initialize and play are called on the sub demo.
        demo.m_LoadNow = false;
        demo.initialize(icons, data);
        demo.play();
    }

    private IEnumerator startDemo()
    {
        yield return null;
    }

    private void setCallback(System.Action finishCallback)
    {
        m_finishCallBack = finishCallback;
    }

	public static SearchDemo create(System.Action finishCallback)
    {
        GameObject prefabObj = (GameObject)LoadManager.load("CutIn/Prefabs/SearchDemo");
        GameObject demoObj = (GameObject)UnityEngine.Object.Instantiate(prefabObj);
        demoObj.name = prefabObj.name;

        SearchDemo demo = demoObj.GetComponent<SearchDemo>();
        demo.setCallback(finishCallback);

        return demo;
    }
}
}
