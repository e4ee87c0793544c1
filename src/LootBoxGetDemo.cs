/*
 * Plays the card reveal for a single box. Either LoadAndCreate overload loads the LootBoxGetDemo
 * asset from the lootbox bundle and then runs init, initialize and initAfter on the created view.
 * One overload takes the card image from a LootBoxInfo slot and wires that info's skip action. The
 * other looks up a hero card by id. setCardTexture fills the card, name, frame, mark and cost
 * images from the textures in the card's material.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Lambda
{
	/// <summary>BOX開封演出</summary>
	public class LootBoxGetDemo : TimeLineDemoController
	{
		private const string ASSETBUNDLE_DIRECTORY = "ui/cutin/lootbox";

		/// <summary>
		/// Soul colour of a box, the value stored in LootBoxInfo.soulTypes: RAINBOW for a rarity 5
		/// hero, GOLD for rarity 4, RED for the rest.
		/// </summary>
		public enum colorType
		{
			RED,
			GOLD,
			RAINBOW,
		}

		// 演出内変化オブジェクト参照
		[SerializeField][Header("<Setting>")]
		public Image				m_cardImage;
		public Image				m_frame1Image;
		public Image				m_frame2Image;
		public Image				m_markImage;
		public Image				m_nameImage;
		public GameObject			m_rareParticle;
		public Image				m_cost;
		public Canvas[]				m_canvases;

		private LootBoxDemo.LootBoxInfo m_info = null;

		[SerializeField]
		private GameObject			m_SkipButton = null;

		[SerializeField]
		public	GameObject			m_AlphaButton = null;

		public void initialize( LootBoxDemo.LootBoxInfo info, int idx )
		{
			// The view is hidden until play turns it on.
			m_viewObject.SetActive( false );

			m_info = info;
			// With null info, the view keeps the prefab's images and skip button state. idx must
			// be within the range of the info's arrays.
			if( m_info != null )
			{
				setCardTexture( m_info.charCards[ idx ] );

				SetSkipAction( m_info.skipAction );
			}
		}
		public void initialize( string heroId )
		{
			m_viewObject.SetActive( false );

			// The card comes from the UI resource storage by hero id rather than from a draw
			// result.
			ImageContainer image = UIResourceStorage.getInstance().getImage( heroId, UIResourceStorage.ImageResourceCategory.CharaCard );
			setCardTexture( image );
		}

		public override void play()
		{
			m_viewObject.SetActive( true );
			base.play();
		}

		public override void playEnd()
		{
			base.playEnd();
		}

		public static IEnumerator LoadAndCreate(
			LootBoxDemo.LootBoxInfo info,
			int idx,
			Action<LootBoxGetDemo> createCallback,
			Action finishCallback,
			Action loadFailedCallback = null
		)
		{
			LootBoxGetDemo demo = null;
			// The wrapper records the created instance so it can be initialized after loading. The
			// caller's callback runs first, before init.
			Action<LootBoxGetDemo> _createCallback = (( LootBoxGetDemo _demo ) => 
			{
				if( createCallback != null )
				{
					createCallback( _demo );
				}
				demo = _demo;
			});

			var assetName = "LootBoxGetDemo";
			yield return loadAndCreateView( ASSETBUNDLE_DIRECTORY, assetName, _createCallback, finishCallback, loadFailedCallback );

			// Initialization order: init, then the data-specific initialize, then initAfter. If
			// the load fails, demo stays null and nothing is initialized.
			if( demo == null )
			{
				yield break;
			}
			demo.init();
			demo.initialize( info, idx );
			demo.initAfter();
			yield break;
		}

		public static IEnumerator LoadAndCreate(
			string heroId,
			Action<LootBoxGetDemo> createCallback,
			Action finishCallback,
			Action loadFailedCallback
		)
		{
			LootBoxGetDemo demo = null;
			Action<LootBoxGetDemo> _createCallback = (( LootBoxGetDemo _demo ) => 
			{
				if( createCallback != null )
				{
					createCallback( _demo );
				}
				demo = _demo;
			});

			var assetName = "LootBoxGetDemo";
			yield return loadAndCreateView( ASSETBUNDLE_DIRECTORY, assetName, _createCallback, finishCallback, loadFailedCallback );

			// This uses the same order as the other overload; on a failed load demo stays null and
			// nothing is initialized.
			if( demo == null )
			{
				yield break;
			}
			demo.init();
			demo.initialize( heroId );
			demo.initAfter();
			yield break;
		}

		public void SetSkipAction( UnityAction skipAction )
		{
			// With a null skipAction, the button keeps whatever state the prefab gave it.
			if( skipAction != null )
			{
				m_SkipButton.SetActive( true );
				// Listeners are removed first, so repeated calls leave exactly one click handler.
				m_SkipButton.GetComponent< Button >().onClick.RemoveAllListeners();
				m_SkipButton.GetComponent< Button >().onClick.AddListener( 
					() =>
					{
						// The end callback is dropped before destroy, so this demo no longer holds
						// it when skipAction runs.
						m_endCallback = null;
						this.destroy();
						skipAction();
					}
				);
			}
		}

		private void setCardTexture( Image image )
		{
			// Wraps a UI Image so both overloads share one path; only the sprite and material are
			// carried over.
			var container = new ImageContainer();
			container.sprite = image.sprite;
			container.material = image.material;
			setCardTexture( container );
		}

		private void setCardTexture( ImageContainer image )
		{
			var material = image.material;
			m_cardImage.sprite = image.sprite;

			// Without a material, only the main card sprite changes; the name, frame, mark and
			// cost images keep their prefab sprites.
			if( material != null )
			{
				// Each texture must be a Texture2D. Sprite.Create makes a new sprite covering the
				// whole texture with its pivot at the bottom-left; a 256x128 texture gives a
				// 256x128 rect.
				var texture = ( Texture2D )material.GetTexture( "_MTex4" );
				var sprite = Sprite.Create( texture, new Rect( 0f, 0f, texture.width, texture.height ), Vector2.zero );
				m_nameImage.sprite = sprite;

				texture = ( Texture2D )material.GetTexture( "_MTex2" );
				sprite = Sprite.Create( texture, new Rect( 0f, 0f, texture.width, texture.height ), Vector2.zero );
				m_frame1Image.sprite = sprite;
				m_frame2Image.sprite = sprite;

				texture = ( Texture2D )material.GetTexture( "_MTex3" );
				sprite = Sprite.Create( texture, new Rect( 0f, 0f, texture.width, texture.height ), Vector2.zero );
				m_markImage.sprite = sprite;

				texture = ( Texture2D )material.GetTexture( "_MTex5" );
				sprite = Sprite.Create( texture, new Rect( 0f, 0f, texture.width, texture.height ), Vector2.zero );
				m_cost.sprite = sprite;
			}
		}
	}
}
