using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The game started as the start program starts it: its scene table, the server stand-in, Logo first.</summary>
public class StartTests : GameFixture
{
	const int Frames = 100000;

	/// <summary>Runs from Logo to the title screen and taps next until the title takes the tap.</summary>
	internal static void StartAndTapNext()
	{
		Host.LoadFirstScene(SceneName.Logo);
		TapNextOnTheTitleBut(null);
	}

	/// <summary>Once a title screen other than this one is up, taps next until it takes the tap.</summary>
	internal static void TapNextOnTheTitleBut(TitleMain before)
	{
		TitleMain title = null;
		Assert.True(Host.RunUntil(() => (title = Object.FindObjectOfType<TitleMain>()) != null && title != before, Frames));
		Assert.True(Host.RunUntil(() =>
		{
			title.m_nextButton.OnPointerClick(null);
			return !title.m_nextButton.interactable;
		}, Frames));
	}

	/// <summary>A known player starts, and Login answers this error: the system dialog that shows.</summary>
	DialogSystemError StartWithLoginFailing(string errorCD)
	{
		KnownPlayer((int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished);
		server.FailNext("Login", errorCD);

		StartAndTapNext();

		DialogSystemError dialog = null;
		Assert.True(Host.RunUntil(() => (dialog = Object.FindObjectOfType<DialogSystemError>()) != null, Frames));
		Host.Run(60);
		return dialog;
	}

	[Fact]
	public void KnownPlayerReachesMyPageWithUserDataAndMasters()
	{
		KnownPlayer((int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished);

		StartAndTapNext();

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage
			&& GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
		UserGameInfo user = GameManager.getInstance.user;
		Assert.Equal("Player", user.userInfo.userName);
		Assert.Equal(server.Player.Heroes.Count, user.userHeroInfo.heros.Count);
		Assert.NotEmpty(GameManager.getInstance.master.dicCharacterInfo);
		Assert.Equal(new[] { "GetURL", "Login", "UpdateMaster" }, server.Received.Select(r => r.Kind).Where(k => k == "GetURL" || k == "Login" || k == "UpdateMaster").Take(3));
	}

	[Fact]
	public void FailedLoginStopsTheStartWithTheErrorAndGoesBackToTheTitle()
	{
		DialogSystemError dialog = StartWithLoginFailing("4");

		Assert.Equal("通信エラーが発生しました。タイトルに戻ります。", dialog.text_message.text);
		Assert.Equal(SceneName.Title, SceneManager.GetActiveScene().name);
		Assert.DoesNotContain("UpdateMaster", server.Received.Select(r => r.Kind));
		TitleMain stopped = Object.FindObjectOfType<TitleMain>();
		dialog.btn2.OnPointerClick(null);
		// The title again, whose start now logs in.
		TapNextOnTheTitleBut(stopped);
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage
			&& GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
		Host.Run(100);
		Assert.Null(Object.FindObjectOfType<DialogLoading>());
	}

	[Fact]
	public void SwitchedLoginGoesBackToLogoWithTheUUIDCleared()
	{
		DialogSystemError dialog = StartWithLoginFailing("2");

		dialog.btn2.OnPointerClick(null);
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Logo, Frames));
		Assert.True(string.IsNullOrEmpty(UserInfo.GetUUID()));
	}
}
