/*
 * Boots the app from the logo scene. Start initializes the managers that live across scenes, runs
 * initGame, enables push notifications and starts the logo animation. When the tween completes,
 * GotoNextScene waits for the splash screen to finish, or for a frame-count timeout, and then
 * loads Title after a location update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

using Lambda;
using AssetBundles;

public class LogoMain : MonoBehaviour
{
	private int m_Count = 0;
	private bool m_SplashTimeOut = false;
	private bool sentPushToken_iOS = false;

	IEnumerator Start()
    {
		m_Count = 0;
		m_SplashTimeOut = false;

		EventSystemManager.Initialize();
		// The managers that live across scenes; before initGame, which reads the server time through the GameController.
		GameController.Initialize();
		LocationManager.Initialize();
		SoundManager.Initialize();
		LoadManager.Initialize();
		UIResourceStorage.Initialize();
		IAPManager.createIAPManager();
		TrackingSDKManager.Initialize();

		yield return initGame();

		getPushDeviceToken();

		StartCoroutine(openingScene());
    }

	private	IEnumerator initGame()
	{
		// タッチ
		GameManager gm = GameManager.getInstance;
		gm.initTouchUtility();
		gm.initGame();

		// apiの通信インスタンス化
		APIManager.instance.ResetLoading();

		SoundManager sm = SoundManager.getInstance;

		yield return null;
	}

	private IEnumerator openingScene()
	{
		// スプラッシュ終了後待ち時間
		GameObject logo = GameObject.Find("logo");
		// Waits 0.3 s, then scales the logo to 1.05 over 0.3 s; the scene change is chained to the
		// tween's completion.
		LeanTween.scale(logo, new Vector3(1.05f, 1.05f, 1.0f), 0.3f).setDelay(0.3f).setOnComplete(
			() => {
				StartCoroutine(this.GotoNextScene());
			});

		yield return null;
	}

	private void Update()
	{
		sendPushDeviceToken();
	}
	private void getPushDeviceToken()
	{
		Repro.EnablePushNotification();
	}

	// リポートで1度しか呼ばれないので呼んだら送る
	public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
	{
		// Passes the Firebase messaging token on to Repro as the push registration ID.
		Repro.SetPushRegistrationID(token.Token);
	}

	public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
	{
	}

    private void sendPushDeviceToken()
    {

    }

	private IEnumerator GotoNextScene()
	{
		// The timeout counts frames, not seconds: once m_Count reaches 151, m_SplashTimeOut ends
		// the wait even if the splash screen is still showing.
		while (m_SplashTimeOut == false && SplashScreen.isFinished == false)
		{
			m_Count += 1;

			if (m_Count > 150) m_SplashTimeOut = true;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.1f);

		// 現在位置を更新する
		LocationManager.getInstance.CurrentLocationUpdate((bool ret, MapUtility.LatLon location, LocationServiceStatus status) =>
		{
			SceneManager.LoadScene("Title");
		}, false);
	}

}
