/*
 * Plays background music and sound effects. One looping BGM AudioSource and SECHANNEL (3) SE
 * AudioSources live on a GameObject that Initialize creates and keeps across scenes, and Awake
 * publishes it through _instance. SE clips are found through master sound info and loaded with
 * ResourceManager. They are cached in m_clipSEList up to SECLIP_NUM entries; the least-played
 * non-resident clip is evicted first, and initLoad adds resident clips. Changing BGM starts the
 * new load, fades out the current track through stopBGM, waits for both, then plays or fades in.
 * While m_fadeinCoroutine or m_fadeoutCoroutine is set, the fade owns the BGM volume.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Lambda
{
public class SoundManager : MonoBehaviour
{
	public static SoundManager _instance;
	/// <summary>
	/// Returns null until some SoundManager's Awake has run.
	/// </summary>
	public static SoundManager getInstance
	{
		get
		{
			if (_instance == null)
				return null;
			return _instance;
		}
	}

	[SerializeField]
	[Header("Setting")]
	public float m_volumeSE;
	public float m_volumeBGM;
	public bool m_mute;

	[SerializeField]
	[Header("Source")]
	public SourceInfo m_sourceBGM;
	public List<SourceInfo> m_sourceSEList;

	[SerializeField]
	[Header("Resource")]
	public ClipInfo m_clipBGM;
	public List<ClipInfo> m_clipSEList;

	/// フェードイン・アウト用
	private IEnumerator m_fadeinCoroutine;
	private IEnumerator m_fadeoutCoroutine;

	public const int SECHANNEL = 3;
	public const int SECLIP_NUM = 64;
	public const float BGM_FADETIME = 1.0f;

	public const float MASTER_VOLUME = 1f;

	#region ユーザー設定情報
	/// 効果音のボリューム係数
	private float UserVolumeSE
	{
		get
		{
			var us = GameManager.getInstance.user.userSettingInfo;
			// Without user settings the factor is 1, so the manager's own volume applies
			// unchanged.
			return (us == null) ? 1.0f : us.seVolume;
		}
	}
	/// BGMのボリューム係数
	private float UserVolumeBGM
	{
		get
		{
			var us = GameManager.getInstance.user.userSettingInfo;
			return (us == null) ? 1.0f : us.bgmVolume;
		}
	}
	//ミュートフラグ
	private bool UserMuteFlg
	{
		get
		{
			var us = GameManager.getInstance.user.userSettingInfo;
			return (us == null) ? false : us.muteflg;
		}
	}
	#endregion

	/// <summary>
	/// Effective volume is the manager volume times the user factor: 0.5 with a user seVolume of
	/// 0.8 gives 0.4.
	/// </summary>
	private float VolumeSE(float vol)
	{
		return vol * UserVolumeSE;
	}
	private float VolumeBGM(float vol)
	{
		return vol * UserVolumeBGM;
	}

	/// <summary>
	/// Returns false and creates nothing when an object named "SoundManager" already exists.
	/// Otherwise the component's Awake runs as the object is created.
	/// </summary>
	public static bool Initialize()
	{
		if (GameObject.Find("SoundManager") == null)
		{
			GameObject obj = new GameObject("SoundManager", typeof(SoundManager));
			DontDestroyOnLoad(obj);
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	///  BGM・SE 再生処理
	/// </summary>
	public static void PlaySE(string SEName, int channel = -1)
	{
		// The static helpers do nothing while no instance exists.
		if (_instance == null)
		{
			return;
		}
		
		_instance.playSE(SEName, channel);
	}

	public static void PlayBGM(string BGMName, bool fadeIn = false, bool fadeOut = false, Action completeCallback = null)
	{
		if (_instance == null)
		{
			return;
		}

		_instance.playBGM(BGMName, fadeIn, fadeOut, completeCallback);
	}

	void AudioListenerInitialize()
	{
		SetMasterVolume(MASTER_VOLUME);
		// Reapplies the listener volume after each scene load. OnDestroy removes this handler
		// through AudioListenerSettingDiscarding.
		SceneManager.sceneLoaded += OnSceneLoadedListenerReset;

	}

	void OnSceneLoadedListenerReset(Scene scene, LoadSceneMode sceneMode)
	{
		SetMasterVolume(MASTER_VOLUME);
	}

	void SetMasterVolume(float volume)
	{
		// The user mute flag silences everything at the listener. It is separate from m_mute,
		// which is set on each source.
		AudioListener.volume = UserMuteFlg ? 0f : volume;
	}

	void AudioListenerSettingDiscarding()
	{
		SceneManager.sceneLoaded -= OnSceneLoadedListenerReset;
	}

	public void Awake()
	{
		_instance = this;
		
		// These defaults overwrite any values set in the inspector.
		m_volumeSE = 0.5f;
		m_volumeBGM = 0.5f;
		m_mute = false;
		
		/// BGM Source
		m_sourceBGM = new SourceInfo();
		m_sourceBGM.source = gameObject.AddComponent<AudioSource>();
		m_sourceBGM.source.loop = true;
		
		/// SE Source
		m_sourceSEList = new List<SourceInfo>();
		// Channel numbers 0 to SECHANNEL-1 index into this list.
		for (int i = 0; i < SECHANNEL; ++i)
		{
			SourceInfo source = new SourceInfo();
			source.source = gameObject.AddComponent<AudioSource>();
			m_sourceSEList.Add(source);
		}
		m_clipSEList = new List<ClipInfo>();

		AudioListenerInitialize();
	}

	public void OnDestroy()
	{
		AudioListenerSettingDiscarding();
	}


	/// <summary>
	///  更新処理
	/// </summary>
	public void checkMasterVolume()
	{
		// Reapplies the BGM volume so a changed user setting takes effect. It skips this during a
		// fade, because the fade coroutine sets the volume each frame.
		if (isBGMPlaying())
		{
			if (m_fadeoutCoroutine == null && m_fadeinCoroutine == null) {
				m_sourceBGM.source.volume = VolumeBGM(m_volumeBGM);
			}
		}

		SetMasterVolume(MASTER_VOLUME);
	}

	public void playSEwithLoad (string SEName, int channel = -1, Action completeCallback = null)
	{
		StartCoroutine(playSECoroutine(SEName, channel, completeCallback));
	}

	/// <summary>
	/// When the clip is not cached, it preloads and polls a flag until the load finishes. The
	/// completion callback runs whether or not anything plays.
	/// </summary>
	IEnumerator playSECoroutine(string SEName, int channel, Action completeCallback)
	{
		int idx = searchSEClip(SEName);
		ClipInfo cinfo = null;
		if (idx == -1)
		{
			bool bLoadComp = false;

			preloadSE(SEName, () =>
			{
				bLoadComp = true;
			});
			while(!bLoadComp) { yield return null; }
			
			idx = searchSEClip(SEName);
			if (idx != -1)
			{
				cinfo = m_clipSEList[idx];
			}
		}
		else
		{
			cinfo = m_clipSEList[idx];
		}
		
		if(cinfo == null || cinfo.clip == null)
		{
			if (completeCallback != null) { completeCallback(); }
			yield break;
		}
		
		SourceInfo sinfo = null;
		bool isOneShot = false;
		// A valid channel uses that source. Any other value, such as -1, uses source 0, and
		// non-looping clips then play one-shot, so repeated effects layer instead of cutting each
		// other off.
		if(0 <= channel && channel < SECHANNEL)
		{
			sinfo = m_sourceSEList[channel];
		}
		else
		{
			sinfo = m_sourceSEList[0];
			if(!cinfo.isLoop) { isOneShot = true; }
		}
		sinfo.source.clip = cinfo.clip;
		sinfo.source.loop = cinfo.isLoop;
		
		// The play count decides which clip is evicted when the cache is full.
		cinfo.count++;
		playAudio(sinfo.source, SoundType.SE, isOneShot);
		if (completeCallback != null) { completeCallback(); }
	}

	/// <summary>
	/// Returns false when the clip is not cached yet, but the load-and-play coroutine still plays
	/// it later. So false does not mean nothing will sound.
	/// </summary>
	public bool playSE(string SEName, int channel = -1)
	{
		int idx = searchSEClip(SEName);
		ClipInfo cinfo = null;
		if(idx == -1)
		{
			StartCoroutine(playSECoroutine(SEName, channel, null));
			return false;
		}

		cinfo = m_clipSEList[idx];

		if(cinfo == null || cinfo.clip == null) { return false; }
		
		SourceInfo sinfo = null;
		bool isOneShot = false;
		if(0 <= channel && channel < SECHANNEL)
		{
			sinfo = m_sourceSEList[channel];
		}
		else
		{
			sinfo = m_sourceSEList[0];
			if(!cinfo.isLoop) { isOneShot = true; }
		}

		// Restarts checkPlaying so that playedClip reflects only this play, not an earlier one on
		// the same channel.
		sinfo.playedClip = false;
		if (sinfo.coroutine != null)
		{
			StopCoroutine(sinfo.coroutine);
			sinfo.coroutine = null;
		}
		sinfo.coroutine = StartCoroutine(sinfo.checkPlaying());

		sinfo.source.clip = cinfo.clip;
		sinfo.source.loop = cinfo.isLoop;
		
		cinfo.count++;
		playAudio(sinfo.source, SoundType.SE, isOneShot);
		return true;
	}

	private MasterSoundInfo getSESoundInfo(string id)
	{
		Dictionary<string, MasterSoundInfo> si = GameManager.getInstance.master.dicSESoundInfo;
		if (!si.ContainsKey(id))
		{
			return null;
		}
		return si[id];
	}

	public void preloadSE(string SEName, Action callback = null)
	{
		StartCoroutine(preloadSECoroutine(SEName, callback));
	}

	/// <summary>
	/// An ID missing from the master table, or a clip already cached, finishes at once with the
	/// callback.
	/// </summary>
	IEnumerator preloadSECoroutine(string SEName, Action callback = null)
	{
		MasterSoundInfo m = getSESoundInfo(SEName);
		if (m == null)
		{
			if (callback != null) { callback(); }
			yield break;
		}

		ClipInfo cinfo = null;
		int idx = searchSEClip(SEName);
		if ( idx >= 0)
		{
			cinfo = m_clipSEList[idx];
		}
		else
		{
			// When 64 clips are cached, removes the one with the lowest play count, skipping
			// resident clips. On ties the earliest entry goes, because the comparison is strict.
			if (m_clipSEList.Count >= SECLIP_NUM)
			{
				/// 参照回数が最も少ないものを削除
				int delidx = -1;
				int min_count = int.MaxValue;
				for (int i = 0; i < m_clipSEList.Count; ++i)
				{
					// 常駐クリップは除外
					if (m_clipSEList[i].dontDestroy) { continue;}

					if (m_clipSEList[i].count < min_count)
					{
						min_count = m_clipSEList[i].count;
						delidx = i;
					}						
				}
				
				if (delidx >= 0)
				{
					m_clipSEList.RemoveAt(delidx);
				}
			}

			// If every cached clip is resident, nothing was removed and the load is abandoned.
			if (m_clipSEList.Count >= SECLIP_NUM)
			{
				if (callback != null) { callback(); }
				yield break;
			}

			ResourceOperation lop = ResourceManager.load<AudioClip>(m.assetBundle, m.asset, null, true, false);
			// Polls the operation each frame until the loader marks it done.
			while(!lop.isDone) { yield return null; }
			// On error no entry is added, so searchSEClip still returns -1 and playSECoroutine
			// ends at its null check.
			if (!lop.isError)
			{
				cinfo = new ClipInfo();
				cinfo.clear();
				cinfo.name = m.id;
				cinfo.clip = (AudioClip)lop.asset<AudioClip>();
				cinfo.dontDestroy = false;
				cinfo.isLoop = m.isloop;
				m_clipSEList.Add(cinfo);
			}
		}

		if (callback != null) { callback(); }
	}

	public void stopSE()
	{
		for (int i = 0; i < m_sourceSEList.Count; ++i)
		{
			m_sourceSEList[i].source.Stop();
		}
	}

	/// <summary>
	/// An out-of-range channel returns null through the caught exception.
	/// </summary>
	public SourceInfo GetSESourceInfo(int channel)
	{
		try
		{
			return m_sourceSEList[channel];
		}
		catch(Exception)
		{
			return null;
		}
	}

	public void playBGM(string BGMName, bool fadeIn = false, bool fadeOut = false, Action completeCallback = null)
	{
		// Maps true to BGM_FADETIME (1 second) and false to -1, which disables the fade. The
		// "speed" values are used as fade durations in seconds.
		playBGM(BGMName, fadeIn ? BGM_FADETIME : -1f, fadeOut ? BGM_FADETIME : -1f, completeCallback);
	}

	public void playBGM(string BGMName, float fadeInSpeed, float fadeOutSpeed, Action completeCallback = null)
	{
		// If the same track is already playing, it cancels any fade-out and restores full volume
		// without restarting the track.
		if (m_clipBGM.name == BGMName && m_sourceBGM.source.isPlaying)
		{
			if (m_fadeoutCoroutine != null)
			{
				StopCoroutine(m_fadeoutCoroutine);
				m_fadeoutCoroutine = null;
			}

			m_sourceBGM.source.volume = VolumeBGM(m_volumeBGM);
			return;
		}

		StartCoroutine( playBGMCoroutine(BGMName, fadeInSpeed, fadeOutSpeed, completeCallback) );
	}

	IEnumerator playBGMCoroutine(string BGMName, float fadeInSpeed, float fadeOutSpeed, Action completeCallback)
	{
		MasterSoundInfo m = getBGMSoundInfo(BGMName);
		if (m == null)
		{
			if (completeCallback != null) { completeCallback(); }
			yield break;
		}

		m_sourceBGM.name = m.id;

		bool bLoadComp = false;
		// Starts the load before the fade-out so both run at once.
		preloadBGM(BGMName, () =>
		{
			bLoadComp = true;
		});

		if (isBGMPlaying())
		{
			stopBGM(fadeOutSpeed);
			// Waits only while a fade-out is running. When stopBGM stopped a fade-in or stopped at
			// once, the field is already null.
			while(m_fadeoutCoroutine != null) { yield return null; }
		}

		while (!bLoadComp) { yield return null; }

		// A failed load leaves m_clipBGM with its previous contents, and those are what get
		// assigned here.
		m_sourceBGM.source.name = m_clipBGM.name;
		m_sourceBGM.source.clip = m_clipBGM.clip;
		m_sourceBGM.source.loop = m_clipBGM.isLoop;
		m_sourceBGM.source.volume = VolumeBGM(m_volumeBGM);

		if (fadeInSpeed > 0f)
		{
			// Fades from 0 to m_volumeBGM over fadeInSpeed seconds.
			m_fadeinCoroutine = fadeinBGM(m_sourceBGM.source, fadeInSpeed, 0f, m_volumeBGM);
			StartCoroutine(m_fadeinCoroutine);
		}
		else
		{
			playAudio(m_sourceBGM.source, SoundType.BGM);
		}

		if (completeCallback != null) { completeCallback(); }
	}

	public void preloadBGM(string BGMName, Action callback = null)
	{
		StartCoroutine(preloadBGMCoroutine(BGMName, callback));
	}

	IEnumerator preloadBGMCoroutine(string BGMName, Action callback)
	{
		MasterSoundInfo m = getBGMSoundInfo(BGMName);
		if (m == null)
		{
			if (callback != null) { callback(); }
			yield break;
		}

		// Skips the load when this track is already in m_clipBGM.
		if (m_clipBGM.name == BGMName)
		{
			if (callback != null) { callback(); }
			yield break;
		}

		ResourceOperation lop = ResourceManager.load<AudioClip>(m.assetBundle, m.asset, null, true, false);
		while(!lop.isDone) { yield return null; }
		if (!lop.isError)
		{
			// Resets the entry first so no field from the previous track remains.
			m_clipBGM.clear();
			m_clipBGM.name = m.id;
			m_clipBGM.clip = (AudioClip)lop.asset<AudioClip>();
			m_clipBGM.dontDestroy = false;
			m_clipBGM.isLoop = m.isloop;
		}

		if (callback != null) { callback(); }
	}

	private MasterSoundInfo getBGMSoundInfo(string id)
	{
		Dictionary<string, MasterSoundInfo> si = GameManager.getInstance.master.dicBGMSoundInfo;
		if (!si.ContainsKey(id))
		{
			return null;
		}
		return si[id];
	}

	public void stopBGM(bool fade = false)
	{
		stopBGM(fade ? BGM_FADETIME : -1f );
	}

	/// <summary>
	/// A running fade-in or fade-out is cut short with an immediate stop. Only when no fade is
	/// active is a new fade-out started.
	/// </summary>
	public void stopBGM(float fadeOutSpeed)
	{
		if (m_sourceBGM == null || m_sourceBGM.source == null || !m_sourceBGM.source.isPlaying) { return; }
		
		if (m_fadeinCoroutine != null)
		{
			stopFadein();
		}
		else if (m_fadeoutCoroutine != null)
		{
			stopFadeout();
		}
		else
		{
			if (fadeOutSpeed > 0f)
			{
				// next is false, so the fade ends by stopping the source instead of playing
				// m_clipBGM.
				m_fadeoutCoroutine = fadeoutBGM(m_sourceBGM, m_clipBGM, fadeOutSpeed, m_volumeBGM, 0f, false);
				StartCoroutine(m_fadeoutCoroutine);
			}
			else
			{
				m_sourceBGM.source.Stop();
			}
		}
	}

	public void pauseBGM()
	{
		m_sourceBGM.source.Pause();
	}

	public void resumeBGM()
	{
		if (m_sourceBGM.source.isPlaying) { return; }
		m_sourceBGM.source.Play();
	}

	/// <summary>
	/// Takes effect the next time playAudio or fadeinBGM copies m_mute onto a source.
	/// </summary>
	public void setMute (bool value)
	{
		m_mute = value;
	}

	/// <summary>
	/// Clamps to the range 0 to 1, so 1.3 becomes 1. Playing sources pick up the new value at their
	/// next play, or, for BGM, at checkMasterVolume.
	/// </summary>
	public void setVolumeSE(float vol)
	{
		float tmp = vol;
		if (tmp <0f)
		{
			tmp = 0f;
		}
		if (tmp >1f)
		{
			tmp = 1f;
		}
		m_volumeSE = tmp;
	}

	public void setVolumeBGM(float vol)
	{
		float tmp = vol;
		if (tmp <0f)
		{
			tmp = 0f;
		}
		if (tmp >1f)
		{
			tmp = 1f;
		}
		m_volumeBGM = tmp;
	}

	public bool isBGMPlaying()
	{
		if (m_sourceBGM == null || m_sourceBGM.source == null || !m_sourceBGM.source.isPlaying)
		{
			return false;
		}
		return true;
	}

	public void presetLoad(int type)
	{
	}

	/// <summary>
	/// Loads every SE marked isInitLoad that is not cached yet, as resident clips that eviction
	/// skips. It counts pending loads and yields until each completion callback has decremented the
	/// count.
	/// </summary>
	public IEnumerator initLoad()
	{
		int count = 0;
		int loading = 0;
		foreach (KeyValuePair<string, MasterSoundInfo> sinfo in GameManager.getInstance.master.dicSESoundInfo)
		{
			if (!sinfo.Value.isInitLoad) continue;
			/// 既にロードされていないかチェック
			bool isLoaded = false;
			foreach (ClipInfo c in m_clipSEList)
			{
				if (sinfo.Value.id == c.name)
				{
					isLoaded = true;
					break;
				}
			}
			if (isLoaded) continue;
			if (count >= SECLIP_NUM) continue;
					
			loading+= 1;
					
			ResourceOperation lop = ResourceManager.load<AudioClip>(sinfo.Value.assetBundle, sinfo.Value.asset, (ResourceOperation ro) =>
			{
				// The operation passes null on error, so a failed clip is skipped but still
				// counted as finished.
				if (ro != null)
				{
					ClipInfo cinfo = new ClipInfo();
					cinfo.clear();
					cinfo.name = sinfo.Value.id;
					cinfo.clip = (AudioClip)ro.asset<AudioClip>();
					cinfo.dontDestroy = true;
					cinfo.isLoop = sinfo.Value.isloop;
					m_clipSEList.Add(cinfo);
				}
				loading-= 1;
			}, false, false);
		}
		
		while (loading > 0)
		{
			yield return null;
		}
	}

	#region Private Method
	private enum SoundType
	{
		SE,
		BGM
	}

	[Serializable]
	public class ClipInfo
	{
		public string name;
		public AudioClip clip;
		public int count;
		public bool dontDestroy;
		public bool isLoop;

		public ClipInfo()
		{
			clear();
		}

		public void clear()
		{
			name = string.Empty;
			clip = null;
			count = 0;
			dontDestroy = false;
			isLoop = false;
		}
	}

	[Serializable]
	public class SourceInfo
	{
		public AudioSource source;
		public string name;
		public bool playedClip;
		public Coroutine coroutine;

		public SourceInfo()
		{
			source = null;
		}

		/// <summary>
		/// Waits one frame so playback has started, then sets playedClip once the clip reaches its
		/// length or the source stops. A null clip ends the wait at once.
		/// </summary>
		public IEnumerator checkPlaying()
		{
			yield return null;

			bool bWait = true;
			while(bWait)
			{
				if(source.clip == null) { break; }
				if(source.time >= source.clip.length || !source.isPlaying)
				{
					bWait = false;
				}

				yield return null;
			}
			playedClip = true;
		}
	}

	/// <summary>
	/// One-shot plays layer the clip at SE volume without touching source.volume. Otherwise the
	/// volume is set by sound type and Play restarts the source.
	/// </summary>
	private void playAudio(AudioSource source, SoundType soundType, bool bOneShot = false)
	{
		source.mute = m_mute;

		if (bOneShot)
		{
			source.PlayOneShot(source.clip, VolumeSE(m_volumeSE));
		}
		else
		{
			if (soundType == SoundType.SE)
			{
				source.volume = VolumeSE(m_volumeSE);
			}
			else if (soundType == SoundType.BGM)
			{
				source.volume = VolumeBGM(m_volumeBGM);
			}
			source.Play();
		}
	}

	/// <summary>
	/// Volume rises linearly with Time.time. With a 1-second fade to 0.5 and a user factor of 0.8,
	/// the volume at 0.5 seconds is 0.25 × 0.8 = 0.2.
	/// </summary>
	IEnumerator fadeinBGM(AudioSource source, float timeToFade, float fromVolume, float toVolume)
	{
		float startTime = Time.time;
		
		source.mute = m_mute;
		source.volume = fromVolume;
		source.Play();
		
		while (true)
		{
			float spentTime = Time.time - startTime;
			if (spentTime > timeToFade)
			{
				m_fadeinCoroutine = null;
				break;
			}
			
			float rate = spentTime / timeToFade;
			float vol = Mathf.Lerp(fromVolume, toVolume, rate);
			source.volume = vol * UserVolumeBGM;
			
			yield return null;
		}
		m_fadeinCoroutine = null;
	}

	/// <summary>
	/// Stops the source outright instead of letting it finish the fade.
	/// </summary>
	void stopFadein()
	{
		if (m_fadeinCoroutine != null)
		{
			StopCoroutine(m_fadeinCoroutine);
		}
		m_sourceBGM.source.Stop();
		
		m_fadeinCoroutine = null;
	}

	/// <summary>
	/// Lowers the volume linearly. When the time is up, either plays cinfo (when next is true) or
	/// stops the BGM source.
	/// </summary>
	IEnumerator fadeoutBGM(SourceInfo sinfo, ClipInfo cinfo, float timeToFade, float fromVolume, float toVolume, bool next = true)
	{
		float startTime = Time.time;

		while (true)
		{
			float spentTime = Time.time - startTime;
			if (spentTime > timeToFade)
			{
				if (next)
				{
					sinfo.source.clip = cinfo.clip;
					sinfo.source.loop = cinfo.isLoop;
					sinfo.source.volume = VolumeBGM(m_volumeBGM);
					playAudio(sinfo.source, SoundType.BGM);
				}
				else
				{
					m_sourceBGM.source.Stop();
				}
				m_fadeoutCoroutine = null;
				break;
			}
			
			float rate = spentTime / timeToFade;
			float vol = Mathf.Lerp(fromVolume, toVolume, rate);
			sinfo.source.volume = vol * UserVolumeBGM;
			
			yield return null;
		}
	}

	/// <summary>
	/// Like stopFadein, this ends playback immediately.
	/// </summary>
	void stopFadeout()
	{
		if (m_fadeoutCoroutine != null)
		{
			StopCoroutine(m_fadeoutCoroutine);
		}
		m_sourceBGM.source.Stop();
		
		m_fadeoutCoroutine = null;
	}

	/// <summary>
	/// Returns the index of the first cached clip with this name, or -1 if there is none.
	/// </summary>
	int searchSEClip(string name)
	{
		for(int i = 0; i < m_clipSEList.Count; ++i)
		{
			if(m_clipSEList[i].name == name) { return i; }
		}
		return -1;
	}
	#endregion
}
}
