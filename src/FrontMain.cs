/*
 * Sets up the shared front UI. It creates the common dialogs under the front canvas and applies
 * the app's resolution to both canvases. It hides the outer mask in the Title scene, then raises
 * isFrontInitialize, which DownloadMain waits on.
 */
using UnityEngine;

using Lambda;

public class FrontMain : MonoBehaviour
{
    public Canvas m_frontCanvas;
    public Canvas m_outerMask;

    void Start()
    {
		//  共通ダイアログのインスタンス化
		UIDialog.createUIDialog(m_frontCanvas.gameObject, true);
		UIDialog.createUIConnectionFaildDialog(m_frontCanvas.gameObject);

		AppManager.getInstance.setCanvasResolution(m_frontCanvas);
		AppManager.getInstance.setCanvasResolution(m_outerMask);

		if (AppManager.getInstance.getActiveScene() == "Title")
		{
			m_outerMask.gameObject.SetActive(false);
		}

		// Set last, so any code waiting on this flag finds the dialogs and canvases ready.
		GameManager.getInstance.UI.isFrontInitialize = true;
    }

	private void OnDedstory()
	{
		if (GameManager.getInstance.UI.uiDialog != null)
		{
			GameManager.getInstance.UI.uiDialog = null;
		}

		if (GameManager.getInstance.UI.uiConnectionFaildDialog != null)
		{
			GameManager.getInstance.UI.uiConnectionFaildDialog = null;
		}
	}

	private void Update()
	{
	}
}
