/*
 * Builds and runs a Timeline-based demo whose look depends on a rare flag. loadAndCreate waits for
 * DemoController.loadAndCreateView to instantiate the prefab, then calls init, initialize and
 * initAfter in that order, so the palette and item icons are in place before initAfter may start
 * play. initialize hides the view, recolours the listed particle systems and images through
 * setObjectRare or setObjectNormal, and sets the icon and four item objects. play then shows the
 * view, mutes or unmutes the tracks named in normalDisableSoul by the stored rare flag, and hands
 * over to the base play.
 */
namespace Lambda {
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using UnityEngine.Timeline;

	/// <summary>
	/// 装備封印演出
	/// </summary>
	public class BlacksmithDemo : TimeLineDemoController {
		/// <summary>
		/// 変更オブジェクト
		/// </summary>
		[Header("[Change Object]")]
		public ParticleSystem[] particleNSouls;
		public ParticleSystem[] particleSouls;
		public ParticleSystem[] particleSoulSubs;
		public ParticleSystem[] particleFrame;
		public Image[] imageEfe;
		public ParticleSystem[] particleItem;
		public ParticleSystem[] particleKira;
		public Image lvup;
		public ParticleSystem particleUzu;
		public GameObject[] itemObject;
		public string[] normalDisableSoul;
		public GameObject[] normalDisableSoulObj;

		/// <summary>
		/// 操作オブジェクト
		/// </summary>
		[Header("[Controll Object]")]
		public Image m_IconImage;

		/// <summary>
		/// Set by initialize and read by play, so a play without a prior initialize uses whatever
		/// value the prefab serialized.
		/// </summary>
		public bool m_isRare;
		private bool m_isWaitEnd = false;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="isRare">レアかどうか</param>
		/// <param name="sprite">アイコンのスプライト</param>
		/// <param name="material">アイコンのマテリアル</param>
		/// <param name="useItem1">使用アイテムかどうか</param>
		/// <param name="useItem2">使用アイテムかどうか</param>
		/// <param name="useItem3">使用アイテムかどうか</param>
		/// <param name="useItem4">使用アイテムかどうか</param>
		public void initialize (bool isRare, Sprite sprite, Material material,bool useItem1, bool useItem2, bool useItem3, bool useItem4) {
			m_isRare = isRare;
			// The view stays hidden from here until play activates it again, so the recolouring
			// below happens off screen.
			m_viewObject.SetActive (false);

			// The branches are not symmetric: only the normal branch deactivates
			// normalDisableSoulObj, and setObjectRare never activates them, so on a rare run those
			// objects keep their current active state.
			if (isRare) {
				setObjectRare ();
			} else {
				setObjectNormal ();
			}
			// Runs after the colour branch; the icon and item toggles do not depend on the rare
			// flag.
			setItemObject (sprite, material, useItem1, useItem2, useItem3, useItem4);

		}

		/// <summary>
		/// デモプレイ
		/// </summary>
		public override void play() {
			m_viewObject.SetActive (true);

			// Tracks named in normalDisableSoul are muted for a normal play and unmuted for a rare
			// one. Muting happens before base.play() so it is in place when playback starts.
			var timeline = m_director.playableAsset as TimelineAsset;
			foreach (var track in timeline.GetOutputTracks ()) {
				for (int i = 0; i < normalDisableSoul.Length; i++) {
					// Each entry is compared with every output track, so a name matching several
					// tracks affects all of them, and a duplicated entry only sets the same value
					// again.
					if (track.name == normalDisableSoul [i]) {
						track.muted = !m_isRare;
					}
				}
			}

			base.play();
		}

		/// <summary>
		/// デモ終了
		/// </summary>
		public override void playEnd() {
			base.playEnd();
		}

