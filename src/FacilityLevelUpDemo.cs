/*
 * Shows a facility level-up cut-in. create loads and instantiates the prefab, then calls
 * initialize. initialize writes the old and new levels as text, puts the chosen facility's normal
 * and flash sprites on the two images, and starts the timeline at once through play. playEnd does
 * nothing, so the cut-in stays on screen after the timeline ends. It closes only when its button
 * is pressed, which runs the optional callback and destroys the whole object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using TMPro;

namespace Lambda
{
	public class FacilityLevelUpDemo : TimeLineDemoController
	{
		/// <summary>
		/// Selects which sprite pair initialize places on the normal and flash images.
		/// </summary>
		public enum LevelUpAnimationType
		{
			Market,
			Field,
			Blacksmith
		}

		// 演出内変化オブジェクト参照
		[Header( "[Controll Object]" )]
		public TextMeshProUGUI		m_before;
		public TextMeshProUGUI		m_after;
		public Image				m_levelUpTargetImage;	// 通常画像参照用
		public Image				m_levelUpTargetFlashImage;	// フラッシュ画像参照用

		// 演出内で使用する画像
		[Header( "[UseImages]" )]
		public Sprite				m_marketSprite;
		public Sprite				m_marketFlashSprite;

		public Sprite				m_fieldSprite;
		public Sprite				m_fieldFlashSprite;

		public Sprite				m_blacksmithSprite;
		public Sprite				m_blacksmithFlashSprite;


		[SerializeField]
		private CustomButton		m_Button = null;

		/// <summary>
		/// With before=3 and after=4, the texts read "Lv.3" and "Lv.4". A value outside the three
		/// cases leaves the sprites the prefab already has.
		/// </summary>
		public void initialize( int before, int after, LevelUpAnimationType animType, Action finishCallback )
		{
			m_before.SetText( "Lv." + before.ToString() );
			m_after.SetText ( "Lv." + after.ToString() );

			switch (animType)
			{
				case LevelUpAnimationType.Market:
					m_levelUpTargetImage.sprite = m_marketSprite;
					m_levelUpTargetFlashImage.sprite = m_marketFlashSprite;
				break;
				case LevelUpAnimationType.Field:
					m_levelUpTargetImage.sprite = m_fieldSprite;
					m_levelUpTargetFlashImage.sprite = m_fieldFlashSprite;
				break;
				case LevelUpAnimationType.Blacksmith:
					m_levelUpTargetImage.sprite = m_blacksmithSprite;
					m_levelUpTargetFlashImage.sprite = m_blacksmithFlashSprite;
				break;
			}
			// ボタンに処理設定
			m_Button.onClick.AddListener( () => 
			{
				if( finishCallback != null )
				{
					finishCallback();
				}

				Destroy(this.gameObject);
			});

			// The view is hidden here, and the overridden play turns it back on just before the
			// base timeline starts.
			m_viewObject.SetActive( false );
			play();
		}

		public override void play()
		{
			m_viewObject.SetActive( true );
			base.play();
		}

		/// <summary>
		/// Left empty on purpose, so the finished cut-in stays shown until the button closes it.
		/// </summary>
		public override void playEnd()
		{

		}

		/// <summary>ミュートシーン設定</summary>
		void setMute( TrackAsset trackAsset, bool mute )
		{
			// Only the tracks returned as children receive the flag; the muted flag of trackAsset
			// itself is left as it was.
			var groupTracks = trackAsset.GetChildTracks();
			foreach(TrackAsset track in groupTracks){
				track.muted = mute;
			}
		}

		public static FacilityLevelUpDemo create( int beforeLv, int afterLv, LevelUpAnimationType animType, Action finishCallback = null)
		{
			var prefabName = "CutIn/Prefabs/FacilityLevelUpDemo";
			// The loaded object is cast to GameObject. Copying the prefab name onto the instance
			// removes the "(Clone)" suffix that Instantiate adds.
			var rawPrefab = (GameObject)LoadManager.load(prefabName);
			var obj = GameObject.Instantiate( rawPrefab );
			obj.name = rawPrefab.name;
			
			var demo = obj.GetComponent<FacilityLevelUpDemo>();

			demo.initialize( beforeLv, afterLv, animType, finishCallback );

			return demo;
		}
	}
}
