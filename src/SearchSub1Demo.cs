/*
 * Plays a timeline cut-in that places up to ten search results at their map drop points as plain
 * items, event items or souls of three kinds. initialize positions prefab objects or spawned
 * copies and tallies each kind in four counters. It then builds sound streams whose lengths come
 * from those counters. Update holds the timeline at the soul flash while m_LoadNow is set, then
 * starts the flash animators and resumes playback. RemoveDemo only ends the demo after that
 * hand-off has set m_LoadEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Lambda
{ 
public class SearchSub1Demo : TimeLineDemoController
{
	[SerializeField][Header("<Setting>")]
	public bool m_isMoveCameraPosition;

	public GameObject m_BGPlane;
	public List<GameObject> m_Items;
	public List<GameObject> m_EventItems;
	[SerializeField] private GameObject m_ParticleParent;
	[SerializeField] private GameObject m_MaxRareEffect;
	[SerializeField] private GameObject m_RareEffect;
	[SerializeField] private GameObject m_blueEffect;
	[SerializeField] private GameObject m_EventItem;
	[SerializeField] private GameObject m_EventSoul;
	[SerializeField] private SearchFinishEffect m_Effect;
	[SerializeField] private GameObject m_SoulCreateEffect;
	[SerializeField] private GameObject m_DefaultIcon;
	[SerializeField] private GameObject m_RaraSoulCreateEffect;
	[SerializeField] private GameObject m_SoulFlashObject;
	private bool playFlash = false;
	private const string ASSETBUNDLE_DIRECTORY = "ui/cutin/lootbox";
	/// <summary>
	/// Animators of the default icons spawned in CreateSoulParticle; Update enables them and plays
	/// their ItemsEvents state at the flash hand-off.
	/// </summary>
	private List<Animator> m_FlashAnimation=new List<Animator>();
	[SerializeField]
	private List<MapDataSetting.SearchItemResult> m_infos;
    [SerializeField]
    private GameObject m_SkipButton;

    private int itemCount = 0;
    private int rareItemCount = 0;
    private int soulCount = 0;
    private int rareSoulCount = 0;
    private TimeSpan seDelayTime = new TimeSpan(0,0,0,0,200);
    /// <summary>
    /// While true, reaching the flash pauses the director; once it is false, Update resumes
    /// playback and starts the flash animators.
    /// </summary>
    public bool m_LoadNow = true;
    /// <summary>
    /// Set once the flash hand-off has run; it stops further Update work and gates RemoveDemo, so
    /// skipping is ignored before then.
    /// </summary>
    private bool m_LoadEnd = false;
    void Update()
    {
        if (!playFlash && m_SoulFlashObject.activeSelf)
        {
            playFlash = true;

            // While loading is still going, the timeline is held at the flash frame; the block
            // below resumes it once m_LoadNow turns false.
            if(m_LoadNow)
            {
                m_director.Pause();
            }
            else
            {
                m_LoadEnd = true;
                foreach (Animator anim in m_FlashAnimation)
                {
                    anim.enabled = true;
                    anim.Play("ItemsEvents");
                }
            }
        }
        if (m_LoadEnd)
        { 
            return;
        }
        // Runs on the first frame that m_LoadNow is false and m_LoadEnd is unset, whether or not
        // the flash was reached, and marks the hand-off done so it does not repeat.
        if (!m_LoadNow)
        {
            foreach (Animator anim in m_FlashAnimation)
            {
                anim.enabled = true;
                anim.Play("ItemsEvents");
            }
            m_director.Play();
            m_LoadEnd = true;
        }
    }
	/// <summary>
	/// Entry i of infos is paired with entry i of images, of the footer's stored results (which
	/// give the drop coordinates) and of m_Items or m_EventItems. All of these must be at least as
	/// long as the entries processed, at most ten.
	/// </summary>
	public void initialize(List<ImageContainer> images, List<MapDataSetting.SearchItemResult> infos)
	{
        itemCount = 0;
        rareItemCount = 0;
        soulCount = 0;
        rareSoulCount = 0;
        m_infos = infos;
		m_viewObject.SetActive(false);
        List<MapDataSetting.SearchItemResult> m_beforeInfo = GameManager.getInstance.UI.uiMapFooter.transform.GetComponent<MapDataSetting>()._search_item_result;
        MapUtility.LatLon baseLatLon = GameObject.Find("Landscape").GetComponent<GenerateMapInfinite>().centerLatLon;
        int count = 10;
        for (int i = 0; i < infos.Count; i++)
		{
            if (i >= count)
                break;
            var lat = m_beforeInfo[i].DropLatitude;
            var lon = m_beforeInfo[i].DropLongitude;
            Vector3 position = MapUtility.simpleLatLontoXY(lat,lon, baseLatLon.lat, baseLatLon.lon);
            Vector2 UIPos = Vector2.zero;
            Camera UICamera = GameManager.getInstance.UICamera;
            Camera MainCamera = GameManager.getInstance.MainCamera;
            foreach (Canvas Epositon in m_canvasList)
            {
                Epositon.worldCamera = UICamera;
            }
            RectTransform mCavansRect = GameManager.getInstance.UI.uiMapFooter.GetComponent<RectTransform>();
            // World position is projected to a screen point by the main camera, then to a local
            // point in the footer's RectTransform by the UI camera; that point becomes the
            // anchoredPosition.
            Vector2 viewPos = RectTransformUtility.WorldToScreenPoint(MainCamera, position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(mCavansRect, viewPos, UICamera, out UIPos);
            if (infos[i].ItemCategory == ITEMCATEGORY.SOUL)
            {
                CreateSoulParticle(infos[i], UIPos, images[i]);
            }
            else if (infos[i].isEventItem)
            {
                // Event items are named after their drop point and counted with rare items, which
                // sets the length of the 4.5 second sound stream.
                m_EventItems[i].name = lat + "," + lon;
                SetupImage(m_EventItems[i], images[i], UIPos);
                rareItemCount++;
            }
            else
            {
                m_Items[i].name = lat + "," + lon;
                SetupImage(m_Items[i], images[i], UIPos);
                itemCount++;
            }
		}
        m_SkipButton.GetComponent<CustomButton>().onClick.AddListener(RemoveDemo);

        m_canvasList.Last().sortingLayerName = "Top";
        // Streams are built once the counters are filled, because Take reads them when the
        // stream is built.
        CreateRxStream();
    }

    /// <summary>
    /// Each stream watches the director's time and, for every change past its threshold (2.2, 4.5,
    /// 6.66 or 9 seconds), plays the sound 200 ms later. Take ends it after as many sounds as its
    /// counter holds. Example: with itemCount 3, the first three time changes past 2.2 seconds each
    /// give a sound; with a count of 0 there is none.
    /// </summary>
    void CreateRxStream()
    {
        m_director.ObserveEveryValueChanged(director => director.time).Where(time => time > 2.2f).Delay(seDelayTime).Take(itemCount).Select(time => "SE_BTL_HOUSHOU").Subscribe(PlaySE).AddTo(this);
        m_director.ObserveEveryValueChanged(director => director.time).Where(time => time > 4.5f).Delay(seDelayTime).Take(rareItemCount).Select(time => "SE_BTL_HOUSHOU").Subscribe(PlaySE).AddTo(this); ;
        m_director.ObserveEveryValueChanged(director => director.time).Where(time => time > 6.66f).Delay(seDelayTime).Take(soulCount).Select(time => "SE_BTL_HOUSHOU").Subscribe(PlaySE).AddTo(this); ;
        m_director.ObserveEveryValueChanged(director => director.time).Where(time => time > 9f).Delay(seDelayTime).Take(rareSoulCount).Select(time => "SE_BTL_HOUSHOU").Subscribe(PlaySE).AddTo(this); ;
        // Unlike the Take counts, rareSoulCount is read here at each emission; First plays this
        // sound once, only if a soul of rarity 5 or more exists.
        m_director.ObserveEveryValueChanged(director => director.time).Where(time => time > 9.0f && rareSoulCount > 0).First().Select(time => "SE_HAMMER").Subscribe(PlaySE).AddTo(this);
    }

    void PlaySE(string playSE)
    {
        SoundManager.getInstance.playSE(playSE, -1);
    }
	void CreateSoulEffect(GameObject effect, GameObject parent, Vector2 position)
	{
		GameObject paricle = Instantiate(effect, parent.transform) as GameObject;
		paricle.GetComponent<RectTransform>().anchoredPosition = position;
		paricle.SetActive(true);
	}

	/// <summary>
	/// Event souls go on canvases 4 and 5 and count as rare items; rarity 5 or more goes on
	/// canvases 2 and 7 as rare souls; any other soul goes on the first canvas and canvas 6.
	/// m_canvasList needs at least nine canvases.
	/// </summary>
	public void CreateSoulParticle(MapDataSetting.SearchItemResult info, Vector2 position, ImageContainer image)
	{
		// Results whose ObjectType is not 3 also get a default icon on canvas 8, whose animator
		// waits in m_FlashAnimation for the flash.
		if (info.ObjectType != 3)
		{
			GameObject defaultIcon = Instantiate(m_DefaultIcon, m_canvasList[8].transform) as GameObject;

			defaultIcon.SetActive(true);
			defaultIcon.GetComponent<RectTransform>().anchoredPosition = position;
            m_FlashAnimation.Add(defaultIcon.GetComponent<Animator>());
        }
		// ブルーとレアの判定
		int rareType = GameManager.getInstance.master.getCharacterInfo(info.ItemID).rarity;
		// パーティクルを変えて生成
		GameObject parts = null;
		if(info.isEventItem)
		{
			parts = Instantiate(m_EventSoul, m_canvasList[4].transform) as GameObject;
			parts.name = info.DropLatitude + "," + info.DropLongitude;
			CreateSoulEffect(m_RaraSoulCreateEffect, m_canvasList[5].gameObject, position);
			rareItemCount++;
		}
		else if (rareType >= 5)
		{
			parts = Instantiate(m_MaxRareEffect, m_canvasList[2].transform) as GameObject;
			parts.name = info.DropLatitude + "," + info.DropLongitude;
			CreateSoulEffect(m_RaraSoulCreateEffect, m_canvasList[7].gameObject, position);
			rareSoulCount++;
		}
		else
		{
			parts = Instantiate(m_RareEffect, m_canvasList.First().transform) as GameObject;
			parts.name = info.DropLatitude + "," + info.DropLongitude;
			CreateSoulEffect(m_SoulCreateEffect, m_canvasList[6].gameObject, position);
			soulCount++;
		}

		SetupSoulImage(parts, image, position);
        
	}

	/// <summary>
	/// The "item" child is sized to 128×128; a null image keeps the prefab's own sprite and
	/// material. The object is then placed and passed to m_Effect.
	/// </summary>
	public void SetupImage(GameObject target, ImageContainer image, Vector2 position)
	{
		target.SetActive(true);
		target.transform.Find("item").GetComponent<RectTransform>().sizeDelta = new Vector2(128, 128);
		if (image != null)
		{
			target.transform.Find("item").GetComponent<Image>().sprite = image.sprite;
			target.transform.Find("item").GetComponent<Image>().material = image.material;
		}
		target.GetComponent<RectTransform>().anchoredPosition = position;
		m_Effect.Add(target);
	}

	public void SetupSoulImage(GameObject target, ImageContainer image, Vector2 position)
	{
		target.SetActive(true);

		Transform targetObj = target.transform.GetChild(target.transform.childCount - 1);

		targetObj.GetComponent<RectTransform>().sizeDelta = new Vector2(128, 128);

		if (image != null)
		{
			targetObj.GetComponent<Image>().sprite   = image.sprite;
			targetObj.GetComponent<Image>().material = image.material;
		}

		target.GetComponent<RectTransform>().anchoredPosition = position;
		m_Effect.Add(target);
	}

	public override void play()
	{
		m_viewObject.SetActive(true);

		if (m_isMoveCameraPosition && m_camera != null)
		{
			this.transform.position = m_camera.transform.position;
			this.transform.rotation = m_camera.transform.rotation;

			// x軸90度の回転だが、カメラの向きが下向きの場合を考慮し、カメラの向きを引いて九十度になるようにする
			Vector3 planeAngle = m_BGPlane.transform.localEulerAngles;
			// Example: a camera pitched 30 degrees gives the plane 60 degrees, so the two angles
			// add up to 90.
			planeAngle.x = 90f - m_camera.transform.localEulerAngles.x;
			m_BGPlane.transform.localEulerAngles = planeAngle;
		}

		base.play();
	}

	/// <summary>
	/// Does nothing until Update has finished the flash hand-off; after that it forces the finish
	/// flag and destroys the demo.
	/// </summary>
	public void RemoveDemo()
	{
        if (!m_LoadEnd)
            return;
        isFinishForce = true;

		destroy();
	}


	public override void playEnd()
	{
		base.playEnd();
	}

	/// <summary>
	/// Coroutine that loads the prefab from ASSETBUNDLE_DIRECTORY; the wrapper passes the created
	/// demo to createCallback and keeps it, so init and initAfter run after the load.
	/// </summary>
	public static IEnumerator LoadAndCreate(Action<SearchSub1Demo> createCallback, Action finishCallback, Action loadFailedCallback)
	{
		SearchSub1Demo demo = null;
		var _createCallback = new Action<SearchSub1Demo>((_demo) =>
		{    
			if (createCallback != null)
			{
				createCallback(_demo);
			}
			demo = _demo;
		});
		string assetName = "SearchSub3Demo";
		yield return loadAndCreateView<SearchSub1Demo>(ASSETBUNDLE_DIRECTORY, assetName, _createCallback, finishCallback, loadFailedCallback);
		// demo is set only by the create callback, so a failed load leaves it null and nothing is
		// initialized.
		if (demo == null)
			yield break;
		demo.init();
        demo.initAfter();
	}
	public void Call() { }
}
}
