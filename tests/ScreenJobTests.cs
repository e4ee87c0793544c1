using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Lambda;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Base of the screen job tests: the player, past the prologue, starts the game and reaches MyPage as with the start
/// program, then taps what the screens show, as the start program's click command does.
/// </summary>
public abstract class ScreenJobTests : GameFixture
{
	protected const int Frames = 100000;

	protected static UserGameInfo User => GameManager.getInstance.user;

	/// <summary>The player reaches MyPage, past the prologue and, unless asked, past the home's, blacksmith's and facility's
	/// tutorials too, whose slides take every tap until they are closed.</summary>
	protected void StartAtMyPage(bool screenTutorials = false)
	{
		KnownPlayerPastTheTutorials(screenTutorials);
		StartTests.StartAndTapNext();
		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
	}

	protected string[] Kinds()
	{
		return server.Received.Select(r => r.Kind).ToArray();
	}

	/// <summary>The requests from the first of this kind on.</summary>
	protected System.Collections.Generic.IEnumerable<GameServer.Received> After(string kind)
	{
		return server.Received.SkipWhile(r => r.Kind != kind);
	}

	/// <summary>Taps the scenario on, line after line, until the condition holds.</summary>
	internal static void ReadScenarioUntil(Func<bool> condition, int maxFrames = Frames)
	{
		Assert.True(Host.RunUntil(() =>
		{
			Object.FindObjectOfType<AdventureController>()?.OnPointerClick();
			return condition();
		}, maxFrames));
	}

	static Selectable Control(string name, int n)
	{
		var controls = Program.Shown().Select(go => go.GetComponent<Selectable>()).Where(s => s is Button || s is Toggle).Where(s => s.name == name).ToList();
		return n > 0 ? controls.ElementAtOrDefault(n - 1) : controls.LastOrDefault();
	}

	static readonly FieldInfo s_waiting = typeof(APIManager).GetField("m_waiting", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo s_sending = typeof(APIManager).GetField("m_sending", BindingFlags.Instance | BindingFlags.NonPublic);

	/// <summary>No request of the game waits to go out or for its reply (whose handler runs on the socket's thread).</summary>
	static bool Answered()
	{
		return ((ICollection)s_waiting.GetValue(APIManager.instance)).Count == 0 && ((ICollection)s_sending.GetValue(APIManager.instance)).Count == 0;
	}

	/// <summary>
	/// Waits until no screen fades, no dialog opens or closes and every request is answered and its callback run (two
	/// frames in a row with nothing out), as a player waits: a screen changes only from one that has faded in, a dialog
	/// takes its buttons once open, and what a tap shows does not depend on when the server's replies came.
	/// </summary>
	protected static void Settle()
	{
		int quiet = 0;
		Assert.True(Host.RunUntil(() => (quiet = Answered() ? quiet + 1 : 0) >= 2
			&& Object.FindObjectsOfType<UIController>().All(c => c.m_state != UIController.UISTATE.IN && c.m_state != UIController.UISTATE.OUT)
			&& Object.FindObjectsOfType<UIDialogBase>().All(d => d.animParentTrans != null && d.animParentTrans.localScale == Vector3.one), Frames));
	}

	/// <summary>Waits until the control of that name (of several, the n-th shown, else the last) can be tapped, and clicks it
	/// once nothing drawn over it (a fade still running) takes the tap.</summary>
	protected static void Tap(string name, int n = 0)
	{
		Assert.True(Host.RunUntil(() => Control(name, n)?.interactable == true, Frames), name);
		Settle();
		string said = name;
		Assert.True(Host.RunUntil(() => Control(name, n)?.interactable == true && (said = Program.Click(name, n)).StartsWith("clicked"), Frames), said);
	}

	/// <summary>Whether the shown control of that name (the last of several) can be tapped, once one is shown.</summary>
	protected static bool Enabled(string name)
	{
		Assert.True(Host.RunUntil(() => Control(name, 0) != null, Frames), name);
		return Control(name, 0).interactable;
	}

	/// <summary>Taps the shown button that bears this label.</summary>
	protected static void TapLabel(string label)
	{
		Tap(Shown<Button>(b => b.GetComponentsInChildren<TMP_Text>().Any(t => t.text == label)));
	}

	/// <summary>Taps the screen now and then, as a player does to go on from a demo, until the condition holds.</summary>
	protected static void TapScreenUntil(Func<bool> condition)
	{
		int frame = 0;
		Assert.True(Host.RunUntil(() =>
		{
			if (frame++ % 30 == 0) Host.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
			return condition();
		}, Frames));
	}

	/// <summary>Drags the list in the upper part of the shown screen up by its height, once the screen has settled, as a player
	/// does to bring its later rows.</summary>
	protected static void DragListUp()
	{
		Settle();
		Host.Drag(new Vector2(100f, 300f), new Vector2(100f, 900f));
	}

	/// <summary>Waits until this control of a screen is shown and can be tapped, and clicks it as the start program does, once
	/// nothing drawn over it takes the tap.</summary>
	protected static void Tap(Selectable control)
	{
		Assert.True(Host.RunUntil(() => control.interactable && Program.Shown().Contains(control.gameObject), Frames), control.name);
		Settle();
		string said = control.name;
		Assert.True(Host.RunUntil(() => (said = Program.Click(control)).StartsWith("clicked"), Frames), said);
	}

	/// <summary>The texts shown under that name, once one is.</summary>
	protected static string[] Texts(string name)
	{
		string[] texts = null;
		Assert.True(Host.RunUntil(() => (texts = Program.Shown().Where(go => go.name == name)
			.Select(go => go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text).ToArray()).Length > 0, Frames), name);
		return texts;
	}

	/// <summary>Waits until a text of that name shows this.</summary>
	protected static void Shows(string name, string text)
	{
		Assert.True(Host.RunUntil(() => Texts(name).Contains(text), Frames), name + " " + text);
	}

	protected static void Type(string name, string text)
	{
		Assert.True(Host.RunUntil(() => Program.Type(name, text).StartsWith("typed"), Frames), name);
	}

	/// <summary>The shown object of the screens holding this component (and matching), once there is one.</summary>
	protected static T Shown<T>(Func<T, bool> match = null) where T : Component
	{
		T shown = null;
		Assert.True(Host.RunUntil(() => (shown = Object.FindObjectsOfType<T>().Where(c => Program.Shown().Any(go => Under(go.transform, c.transform)))
			.FirstOrDefault(match ?? (_ => true))) != null, Frames), typeof(T).Name);
		return shown;
	}

	static bool Under(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
			if (t == root) return true;
		return false;
	}

	/// <summary>Answers the common dialog that shows this message with its one button, or its "yes" of two.</summary>
	protected static void Answer(string message)
	{
		DialogCommon dialog = Shown<DialogCommon>(d => !(d is DialogSystemError) && d.text_message.text.StartsWith(message));
		Tap(dialog.btn3.gameObject.activeSelf ? dialog.btn3 : dialog.btn2);
	}
}