		/// <summary>
		/// 変更：Normal
		/// </summary>
		private void setObjectNormal() {
			// Color32 bytes become 0 to 1 floats when assigned to Color, so 255 becomes 1 and the
			// dust alpha of 30 becomes about 0.118.
			Color color_1_1 = new Color32(0, 97, 255, 255);
			Color color_1_2 = new Color32(0, 255, 246, 255);
			Color color_2_1 = new Color32(114, 58, 241, 255);
			Color color_2_2 = new Color32(6, 248, 183, 255);
			Color color_3_1 = new Color32(255, 255, 255, 255);
			Color color_4_1 = new Color32(0, 97, 255, 255);
			Color color_4_2 = new Color32(0, 255, 246, 255);
			Color color_5_1 = new Color32(0, 55, 255, 255);
			Color color_6_1 = new Color32(100, 255, 250, 255);
			Color color_item = Color.white;
			Color color_lvup = Color.white;
			Color color_uzu = Color.white;
			Color color_dust = new Color32(255, 255, 255, 30);

			// The arrays are walked without a null check, so every serialized array and element
			// must be assigned; only lvup and particleUzu may be left empty.
			for(int i=0;i<particleSouls.Length;i++){
				// Particle module structs write straight through to their particle system, so
				// assigning to the local col or main changes the system itself; the current
				// lifetime gradient is read here and rebuilt by updateGradient.
				var col = particleSouls[i].colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_1_1, color_1_2,1f,0f,0f,0.726f,0f,0.953f);

				var main = particleSouls[i].main;
				main.startColor = color_3_1;
			}

			for(int i=0;i<particleSoulSubs.Length;i++){
				var col = particleSoulSubs[i].colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_2_1, color_2_2,1f,1f,0f,1f,0f,1f);
				var main = particleSoulSubs[i].main;
				main.startColor = color_3_1;
			}

