/*
 * Drives a PlayableDirector as a demo on top of DemoController. init finds the director and wires
 * cameras and an end-time flag; play starts it, spawns add-on particles and starts onFinishCheck.
 * That coroutine waits for the timeline length, or for isFinishForce when usePauseEvent is set,
 * then spawns end particles, calls playEnd and the end callback, and either starts m_nextDirector
 * or destroys the object. UpdateByTime and PlayCR scrub to a given time instead, and
 * setParticleColor applies one fixed gradient.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Playables;
using UniRx;

namespace Lambda
{
    /// <summary>
    /// タイムラインご制御
    /// </summary>
    public class TimeLineDemoController : DemoController
    {
        [SerializeField]
        [Header("TimeLine Setting")]
        /// <summary> ディレクター </summary>
        public PlayableDirector m_director;

        /// <summary> 表示用オブジェクト </summary>
        public GameObject m_viewObject;

        /// <summary> PAUSE判定を行うかどうか </summary>
        [Tooltip("TimeLineのPause判定が必要な場合の制御")]
        public bool usePauseEvent;

        [SerializeField]
        [Header("Next TimeLine")]
        /// <summary> 次に再生するタイムライン </summary>
        [Tooltip("終了時に再生を行います。Finish After Removeは機能しません")]
        public PlayableDirector m_nextDirector;

        /// <summary>
        /// False while onFinishCheck waits and true once it has passed the wait.
        /// </summary>
        [SerializeField, ReadOnlyAttribute]
        /// <summary> 演出終了しているかどうか </summary>
        protected bool m_demoEnd;

        /// <summary> タイムライン終了判定 </summary>
        protected bool m_isEndTime;

        /// <summary> チェック用Corutine </summary>
        private Coroutine m_checkCoroutine;

        /// <summary> デモ強制終了フラグ </summary>
        private bool m_isFinishForce;

        /// <summary>
        /// Entries with m_endStart false are instantiated in play(); entries with it true are
        /// instantiated when onFinishCheck ends.
        /// </summary>
        [Header("addon Particle")]
        public List<ParticlsList> m_particles;

        [System.Serializable]
        public class ParticlsList
        {
            public GameObject particle;
            public bool m_endStart;

            public ParticlsList()
            {
                particle = null;
                m_endStart = false;
            }
        }

        /// <summary>
        /// タイムラインをPlayableDirectorの状態から取得
        /// </summary>
        /// <value><c>true</c> if this instance is end time; otherwise, <c>false</c>.</value>
        public bool IsEndTime { get { return m_isEndTime; } }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void init()
        {
            base.init();

            if (m_director == null)
            {
                // Only direct children are searched, and the first director found wins; if none
                // exists m_director stays null.
                foreach (Transform child in this.transform)
                {
                    var dir = child.GetComponent<PlayableDirector>();
                    if (dir != null)
                    {
                        m_director = dir;
                        break;
                    }
                }
            }


            if (m_useInCanvas)
            {
                if (m_canvas != null)
                {
                    m_canvas.worldCamera = m_camera;
                }
                if (m_canvasList != null)
                {
                    for (int i = 0; i < m_canvasList.Count; i++)
                    {
                        m_canvasList[i].worldCamera = m_camera;
                    }
                }
            }

            m_isEndTime = false;

            // Polled each frame by UniRx. First ends the subscription the first time time reaches
            // duration, so m_isEndTime turns true at most once per init, and a later play() resets
            // it without re-arming it. AddTo ties the subscription to this object's lifetime.
            this.m_director
                .ObserveEveryValueChanged(dir => dir.time)
                .Select(time => m_director)
                .First(dir => dir.time >= dir.duration)
                .Subscribe(dir =>
                {
                    m_isEndTime = true;
                }).AddTo(this);
        }

        /// <summary>
        /// 強制削除
        /// </summary>
        public override void destroy()
        {
            base.destroy();

            // Unity's overloaded bool check skips Destroy when the object is already destroyed.
            if (gameObject)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// TimeLine再生
        /// </summary>
        public override void play()
        {
            base.play();
            m_director.Play();

            createParticle();

            // Stopping the previous check keeps a replay from running two finish sequences.
            if (m_checkCoroutine != null)
            {
                StopCoroutine(m_checkCoroutine);
            }

            m_checkCoroutine = StartCoroutine(onFinishCheck());

            // Cleared after starting; see init for when it can become true again.
            m_isEndTime = false;
        }

        /// <summary>
        /// TimeLine再生
        /// </summary>
        public IEnumerator PlayCR()
        {
            // Tweens 0 to 1 over test_runTime seconds and scrubs to that share of
            // test_timeLineTime; with 1 and 10, halfway through shows time 5.
            LeanTween.value(0, 1, test_runTime)
                .setOnUpdate((float val) =>
                {
                    UpdateByTime(val * test_timeLineTime);
                })
                .setOnComplete(() =>
                {
                    UpdateByTime(test_timeLineTime);
                });
            yield return new WaitForSeconds(test_runTime);
        }

        /// <summary>
        /// TimeLineの時間をしていする
        /// </summary>
        /// <param name="playTime"></param>
        public void UpdateByTime(float playTime)
        {
            // Play then Stop leaves the director not playing; setting time and calling Evaluate
            // then shows the frame at playTime.
            m_director.Play();
            m_director.Stop();
            m_director.time = playTime;
            m_director.Evaluate();

        }

        /// <summary>
        /// パーティクルを生成
        /// </summary>
        private void createEndParticle()
        {
            if (m_particles == null)
            {
                return;
            }
            for (int i = 0; i < m_particles.Count; i++)
            {
                if (m_particles[i].m_endStart == true)
                {
                    GameObject particle = Instantiate(m_particles[i].particle);
                    // worldPositionStays false keeps the prefab's local position, rotation and
                    // scale relative to this object.
                    particle.transform.SetParent(this.transform, false);
                }
            }
        }

        /// <summary>
        /// パーティクルを生成
        /// </summary>
        private void createParticle()
        {
            if (m_particles == null)
            {
                return;
            }
            for (int i = 0; i < m_particles.Count; i++)
            {
                if (m_particles[i].m_endStart == false)
                {
                    GameObject particle = Instantiate(m_particles[i].particle);
                    particle.transform.SetParent(this.transform, false);
                }
            }
        }

        /// <summary>
        /// TimeLine再生（テスト用）
        /// </summary>
        [ContextMenu("TimeLine Play")]
        public void testPlay()
        {
            init();
            play();
        }

        /// <summary>
        /// TimeLine再生（テスト用）
        /// </summary>
        [ContextMenu("TimeLine PlayCR")]
        public void testPlay2()
        {
            init();
            StartCoroutine(PlayCR());
        }
        /// <summary>
        /// Tuning for the PlayCR context-menu test only.
        /// </summary>
        [SerializeField]
        float test_runTime = 1;
        [SerializeField]
        float test_timeLineTime = 10;

        /// <summary>
        /// 再生中チェック
        /// </summary>
        /// <returns></returns>
        public bool isPlaying()
        {
            if (m_director.state == PlayState.Playing)
            {
                return true;
            }
            return false;
        }
        public PlayState getPlayState()
        {
            return m_director.state;
        }

        /// <summary>
        /// 終了チェック用Corotine
        /// </summary>
        /// <returns></returns>
        private IEnumerator onFinishCheck()
        {
            m_demoEnd = false;
            // With usePauseEvent the timeline length is ignored and only isFinishForce ends the
            // wait. The flag keeps its value between runs, so if it is still true a later run
            // finishes in the same frame it starts.
            if (usePauseEvent)
            {
                while (!m_isFinishForce)
                {
                    yield return null;
                }
            }
            else
            {
                // WaitForSeconds uses scaled time, so Time.timeScale stretches or shortens this
                // wait.
                float timelineDuration = (float)m_director.duration;
                yield return new WaitForSeconds(timelineDuration);
            }

            m_demoEnd = true;
            createEndParticle();
            playEnd();

            if (m_endCallback != null)
            {
                m_endCallback();
                // Cleared after one call, so a later play reaches the callback only if it is set
                // again.
                m_endCallback = null;
            }
            // 次に再生するタイムラインを再生
            if (m_nextDirector != null)
            {
                m_nextDirector.Play();
            }
            else if (m_finishAfterRemove)
            {
                destroy();
            }
        }

        public bool isFinishForce
        {
            get { return m_isFinishForce; }
            set { m_isFinishForce = value; }
        }

        public void setParticleColor(List<ParticleSystem> flameParticles)
        {
            //虹フレーム用
            Color32 red = new Color32(63, 212, 72, 0xff);
            Color32 yellow = new Color32(249, 255, 0, 0xff);
            Color32 orenge2 = new Color32(255, 81, 0, 0xff);
            Color32 sakura = new Color32(255, 0, 202, 0xff);
            Color32 murasaki = new Color32(167, 0, 255, 0xff);
            Color32 blue = new Color32(0, 23, 255, 0xff);
            Color32 buruea2 = new Color32(0, 255, 247, 0xff);

            GradientColorKey[] colorKey;
            GradientAlphaKey[] alphaKey;

            // The one gradient built here is shared by every particle system in the list.
            Gradient gradient = new Gradient();

            // Blend colour across the seven rainbow keys
            colorKey = new GradientColorKey[7];
            colorKey[0].color = red;
            colorKey[0].time = 0.000f;
            colorKey[1].color = yellow;
            colorKey[1].time = 0.156f;
            colorKey[2].color = orenge2;
            colorKey[2].time = 0.335f;
            colorKey[3].color = sakura;
            colorKey[3].time = 0.500f;
            colorKey[4].color = murasaki;
            colorKey[4].time = 0.691f;
            colorKey[5].color = blue;
            colorKey[5].time = 0.832f;
            colorKey[6].color = buruea2;
            colorKey[6].time = 1.000f;

            // Keep alpha opaque from 0% to 100%
            alphaKey = new GradientAlphaKey[2];
            alphaKey[0].alpha = 1.0f;
            alphaKey[0].time = 0.0f;
            alphaKey[1].alpha = 1.0f;
            alphaKey[1].time = 1.0f;

            gradient.SetKeys(colorKey, alphaKey);
            for (int i = 0; i < flameParticles.Count; i++)
            {
                // colorOverLifetime returns a module handle, so assigning col.color changes the
                // particle system itself; the module's enabled state is left as it is.
                var col = flameParticles[i].colorOverLifetime;
                col.color = gradient;
            }
        }


    }

}
