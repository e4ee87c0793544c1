/*
 * Loads Unity assets asynchronously, either from an asset bundle through AssetBundleManager or
 * from Resources, and hands the result back in a LoadState. The static entry points build the
 * state, choose the route and start a coroutine on _instance, so Initialize, or any LoadManager
 * whose Awake has run, must come first. Both coroutines wait for the request, store GameObject
 * results in m_prefab and other supported types in m_object, and can instantiate a prefab into
 * m_object before invoking the callback. Synchronous Resources wrappers sit alongside for cases
 * that need an asset at once.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;
using UniRx;
using System;

namespace Lambda
{   /// <summary>
    /// Asset bundle loading helper state
    /// </summary>
    public class LoadState
    {
        public string m_assetBundleName; //assetbundle name
        public string m_assetName; //assetbundle内asset名
        public string m_filePath; //ファイルパス（Resourcesから...のパスなど）
        /// <summary>
        /// Set only by the asset bundle coroutine, once its request has finished.
        /// </summary>
        public bool m_enableAassetBundle = false; //assetbundleを使用したロードならtrue

        /// <summary>
        /// Holds the loaded asset whenever m_type is GameObject; m_object then holds an instance
        /// only if instantiation was requested.
        /// </summary>
        public GameObject m_prefab;
        public System.Type m_type = typeof(GameObject); //型
        /// <summary>
        /// Set as soon as the request finishes and before the result is checked, so it does not
        /// mean the asset was found.
        /// </summary>
        public bool isDone = false; //完了処理が走ったらtrue
        public bool isInstantiate = false; //完了処理で生成したらtrue

        //GameObject以外、インスタンスはここにある
        public UnityEngine.Object m_object;
    }
    /// <summary>
    /// Server画像ロード用ステータス
    /// </summary>
    public class LoadServerImageState
    {
        public string m_url;
        public Texture2D m_texture;
        public bool m_success;
        public string m_errorMessage;

        public LoadServerImageState()
        {
            m_url = string.Empty;
            m_texture = null;
            m_success = false;
            m_errorMessage = string.Empty;
        }
    }
    /// <summary>
    /// Asset bundle loading helper
    /// </summary>
    public class LoadManager : MonoBehaviour
    {
        public delegate void onComplate(LoadState state);

        public delegate void onComplateServerImage(LoadServerImageState state);
        /// <summary>
        /// Set by Awake, so the LoadManager that woke last serves every static load; it is null
        /// before any has been created.
        /// </summary>
        public static LoadManager _instance;

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// LoadManagerの生成
        /// </summary>
        /// <returns>成功ならtrue</returns>
        public static bool Initialize()
        {
            // Looks up by object name, so any existing object named "LoadManager", with or without
            // this component, makes Initialize return false without creating anything.
            if (GameObject.Find("LoadManager") == (GameObject)null)
            {
                // Adding the component here runs its Awake, which sets _instance;
                // DontDestroyOnLoad keeps the object across scene loads.
                GameObject g = new GameObject("LoadManager", new System.Type[] { typeof(LoadManager) });
                DontDestroyOnLoad(g);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 非同期でassrt読み込み
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="assetName"></param>
        /// <param name="filePath"></param>
        /// <param name="stype"></param>
        /// <param name="callback"></param>
        public static void loadAsync(string assetBundleName, string assetName, string filePath, System.Type stype, onComplate callback = null)
        {
            //ロードステートを実装。
            LoadState state = new LoadState();
            state.m_assetBundleName = assetBundleName;
            state.m_assetName = assetName;
            state.m_filePath = filePath;

            // The coroutines store only GameObject, TextAsset, Texture, Texture2D, AudioClip,
            // Material and Sprite; any other type leaves both result fields null.
            state.m_type = stype;

            // The bundle route needs both a bundle name and an asset name; if either is empty,
            // m_filePath is read from Resources, so ("ui", "", "UI/Icon") loads Resources path
            // "UI/Icon".
            if (!string.IsNullOrEmpty(state.m_assetBundleName) && !string.IsNullOrEmpty(state.m_assetName))
            {
                // Throws NullReferenceException if no LoadManager has run Awake yet.
                _instance.StartCoroutine(_instance.loadAssetBunbleObjectAsync(state, callback));
            }
            else
            {
                _instance.StartCoroutine(_instance.loadResourceObjectAsync(state, callback));
            }
        }
        /// <summary>
        /// 非同期でassrt読み込みしてInstantiateまで面倒見る
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="assetName"></param>
        /// <param name="filePath"></param>
        /// <param name="callback"></param>
        public static void loadAsyncWithInstantiate(string assetBundleName, string assetName, string filePath, onComplate callback = null)
        {
            LoadState state = new LoadState();
            state.m_assetBundleName = assetBundleName;
            state.m_assetName = assetName;
            state.m_filePath = filePath;
            // The type is fixed to GameObject, so the instantiate step runs whenever the prefab
            // loads.
            state.m_type = typeof(GameObject);

            if (!string.IsNullOrEmpty(state.m_assetBundleName) && !string.IsNullOrEmpty(state.m_assetName))
            {
                _instance.StartCoroutine(_instance.loadAssetBunbleObjectAsync(state, callback, true));
            }
            else
            {
                _instance.StartCoroutine(_instance.loadResourceObjectAsync(state, callback, true));
            }
        }

        /// <summary>
        /// 同期で素早くロードするときのオプション。シングルトンで参照を持たない以外の用途では基本的に使わないこと。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>UnityEngine.Object</returns>
        public static UnityEngine.Object load(string filePath)
        {
            // Blocks until the asset is read; a missing asset is logged and null is returned to
            // the caller.
            UnityEngine.Object ret = Resources.Load(filePath);
            if (ret == null)
            {
                Debug.LogError("Failed to Resources Asset " + filePath);
            }
            return ret;
        }

        /// <summary>
        /// 同期で素早くロードするときのオプション。シングルトンで参照を持たない以外の用途では基本的に使わないこと。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T load<T>(string filePath) where T : UnityEngine.Object
        {
            // Resources.Load<T> also gives null when the asset at the path is of another type, and
            // that case is logged the same way.
            T ret = Resources.Load<T>(filePath);
            if (ret == null)
            {
                Debug.LogError("Failed to Resources Asset " + filePath);
            }
            return ret;
        }
        /// <summary>
        /// 同期で素早くロードするときのオプション。シングルトンで参照を持たない以外の用途では基本的に使わないこと。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static UnityEngine.Object[] loadAll(string filePath)
        {
            UnityEngine.Object[] ret = Resources.LoadAll(filePath);
            if (ret == null)
            {
                Debug.LogError("Failed to Resources Asset " + filePath);
            }
            return ret;
        }

        /// <summary>
        /// ResouresフォルダからAssetをLoadする。
        /// </summary>
        /// <param name="state"></param>
        /// <param name="callback"></param>
        /// <param name="bInstantiate"></param>
        /// <returns></returns>
        protected IEnumerator loadResourceObjectAsync(LoadState state, onComplate callback = null, bool bInstantiate = false)
        {
            // For a Resources load this passes m_type, which also picks the branch below that
            // stores the result.
            ResourceRequest request = Resources.LoadAsync(state.m_filePath, state.m_type);

            // Polled once per frame until the request completes.
            while (request.isDone == false)
            {
                yield return null;
            }

            state.isDone = true;

            // m_type picks the result field: GameObject results go to m_prefab and the listed
            // types go to m_object.
            if (state.m_type == typeof(GameObject))
            {
                state.m_prefab = request.asset as GameObject;
                if (state.m_prefab == null)
                {
                    Debug.LogError("Failed to GetAsset from request:Prefab : " + state.m_assetBundleName + " " + state.m_assetName);
                }
            }
            else
            {
                if (state.m_type == typeof(TextAsset))
                {
                    state.m_object = request.asset as TextAsset;
                }
                else if (state.m_type == typeof(Texture))
                {
                    state.m_object = request.asset as Texture;
                }
                else if (state.m_type == typeof(Texture2D))
                {
                    state.m_object = request.asset as Texture2D;
                }
                else if (state.m_type == typeof(AudioClip))
                {
                    state.m_object = request.asset as AudioClip;
                }
                else if (state.m_type == typeof(Material))
                {
                    state.m_object = request.asset as Material;
                }
                else if (state.m_type == typeof(Sprite))
                {
                    state.m_object = request.asset as Sprite;
                }

                // An unlisted type also reaches this check, and it always logs because m_object
                // was never assigned.
                if (state.m_object == null)
                {
                    Debug.LogError("Failed to GetAsset from request : " + state.m_assetBundleName + " " + state.m_assetName);
                }
            }

            //オブジェクト生成が必要なら生成して、m_objectに保持
            if (bInstantiate && state.m_type == typeof(GameObject) && state.m_prefab != null)
            {
                // m_prefab keeps the loaded prefab while m_object receives the new instance, so
                // the callback can use both.
                GameObject iGameObject = GameObject.Instantiate(state.m_prefab);
                if (iGameObject == null)
                {
                    Debug.LogError("Failed to Instantiate : " + state.m_assetBundleName + " " + state.m_assetName);
                }
                state.isInstantiate = true;
                state.m_object = iGameObject;
            }

            if (callback != null)
            {
                // As on the bundle path, the callback runs even when the asset failed to load.
                callback(state);
            }
        }

        /// <summary>
        /// Asset Bundleからアセットをロードする。
        /// </summary>
        /// <param name="state"></param>
        /// <param name="callback"></param>
        /// <param name="bInstantiate"></param>
        /// <returns></returns>
        protected IEnumerator loadAssetBunbleObjectAsync(LoadState state, onComplate callback = null, bool bInstantiate = false)
        {
            // A null request makes the callback receive null instead of the state, so callers of
            // loadAsync must handle a null argument.
            var request = AssetBundleManager.LoadAssetAsync(state.m_assetBundleName, state.m_assetName, state.m_type);
            if (request == null)
            {
                if (callback != null)
                {
                    callback(null);
                }
                yield break;
            }
            // The request runs as a nested coroutine, so this one resumes only after it has
            // finished.
            yield return StartCoroutine(request);

            // As on the Resources route, these flags are set before the asset is checked.
            state.isDone = true;
            state.m_enableAassetBundle = true;

            if (state.m_type == typeof(GameObject))
            {
                // This route does not log a missing asset; the null check below handles it.
                state.m_prefab = request.GetAsset<GameObject>();
            }
            else
            {
                if (state.m_type == typeof(TextAsset))
                {
                    state.m_object = request.GetAsset<TextAsset>();
                }
                else if (state.m_type == typeof(Texture))
                {
                    state.m_object = request.GetAsset<Texture>();
                }
                else if (state.m_type == typeof(Texture2D))
                {
                    state.m_object = request.GetAsset<Texture2D>();
                }
                else if (state.m_type == typeof(AudioClip))
                {
                    state.m_object = request.GetAsset<AudioClip>();
                }
                else if (state.m_type == typeof(Material))
                {
                    state.m_object = request.GetAsset<Material>();
                }
                else if (state.m_type == typeof(Sprite))
                {
                    state.m_object = request.GetAsset<Sprite>();
                }
            }
            // Tests whichever field the type routed the result into, so an unlisted type counts as
            // missing here.
            UnityEngine.Object o = state.m_type == typeof(GameObject) ? state.m_prefab : state.m_object;

            // When the asset is missing, the callback still gets the state and the coroutine
            // ends without instantiating.
            if (o == null)
            {
                if (callback != null)
                {
                    callback(state);
                }
                yield break;
            }

            //オブジェクト生成が必要なら生成して、m_objectに保持
            if (bInstantiate && state.m_type == typeof(GameObject) && state.m_prefab != null)
            {
                GameObject iGameObject = GameObject.Instantiate(state.m_prefab);
                if (iGameObject == null)
                {
                    Debug.LogError("Failed to Instantiate : " + state.m_assetBundleName + " " + state.m_assetName);
                }

                state.isInstantiate = true;
                state.m_object = iGameObject;
            }

            if (callback != null)
            {
                callback(state);
            }
        }
    }
}
