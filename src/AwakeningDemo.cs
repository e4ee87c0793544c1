/*
 * Plays the awakening (evolution) demo with three card images. loadAndCreate waits for the view to
 * load, stops if loading failed, then fills the images, runs init and initAfter, and starts
 * playback unless the prefab plays on awake. Each image uses the awakened or normal card sprite to
 * match that hero.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	/// <summary>
	/// 武将の覚醒（進化）の演出：進化前と素材の武将が消え、進化後の武将が現れる。
	/// 立ち絵はDemoInvokeUtilityがUIResourceStorageに読み込み済み。
	/// </summary>
	public class AwakeningDemo : TimeLineDemoController
	{
		[SerializeField]
		[Header("<Setting>")]
		private Image m_beforeImage;
		[SerializeField]
		private Image m_materialImage;
		[SerializeField]
		private Image m_afterImage;

		private static void setCardImage(Image cardImage, HeroInfo hero)
		{
			// Each hero's isAwaken flag picks the sprite category, so before, material and after
			// can each use a different category.
			UIResourceStorage.ImageResourceCategory category = hero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCard : UIResourceStorage.ImageResourceCategory.CharaCard;
			ImageContainer container = UIResourceStorage.getInstance().getImage(hero.id, category);
			// If no image is stored, the prefab's sprite stays in place.
			if (container != null)
			{
				cardImage.sprite = container.sprite;
			}
		}

		private void initialize(HeroInfo before, HeroInfo material, HeroInfo after)
		{
			// The demo removes itself when the timeline finishes.
			m_finishAfterRemove = true;
			setCardImage(m_beforeImage, before);
			setCardImage(m_materialImage, material);
			setCardImage(m_afterImage, after);
		}

		public static IEnumerator loadAndCreate(HeroInfo before, HeroInfo material, HeroInfo after, Action<AwakeningDemo> createCallback, Action finishCallback, Action failedCallback = null)
		{
			AwakeningDemo demo = null;
			// The wrapper keeps the created instance in demo so the coroutine can carry on after
			// loadAndCreateView returns.
			Action<AwakeningDemo> callback = (AwakeningDemo _demo) =>
			{
				demo = _demo;
				if (createCallback != null)
				{
					createCallback(_demo);
				}
			};

			yield return loadAndCreateView<AwakeningDemo>("ui/demo", "AwakeningDemo", callback, finishCallback, failedCallback);

			// 読み込みに失敗した時はloadAndCreateViewが失敗のコールバックを呼んでいる
			if (demo == null)
			{
				yield break;
			}
			// This order is required: init, then the images, then initAfter, which may already
			// start playback.
			demo.init();
			demo.initialize(before, material, after);
			demo.initAfter();
			if (!demo.m_playOnAwake)
			{
				demo.play();
			}
		}
	}
}
