/*
 * Manages the app-wide lifecycle for a single persistent controller object. Initialize creates
 * that object once, keeps it across scene loads, and Awake publishes it through the static
 * instance. Each frame Update polls input and applies deferred work: an asset unload and a
 * PlayerPrefs save requested by other code through flags. Pause and quit hooks switch the
 * APIManager connection on and off, and a background coroutine forces a garbage collection every
 * five seconds. UpdateMasterCoroutine unpacks a base64 zip of master files and hands each entry to
 * MasterDataConverter, one entry per frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Lambda.Net;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Lambda
{

/// <summary>
/// ゲーム全体の共通処置担うマネージャーです
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and never cleared here, so it stays null until the first controller has
	/// woken.
	/// </summary>
	public static GameController _instance;

    /// <summary>
    /// Turned on in Start. An effect runs only on frames where this and m_bTouchOn are both true.
    /// </summary>
    bool m_bTouchEffect = false;
    bool m_bTouchOn = false;

    bool m_bUIProcess = false;

    /// <summary>
    /// Deferred unload flag, set through requestUnload or isUnloadHeap and consumed by the next
    /// Update.
    /// </summary>
    bool m_bUnloadHeap = false;

    /// <summary>
    /// Deferred save flag. Any number of requests within one frame result in a single
    /// PlayerPrefs.Save in Update.
    /// </summary>
    public bool m_bSaveRequest = false;
    public bool m_bSaveForce = false;

    
    /// <summary>
    /// Reset to zero in Awake; no other code in this class writes it.
    /// </summary>
    public long ServerTimeDelta = 0;
    /// <summary>
    /// Local clock time recorded when the app is paused.
    /// </summary>
    public System.DateTime SuspendedTime;


    public bool bDebug = false;
    /// <summary>
    /// Returns true only when it creates the object; Awake runs during that construction and sets
    /// _instance. It returns false if any object named "GameController" already exists, whatever
    /// its components.
    /// </summary>
    public static bool Initialize() {
        GameObject gobj = GameObject.Find("GameController");
        if (gobj == null) {
            gobj = new GameObject("GameController", typeof(GameController));
            GameObject.DontDestroyOnLoad(gobj);
        } else {
            return false;
        }
        return true;
    }

	void Awake()
	{
		// インスタンスを作る
		_instance = this;

        ServerTimeDelta = 0;
    }

    /// <summary>
    /// 静的インスタンスの取得
    /// </summary>
    public static GameController getInstance
    {get{
        // Yields null until Awake has run, so callers such as saveRequest must handle null.
        if (_instance == null)
        {
            return null;
        }
		return _instance;
    }}



    public void OnApplicationQuit()
    {
        if (APIManager.instance != null)
        {
            // Disconnects before disabling the API manager.
            APIManager.instance.disconnect();
            APIManager.instance.disable();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On suspend the API manager is disabled and the time is stamped. On resume it is
        // re-enabled and a session event is sent.
        if (pauseStatus)
        {
            if (APIManager.instance != null)
            {
                APIManager.instance.disable();
            }
            SuspendedTime = System.DateTime.Now;

        }
        else
        {
            if (APIManager.instance != null)
            {
                APIManager.instance.enable();
            }
            TrackingSDKManager.setSessionEvent();
        }
    }

    // Use this for initialization
    void Start()
    {
        m_bTouchEffect = true;

        StartCoroutine(updateTimeDate());
    }

    /// <summary>
    /// Loops for the lifetime of the object. Real-time waiting keeps the five-second interval even
    /// when Time.timeScale is zero.
    /// </summary>
    IEnumerator updateTimeDate()
    {
        while (true)
        {
            System.GC.Collect();
            yield return new WaitForSecondsRealtime(5.0f);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Must run first because it resets m_bTouchOn every frame before the effect check reads
        // it.
        checkTouch();

        if (m_bTouchEffect && m_bTouchOn)
        {
            onTouchEffect();
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            onTouchBackButton();
        }

        if (m_bUnloadHeap)
        {
            onUnloadHeap();
            // アンロード完了
            m_bUnloadHeap = false;
        }

        if (m_bSaveRequest)
        {
            saveForce();
        }


    }

    void onUIProcess()
    {
    }

    public void requestUnload()
    {
        m_bUnloadHeap = true;
    }

    void onUnloadHeap()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// With no instance yet the request is silently dropped. bForce saves immediately, otherwise
    /// the save waits for the next Update.
    /// </summary>
    public static void saveRequest(bool bForce=false)
    {
        GameController controller = getInstance;
        if (controller != null)
        {
            if (bForce)
            {
                controller.saveForce();
            }
            else
            {
                controller.m_bSaveRequest = true;
            }
        }
    }

    public void saveForce()
    {
        PlayerPrefs.Save();
        m_bSaveForce = false;
        m_bSaveRequest = false;
    }

    /// <summary>
    /// m_bTouchOn becomes true only when there is exactly one touch, it is in the Began phase, and
    /// mouse button 0 also went down this frame.
    /// </summary>
    void checkTouch()
    {
        m_bTouchOn = false;

        if (Input.touchCount == 1)
        {
            int num = 0;
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    num++;
                }
            }

            if (num == 1)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    foreach (var touch in Input.touches)
                    {
                        if (touch.phase == TouchPhase.Began)
                        {
                            m_bTouchOn = true;
                            return;
                        }
                    }
                }
            }
        }
    }

    void onTouchEffect()
    {

    }


    /// <summary>
    /// Only acts when a GameManager exists and the active scene is "Title". It then opens the exit
    /// dialog unless one is already showing.
    /// </summary>
    void onTouchBackButton()
    {
        GameManager manager = GameManager.getInstance;
        if (manager == null) {
            return;
        }

        // アプリタイトル以外はボタン処理を行わない。
        if (SceneManager.GetActiveScene().name != "Title") {
            return;
        }

        // アプリ終了ダイアログ
        if (!AppManager.getInstance.isAppQuitDialog) {
            AppManager.getInstance.createAppExitDialog();
        }
    }

    public bool isUnloadHeap
    {
        get
        {
            return m_bUnloadHeap;
        }
        set
        {
            m_bUnloadHeap = value;
        }
    }

    /// <summary>
    /// The version is stored before any file is parsed. Each zip entry is read fully into memory,
    /// decoded as UTF-8 and loaded under its stripped name, then the coroutine yields one frame
    /// before the next entry.
    /// </summary>
    public IEnumerator UpdateMasterCoroutine(UpdateMasterRcvMessage masters)
    {

        //version保存
        GameManager.getInstance.master.Version = masters.MasterData.Version;

        //zipから展開

        using (var zipped = new MemoryStream(System.Convert.FromBase64String(masters.MasterData.File)))
        {
            using (ZipInputStream zis = new ZipInputStream(zipped))
            {
                // One buffer is allocated and reused for every entry.
                byte[] buffer = new byte[8 * 1024 * 1024]; // 8 MB
                int len = 0;
                ZipEntry ze;
                while ((ze = zis.GetNextEntry()) != null) {
                    using (var ms = new MemoryStream()) {
                        // For example "./masterfiles/item.json" becomes "item.json"; names without
                        // that prefix pass through unchanged.
                        string name = ze.Name.Replace("./masterfiles/", string.Empty);

                        while ((len = zis.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, len);
                        }
                        // ToArray still returns the written bytes after Close.
                        ms.Close();

                        var text = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                        MasterDataConverter.loadMaster(name, text);
                    }
                    yield return null;
                }
                zis.Close();
            }
            zipped.Close();
        }
        yield return UpdateMasterFromTestMasterCoroutine();
    }

    /// <summary>
    /// Finishes after waiting a single frame.
    /// </summary>
    private IEnumerator UpdateMasterFromTestMasterCoroutine()
    {
        yield return null;
    }
}
}