			for(int i=0;i<particleFrame.Length;i++){
				var col = particleFrame[i].colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_4_1, color_4_2,1f,0f,0f,0.726f,0f,0.953f);
				var main = particleFrame[i].main;
				main.startColor = color_5_1;
			}

			for(int i=0;i<imageEfe.Length;i++){
				imageEfe [i].color = color_6_1;
			}

			// Item and sparkle systems only get a start colour; their lifetime gradients are left
			// as they are.
			for(int i=0;i<particleItem.Length;i++){
				var main = particleItem[i].main;
				main.startColor = color_item;
			}

			for(int i=0;i<particleKira.Length;i++){
				var main = particleKira[i].main;
				main.startColor = color_item;
			}
			if(lvup != null){
				lvup.color = color_lvup;
			}
			if(particleUzu != null){
				var col = particleUzu.colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_uzu, color_uzu,1f,0.674f,0f,0.553f,0f,1f);
				var main = particleUzu.main;
				main.startColor = color_dust;
			}
			for(int i = 0; i < normalDisableSoulObj.Length;i++){
				normalDisableSoulObj [i].SetActive (false);
			}
		}

		/// <summary>
		/// 変更：Rare
		/// </summary>
		private void setObjectRare() {
			// The rare palette feeds color_1_1 and color_1_2 to both soul arrays, so souls and
			// sub-souls share one lifetime gradient here, while the normal palette gives them
			// different ones.
			Color color_1_1 = new Color32(255, 255, 189, 255);
			Color color_1_2 = new Color32(240, 39, 6, 255);
			Color color_2_1 = new Color32(255, 255, 255, 255);
			Color color_2_2 = new Color32(255, 255, 255, 255);
			Color color_3_1 = new Color32(255, 255, 189, 255);
			Color color_3_2 = new Color32(240, 39, 6, 255);
			Color color_item = Color.white;
			Color color_4_1 = new Color32(255, 178, 0, 255);
			Color color_5_1 = new Color32(255, 178, 0, 255);
			Color color_6_1 = new Color32(255, 178, 0, 255);
			Color color_lvup_1_1 = new Color32(255, 255, 189, 255);
			Color color_lvup_1_2 = new Color32(240, 39, 6, 255);
			Color color_lvup_dust = new Color32(255, 178, 0, 30);


			for(int i=0;i<particleSouls.Length;i++){
				var col = particleSouls[i].colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_1_1, color_1_2,1f,0.6745f,0f,0.568f,0f,1f);
				var main = particleSouls[i].main;
				main.startColor = color_2_1;
			}

			for(int i=0;i<particleSoulSubs.Length;i++){
				var col = particleSoulSubs[i].colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_1_1, color_1_2,1f,0.6745f,0f,0.568f,0f,1f);
				var main = particleSoulSubs[i].main;
				main.startColor = color_2_2;
			}

			for(int i=0;i<particleFrame.Length;i++){
				var col = particleFrame[i].colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_3_1, color_3_2,1f,0.6745f,0f,0.553f,0f,1f);
				var main = particleFrame[i].main;
				// On a rare run the frame systems start white, because color_item is Color.white.
				main.startColor = color_item;
			}

			for(int i=0;i<imageEfe.Length;i++){
				imageEfe [i].color = color_4_1;
			}

			for(int i=0;i<particleItem.Length;i++){
				var main = particleItem[i].main;
				main.startColor = color_5_1;
			}

			for(int i=0;i<particleKira.Length;i++){
				var main = particleKira[i].main;
				main.startColor = color_5_1;
			}
			if(lvup != null){
				lvup.color = color_6_1;
			}
			if(particleUzu != null){
				var col = particleUzu.colorOverLifetime;
				var grad = col.color.gradient;
				col.color =  updateGradient (grad , color_lvup_1_1, color_lvup_1_2,1f,0.674f,0f,0.553f,0f,1f);
				var main = particleUzu.main;
				// Same dust alpha of 30 as the normal palette, with only the colour changed.
				main.startColor = color_lvup_dust;
			}
		}
		/// <summary>
		/// 伝達アイテム設定
		/// </summary>
		/// <param name="sprite">アイコンのスプライト</param>
		/// <param name="material">アイコンのマテリアル</param>
		/// <param name="useItem1">使用アイテムかどうか</param>
		/// <param name="useItem2">使用アイテムかどうか</param>
		/// <param name="useItem3">使用アイテムかどうか</param>
		/// <param name="useItem4">使用アイテムかどうか</param>
		private void setItemObject(Sprite sprite,Material material,  bool useItem1, bool useItem2, bool useItem3, bool useItem4) {
			// A null icon image skips only the icon; the item toggles below still run.
			if (m_IconImage != null) {
				m_IconImage.sprite = sprite;
				m_IconImage.material = material;
			}

			// The four flags map to elements 0 to 3 in order. With fewer than four objects none is
			// touched, and elements past index 3 are left as they are. For example, useItem2 true
			// with the rest false shows only itemObject[1].
			if (itemObject.Length >= 4) {
				bool isEnable = false;
				if (useItem1) {
					isEnable = true;
				}
				itemObject [0].SetActive (isEnable);

				isEnable = false;
				if (useItem2) {
					isEnable = true;
				}
				itemObject [1].SetActive (isEnable);

				isEnable = false;
				if (useItem3) {
					isEnable = true;
				}
				itemObject [2].SetActive (isEnable);

				isEnable = false;
				if (useItem4) {
					isEnable = true;
				}
				itemObject [3].SetActive (isEnable);
			}
		}

		/// <summary>
		/// Forwards the sprite and material of the given Image; a null Image passes null for both,
		/// which clears the icon's sprite and material.
		/// </summary>
		private void setItemObject(Image itemID, bool useItem1, bool useItem2, bool useItem3, bool useItem4) {
			if (itemID != null) {
				setItemObject (itemID.sprite, itemID.material, useItem1, useItem2, useItem3, useItem4);
			} else {
				setItemObject (null, null, useItem1, useItem2, useItem3, useItem4);
			}
		}

		/// <summary>
		/// Returns a new gradient with the same number of colour and alpha keys as g. Colour key 0
		/// takes col1, key 1 takes col2, and later keys keep the colours of g. If g has no colour
		/// keys or no alpha keys, g itself is returned.
		/// </summary>
		private Gradient updateGradient(Gradient g ,Color col1,Color col2 , float a1=1f, float a2=1f , float ct1=0,float ct2=1f,float t1=0,float t2=1f){
			Gradient newGradient = new Gradient();
			if (g.colorKeys.Length > 0 && g.alphaKeys.Length > 0) {
				GradientColorKey[] newColorKeys = new GradientColorKey[g.colorKeys.Length];
				for (int i = 0; i < g.colorKeys.Length; i++) {
					if(i == 0){
						newColorKeys[i].color = col1;
						newColorKeys[i].time = ct1;
					}else if( i == 1){
						newColorKeys[i].color = col2;
						newColorKeys[i].time = ct2;
					}else{
						newColorKeys[i].color = g.colorKeys[i].color;
					}
					newColorKeys[i].time = g.colorKeys[i].time;
				}
				GradientAlphaKey[] alphaKeys = new GradientAlphaKey[g.alphaKeys.Length];

				for (int i = 0; i < g.alphaKeys.Length; i++) {
					if(i == 0){
						alphaKeys[i].alpha = a1;
						alphaKeys[i].time = t1;
					}else if( i == 1){
						alphaKeys[i].alpha = a2;
						alphaKeys[i].time = t2;
					}else{
						alphaKeys[i].alpha = g.alphaKeys[i].alpha;
					}
					alphaKeys[i].time = g.alphaKeys[i].time;
				}

				for (int i = 0; i < g.alphaKeys.Length; i++) {
					alphaKeys[i].alpha = g.alphaKeys[i].alpha;
					alphaKeys[i].time = g.alphaKeys[i].time;
				}

				// SetKeys installs both arrays together, keeping the key counts of g.
				newGradient.SetKeys(newColorKeys, alphaKeys);
			}else{
				newGradient = g;
			}

			return newGradient;
		}

		/// <summary>
		/// デモ終了呼び出し
		/// </summary>
		/// <returns>The end.</returns>
		private IEnumerator onWaitEnd(){
			// Polls the shared touch utility once per frame. The phase is checked before the first
			// yield, so a touch that is already ending in the starting frame finishes at once.
			// Ended and Canceled both count, and either one sets the inherited isFinishForce flag.
			bool isTap = false;
			while(!isTap){
				TouchUtility touch = GameManager.getInstance.touchUtility;
				var tinfo = touch.GetPhase ();
				if (tinfo.state == TouchUtility.TouchState.Ended || tinfo.state == TouchUtility.TouchState.Canceled) {
					isTap = true;
					isFinishForce = true;
				}else{
					yield return null;
				}
			}
		}

		/// <summary>
		/// デモのロードと生成
		/// </summary>
		/// <param name="isRare">レアかどうか</param>
		/// <param name="sprite">アイコンのスプライト</param>
		/// <param name="material">アイコンのマテリアル</param>
		/// <param name="useItem1">使用アイテムかどうか</param>
		/// <param name="useItem2">使用アイテムかどうか</param>
		/// <param name="useItem3">使用アイテムかどうか</param>
		/// <param name="useItem4">使用アイテムかどうか</param>
		/// <param name="createCallback">Create callback.</param>
		/// <param name="finishCallback">Finish callback.</param>
		/// <param name="loadFailedCallback">Load failed callback.</param>
		public static IEnumerator loadAndCreate (bool isRare,Sprite sprite, Material material,bool useItem1, bool useItem2, bool useItem3, bool useItem4,
			System.Action <BlacksmithDemo> createCallback, System.Action finishCallback, System.Action loadFailedCallback = null)
		{
			// Filled only by the wrapper below, which loadAndCreateView invokes after
			// instantiating the prefab and finding the component.
			BlacksmithDemo demo = null;

			// The caller's createCallback runs before init and initialize below, so the demo it
			// receives is not configured yet.
			System.Action <BlacksmithDemo> _createCallback = (_demo) => {
				if (null != createCallback) {
					createCallback (_demo);
				}

				demo = _demo;
			};

			// Yielding the nested enumerator makes this coroutine wait until loading and
			// instantiation finish.
			yield return DemoController.loadAndCreateView<BlacksmithDemo> ("ui/demo", "BlacksmithDemo", _createCallback, finishCallback, loadFailedCallback);

			// init resolves the camera and demo state, initialize applies the palette and items,
			// and initAfter may call play when m_playOnAwake is set, so initialize must stay
			// between the other two.
			demo.init ();
			demo.initialize (isRare,sprite,material ,useItem1, useItem2, useItem3, useItem4);
			demo.initAfter ();
		}
	}





}
