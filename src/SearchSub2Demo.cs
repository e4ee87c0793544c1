/*
 * Plays a timeline cut-in over the map search results, where each prefab slot i shows either an
 * item or a soul at its drop point. initialize converts each drop point into canvas space and
 * hides the half of each slot that does not match its category. Update reacts once to each of two
 * demo events. create builds the prefab by path and runs init, initialize and initAfter in that
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
public class SearchSub2Demo : TimeLineDemoController
{
	[SerializeField][Header("<Setting>")]
	public List<ParticleSystem> m_souls;
	public List<GameObject> m_spotObjs;
	public List<GameObject> m_soulObjs;
	public List<GameObject> m_itemObjs;
	public List<Image> m_items;
	public List<GameObject> m_spots;
	public DemoEventController m_event1Controller;
	public DemoEventController m_event2Controller;

	[SerializeField][Header("<Soul>")]
	public List<Sprite> m_soulBlues;
	public List<Sprite> m_soulReds;
	public List<Sprite> m_soulGolds;

	[SerializeField][Header("<In Data>")]
	public List<Image> m_objects;
	public List<MapDataSetting.SearchItemResult> m_infos;

	/// <summary>
	/// The loop runs m_items.Count times and indexes objects, infos, the footer's stored results
	/// and every slot list at the same i. All of them must hold at least that many entries.
	/// </summary>
	public void initialize(List<Image> objects, List<MapDataSetting.SearchItemResult> infos)
	{
		m_viewObject.SetActive(false);

		m_objects = objects;
		m_infos = infos;
		List<MapDataSetting.SearchItemResult> m_beforeInfo = GameObject.Find("UIMapFooter").GetComponent<MapDataSetting>()._search_item_result;
		// 中心の緯度経度から座標を求める
		MapUtility.LatLon baseLatLon = GameObject.Find("Landscape").GetComponent<GenerateMapInfinite>().baseCenterLatLon;
		for (int i = 0; i < m_items.Count; i++)
		{
			Image image = m_objects[i];

			var lat = m_beforeInfo[i].DropLatitude;
			var lon = m_beforeInfo[i].DropLongitude;
			// 座標計算
			Vector3 position = MapUtility.simpleLatLontoXY(lat,lon, baseLatLon.lat, baseLatLon.lon);
			Vector2 UIPos = Vector2.zero;
			Camera UICamera = GameManager.getInstance.UICamera;
			Camera MainCamera = GameManager.getInstance.MainCamera;
			RectTransform mCavansRect = m_canvas.GetComponent<RectTransform>();
			Vector2 viewPos = RectTransformUtility.WorldToScreenPoint(MainCamera, position);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(mCavansRect, viewPos, UICamera, out UIPos);
			position = UIPos;

			// アイテムかソウルか判定、両方選ばれないものは非アクティブに
			if (m_infos[i].ItemCategory == ITEMCATEGORY.SOUL)
			{
				m_itemObjs[i].SetActive(false);
			}
			else
			{
				m_soulObjs[i].SetActive(false);
			}

			// 画像生成
			if (image)
			{
				m_items[i].GetComponent<RectTransform>().sizeDelta = new Vector2(128, 128);
				m_itemObjs[i].transform.GetChild(1).GetComponent<Image>().sprite = image.sprite;
				m_itemObjs[i].transform.GetChild(1).GetComponent<Image>().material = image.material;
			}

			m_spotObjs[i].GetComponent<RectTransform>().anchoredPosition = position;
			m_soulObjs[i].GetComponent<RectTransform>().anchoredPosition = position;
			m_itemObjs[i].GetComponent<RectTransform>().anchoredPosition = position;
			m_souls[i].gameObject.SetActive(false);
			m_spots[i].gameObject.SetActive(false);
		}
	}

	public override void play()
	{
		m_viewObject.SetActive(true);
		base.play();
	}

	public override void playEnd()
	{
		base.playEnd();
	}

	/// <summary>
	/// isSuccess is set before acting, so each event's response runs only once. The first event
	/// hides the spot effect of non-soul slots. The second switches soul slots from their soul
	/// object to their item object.
	/// </summary>
	void Update()
	{
		if (m_event1Controller.isOpen && !m_event1Controller.isSuccess)
		{
			m_event1Controller.isSuccess = true;

			for (int i = 0; i < m_items.Count; i++)
			{
				// ソウル以外の物だけエフェクト消す
				if (m_infos[i].ItemCategory == ITEMCATEGORY.SOUL)
				{
					continue;
				}
				m_spotObjs[i].SetActive(false);
			}
		}
		if (m_event2Controller.isOpen && !m_event2Controller.isSuccess)
		{
			m_event2Controller.isSuccess = true;

			for (int i = 0; i < m_items.Count; i++)
			{
				if (m_infos[i].ItemCategory == ITEMCATEGORY.SOUL)
				{
					m_itemObjs[i].SetActive(true);
					m_soulObjs[i].SetActive(false);
				}
			}
		}
	}

	void setSoulAnimation(int colorType, int idx)
	{
		ParticleSystem p = m_souls[idx];
		var    tsa = p.textureSheetAnimation;
	}

	/// <summary>
	/// The cast requires the prefab at this path to carry a SearchSub2Demo; initialize must run
	/// between init and initAfter.
	/// </summary>
	public new static SearchSub2Demo create(List<Image> objects, List<MapDataSetting.SearchItemResult> infos, System.Action createCallback, System.Action finishCallback)
	{
		// エフェクト生成と初期化
		string path = "CutIn/Prefabs/SearchSub2Demo";
		DemoController demo = DemoController.createView(path, createCallback, finishCallback);
		demo.init();
		SearchSub2Demo setInfo = (SearchSub2Demo)demo;
		setInfo.initialize(objects, infos);
		demo.initAfter();
		return setInfo;
	}
}
}
