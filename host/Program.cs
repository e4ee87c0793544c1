// The start program: does Unity's part for the game and no more. It starts the game server stand-in on 127.0.0.1
// (port: LAMBDA_SERVER_PORT, else a free one) and points the game at it (LAMBDA_SERVER_URL, and LAMBDA_MAP_URL at its
// map service, unless already set),
// registers the scenes and prefabs, loads Logo and runs the frame loop. The server keeps its player in the device's data
// folder (LAMBDA_DATA_PATH); LAMBDA_SERVER_TUTORIAL sets where a new player starts in the main tutorial (e.g. 600: done).
// The player's input comes on standard input, a command a line:
//   click <name> [n]   click the shown button or toggle whose object has that name (of several, the n-th as shown,
//                      else the last, which is on top), unless what is drawn over it takes the tap (it says what),
//                      else call the public handler of that name
//   type <name> <text> type into the shown input field of that name, and end the edit as the keyboard does
//   key <key>          press a key (Escape: Android's back key)
//   tap [x y]          tap the screen at x, y (default: its centre), for what the game reads as a touch and a click
//                      on what it lands on
//   hold x y <s>       touch the screen at x, y for s seconds
//   drag x1 y1 x2 y2   press at x1, y1, move to x2, y2 and release there (a card dragged from the hand onto the field, a
//                      list's rows moved up to bring its later ones)
//   leave, return      the app goes to the background and comes back: every behaviour gets OnApplicationFocus(false)
//                      and OnApplicationPause(true), then OnApplicationPause(false) and OnApplicationFocus(true)
//   frames <n>         run n frames
//   show               print what the current scene shows
//   quit
// Screen positions are Unity's: pixels from the bottom-left corner.
// With no input it runs until the scene waits for the player, prints what the scene shows, and waits.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
	public static int Main()
	{
		using var server = new GameServer.Server(Path.Combine(RepoRoot(), "masterfiles"), Application.persistentDataPath);
		int.TryParse(Environment.GetEnvironmentVariable("LAMBDA_SERVER_PORT"), out int port);
		server.Start(port);
		if (server.IsNewPlayer)
		{
			if (int.TryParse(Environment.GetEnvironmentVariable("LAMBDA_SERVER_TUTORIAL"), out int step)) server.Player.Tutorial["MAIN"] = step;
			server.Player.FinishTutorialsBefore(server.Player.Tutorial["MAIN"]);
		}
		string version = Environment.GetEnvironmentVariable("LAMBDA_SERVER_VERSION") ?? "";
		string store = Environment.GetEnvironmentVariable("LAMBDA_SERVER_STORE_URL") ?? "https://store.example/app";
		server.SystemMessage = GameServer.Server.Notice(Environment.GetEnvironmentVariable("LAMBDA_SERVER_MAINTENANCE"), version.Split(',')[0], version.EndsWith(",critical"), store);
		server.Player.Moved = Environment.GetEnvironmentVariable("LAMBDA_SERVER_MOVED") == "1";
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LAMBDA_SERVER_URL")))
			Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", server.BaseUrl);
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LAMBDA_MAP_URL")))
			Environment.SetEnvironmentVariable("LAMBDA_MAP_URL", server.MapUrl);

		Scenes.Register();
		Prefabs.Register();
		Host.LoadFirstScene(Lambda.SceneName.Logo);
		while (true)
		{
			RunUntilIdle();
			if (Host.HasQuit) return 0;
			Show();
			Console.Write("> ");
			string line = Console.ReadLine();
			if (line == null || line.Trim() == "quit") return 0;
			string[] words = line.Trim().Split(' ', 2);
			string[] args = words.Length > 1 ? words[1].Split(' ') : new string[0];
			// As Unity's event system: an exception in a handler is logged and the game goes on.
			try
			{
				switch (words[0])
				{
					case "click": Console.WriteLine(Click(args.Length > 0 ? args[0] : "", args.Length > 1 && int.TryParse(args[1], out int n) ? n : 0)); break;
					case "type": Console.WriteLine(Type(args.Length > 0 ? args[0] : "", words.Length > 1 ? words[1].Substring(args[0].Length).Trim() : "")); break;
					case "key": Host.Key(Enum.TryParse(args.Length > 0 ? args[0] : "", true, out KeyCode key) ? key : KeyCode.Escape); break;
					case "frames": Host.Run(int.TryParse(args.Length > 0 ? args[0] : "", out int count) ? count : 1); break;
					case "tap":
						Host.Tap(args.Length == 2 && float.TryParse(args[0], out float x) && float.TryParse(args[1], out float y)
							? new Vector2(x, y) : new Vector2(Screen.width / 2f, Screen.height / 2f));
						break;
					case "hold":
						if (args.Length == 3 && float.TryParse(args[0], out float hx) && float.TryParse(args[1], out float hy) && float.TryParse(args[2], out float seconds))
							Host.Tap(new Vector2(hx, hy), seconds);
						break;
					case "drag":
						float[] p = args.Select(a => float.TryParse(a, out float v) ? v : float.NaN).ToArray();
						if (p.Length == 4 && !p.Any(float.IsNaN)) Host.Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
						break;
					case "leave": Background(true); break;
					case "return": Background(false); break;
					case "show": break;
					default: Console.WriteLine("commands: click <name> [n], type <name> <text>, key <key>, tap [x y], hold x y <seconds>, drag x1 y1 x2 y2, leave, return, frames <n>, show, quit"); break;
				}
			}
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
		}
	}

	static string RepoRoot()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (Directory.Exists(Path.Combine(dir.FullName, "masterfiles"))) return dir.FullName;
		return Directory.GetCurrentDirectory();
	}

	/// <summary>Runs frames until no loading overlay shows and the scene has shown the same for two seconds (numbers aside,
	/// so that a countdown on the screen does not keep the player waiting).</summary>
	static void RunUntilIdle()
	{
		string last = null;
		int same = 0;
		Host.RunUntil(() =>
		{
			string now = Snapshot();
			same = now == last && Object.FindObjectsOfType<Lambda.UGUILibrary.DialogLoading>().Length == 0 ? same + 1 : 0;
			last = now;
			return same >= 120;
		}, 60 * 60);
	}

	static string Snapshot()
	{
		var objects = Shown().ToList();
		return SceneManager.GetActiveScene().name + ":" + objects.Count + ":" + new string(string.Join("|", objects.Select(Describe)).Where(c => !char.IsDigit(c)).ToArray());
	}

	/// <summary>The active objects with a button or a text that no transparent canvas group hides.</summary>
	public static System.Collections.Generic.IEnumerable<GameObject> Shown()
	{
		return Object.FindObjectsOfType<Selectable>().Select(s => s.gameObject)
			.Concat(Object.FindObjectsOfType<Text>().Select(t => t.gameObject))
			.Concat(Object.FindObjectsOfType<TMP_Text>().Select(t => t.gameObject)).Distinct().Where(Visible);
	}

	static bool Visible(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
			if (t.gameObject.GetComponents<CanvasGroup>().Any(g => g.alpha <= 0f)) return false;
		return true;
	}

	static string Describe(GameObject go)
	{
		string text = go.GetComponents<TMP_Text>().FirstOrDefault()?.text ?? go.GetComponents<Text>().FirstOrDefault()?.text;
		Selectable s = go.GetComponents<Selectable>().FirstOrDefault();
		string kind = s != null ? " [" + s.GetType().Name + (s.interactable ? "" : ", off") + "]" : "";
		return go.name + kind + (string.IsNullOrEmpty(text) ? "" : " \"" + text.Replace("\n", " ") + "\"");
	}

	static void Show()
	{
		Console.WriteLine("== scene " + SceneManager.GetActiveScene().name);
		var shown = Shown().ToList();
		foreach (GameObject go in shown)
		{
			int same = shown.Count(o => o.name == go.name);
			Console.WriteLine("  " + Describe(go) + (same > 1 ? " #" + (shown.Where(o => o.name == go.name).ToList().IndexOf(go) + 1) : ""));
		}
	}

	public static string Click(string name, int n)
	{
		var controls = Shown().SelectMany(go => go.GetComponents<Selectable>()).Where(s => s.name == name && (s is Button || s is Toggle)).ToList();
		Selectable control = n > 0 ? controls.ElementAtOrDefault(n - 1) : controls.LastOrDefault();
		if (control is IPointerClickHandler) return Click(control);
		foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
		{
			MethodInfo handler = mb.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
			if (handler == null) continue;
			if (handler.Invoke(mb, null) is IEnumerator routine) mb.StartCoroutine(routine);
			return "called " + mb.GetType().Name + "." + name;
		}
		return "nothing named " + name;
	}

	/// <summary>
	/// Clicks a shown button or toggle as a tap at its centre does, once Unity's event system gives the tap to it: not when
	/// the tap lands on an object drawn over it (Host.Hit: a mask, a slide, a fade), nor when a canvas group above it takes
	/// no input; then says what took the tap instead.
	/// </summary>
	public static string Click(Selectable control)
	{
		var rt = (RectTransform)control.transform;
		Rect rect = rt.rect;
		Vector3 p = rt.position, s = rt.lossyScale;
		GameObject hit = Host.Hit(new Vector2(p.x + (rect.x + rect.width / 2f) * s.x, p.y + (rect.y + rect.height / 2f) * s.y), control.gameObject);
		if ((Host.ClickHandler(hit) as Component)?.transform != control.transform)
			return control.name + " is not clicked: the tap lands on " + string.Join("/", hit.GetComponentsInParent<Transform>().Take(3).Reverse().Select(t => t.name)) + ", over it";
		CanvasGroup group = control.GetComponentsInParent<CanvasGroup>().FirstOrDefault(g => !g.interactable);
		if (group != null) return control.name + " is not clicked: its group " + group.name + " takes no input";
		((IPointerClickHandler)control).OnPointerClick(new PointerEventData(EventSystem.current));
		return "clicked " + control.name + (control is Toggle toggle ? (toggle.isOn ? " (on)" : " (off)") : "");
	}

	/// <summary>The app goes to the background (leave) or comes back: every behaviour is told so, as Android's order has it.</summary>
	public static void Background(bool leave)
	{
		Host.Broadcast(leave ? "OnApplicationFocus" : "OnApplicationPause", false);
		Host.Broadcast(leave ? "OnApplicationPause" : "OnApplicationFocus", true);
	}

	/// <summary>Types into a shown input field: its text is set and the edit ends, as when the keyboard closes.</summary>
	public static string Type(string name, string text)
	{
		InputField field = Shown().SelectMany(go => go.GetComponents<InputField>()).LastOrDefault(f => f.name == name);
		if (field == null) return "no input field named " + name;
		field.text = text;
		field.onEndEdit.Invoke(field.text);
		return "typed into " + name;
	}
}
