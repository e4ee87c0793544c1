/*
 * Plays the card synthesis cut-in: initialize shows the hero's card, the big-success or
 * normal-success banner, recoloured flames on a big success and a level-up marker. After the end
 * controller reports the end, Update starts a coroutine that waits for a touch, then forces the
 * finish and switches to the my-page view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
public class SynthesisDemo : TimeLineDemoController
{
	[SerializeField][Header("<Setting>")]
	public GameObject m_card;
	[SerializeField] private Image m_cardImage;
	[SerializeField] private GameObject m_successObj;
	[SerializeField] private GameObject m_lvUpObj;
	[SerializeField] private GameObject m_bigSuccessObj;
	public List<ParticleSystem> m_flameParticles;

	public DemoEndController m_endController;
	[SerializeField]
	private GameObject[] m_inActiveObjList;

	bool m_isBigSuccess = false;
	bool m_isEndWait = false;

	/// <summary>
	/// Awakened heroes use the awakened card art; when no image is found, the card keeps its
	/// current sprite.
	/// </summary>
	void setCardImage(Image cardImage, HeroInfo hero)
	{
		var category = (hero.isAwaken)?
			UIResourceStorage.ImageResourceCategory.AwakenCharaCard
			: UIResourceStorage.ImageResourceCategory.CharaCard;
		
		UIResourceStorage rsorage = UIResourceStorage.getInstance();
		ImageContainer image = rsorage.getImage(hero.characterID, category);
		if (image != null)
		{
			cardImage.sprite = image.sprite;
			cardImage.material = image.material;
		}
	}

	public void initialize(bool isBigSuccess, HeroInfo hero, HeroInfo afterHero)
	{
		m_viewObject.SetActive(false);

		foreach(GameObject obj in m_inActiveObjList)
		{
			obj.SetActive(false);
		}

		m_isBigSuccess = isBigSuccess;

		if (m_endController != null)
		{
			m_endController.m_isEnd = false;
		}

		setCardImage(m_cardImage, hero);
		showSuccessObj(m_isBigSuccess);
		if (m_isBigSuccess)
		{
			setParticleColor(m_flameParticles);
		}

		// Only a strict rise in level shows the marker; equal levels hide it.
		bool isLvUp = hero.level < afterHero.level;

		m_lvUpObj.SetActive(isLvUp);
	}

	void showSuccessObj(bool isBigsuccess)
	{
		m_bigSuccessObj.SetActive(isBigsuccess);
		m_successObj.SetActive(!isBigsuccess);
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
	/// m_isEndWait ensures only one waiting coroutine is started.
	/// </summary>
	void Update()
	{
		if (m_endController.isEnd() && m_isEndWait == false)
		{
			StartCoroutine(onWaitEnd());
			m_isEndWait = true;
		}
	}

	/// <summary>
	/// If the load produced no demo, initialization is skipped and failedCallback, when given, is
	/// invoked here.
	/// </summary>
	public static IEnumerator loadAndCreate(bool isBigSuccess, HeroInfo hero, HeroInfo afterHero, System.Action<SynthesisDemo> createCallback, System.Action finishCallback, System.Action failedCallback = null)
	{
		SynthesisDemo demo = null;
		System.Action<SynthesisDemo> callback = (_demo) =>
		{
			demo = _demo;
			if (createCallback != null)
			{
				createCallback(_demo);
			}
		};
		yield return loadAndCreateView("ui/cutin/synthesis", "SynthesisDemo", callback, finishCallback, failedCallback);
		if (demo != null)
		{
			demo.init();
			demo.initialize(isBigSuccess, hero, afterHero);
			demo.initAfter();
		}
		else
		{
			if (failedCallback != null)
			{
				failedCallback();
			}
		}
	}

	public new static SynthesisDemo create(bool isBigSuccess, HeroInfo hero, HeroInfo afterHero, System.Action createCallBack, System.Action finishCallback)
	{
		string path = "CutIn/Prefabs/SynthesisDemo";
		DemoController demo = DemoController.createView(path, null, finishCallback);
		demo.init();
		var setInfo = (SynthesisDemo)demo;
		setInfo.initialize(isBigSuccess, hero, afterHero);
		demo.initAfter();
		return setInfo;
	}

	/// <summary>
	/// Polls the touch state once per frame; the loop exits only on a touch that ended or was
	/// cancelled, which then finishes the demo.
	/// </summary>
	IEnumerator onWaitEnd()
	{
		bool isTap = false;
		while (isTap == false)
		{
			TouchUtility touch = GameManager.getInstance.touchUtility;
			var touchInfo = touch.GetPhase();
			if (touchInfo.state == TouchUtility.TouchState.Ended ||
				touchInfo.state == TouchUtility.TouchState.Canceled)
			{
				isTap = true;
				isFinishForce = true;
				changeMypageSceneView(true);
			}
			else
			{
				yield return null;
			}
		}
	}
}
}
