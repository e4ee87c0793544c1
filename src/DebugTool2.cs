/*
 * Read-only debug panel with two pages, one for user information and one for game state. A
 * coroutine started in Start redraws the current page every viewUpdateTime real seconds, so values
 * keep updating even while Time.timeScale is zero. Each redraw hides every item, fills texts from
 * index 0 upward and shows only the rows it used, so leftover rows from a longer page disappear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lambda
{
	public class DebugTool2 : MonoBehaviour
	{
		public List<GameObject> items;
		public List<Text> texts;

		public Text headText;
		public Button buttonL;
		public Text topText;
		public Button buttonR;

		public float viewUpdateTime = 1f;
		public int page;
		private const int PageMax = 2;

		void Start()
		{
			page = 0;
			buttonL.onClick.AddListener(() =>
			{
				page--;
				if (page < 0) { page = PageMax - 1; }
				settingPage(page);
			});
			buttonR.onClick.AddListener(() =>
			{
				page++;
				if (page >= PageMax) { page = 0; }
				settingPage(page);
			});

			settingPage(page);
			StartCoroutine(updateView());
		}

		/// <summary>
		/// Loops for the object's lifetime; Unity stops it when the GameObject is deactivated or
		/// destroyed. Arrow clicks also redraw immediately, so a page change does not wait for the
		/// next tick.
		/// </summary>
		private IEnumerator updateView()
		{
			while (true)
			{
				settingPage(page);
				yield return new WaitForSecondsRealtime(viewUpdateTime);
			}
		}


		private void settingPage(int page)
		{
			if (page == 0)
			{
				topText.text = "ユーザー" + "\n" + "<" + page.ToString() + ">";
				headText.text = "ユーザー情報";
				viewUserInfo();
			}
			if (page == 1)
			{
				topText.text = "状態" + "\n" + "<" + page.ToString() + ">";
				headText.text = "状態モード";
				viewStateManager();
			}
		}

		private void enableContent(int idx, bool enable)
		{
			items[idx].SetActive(enable);
		}

		private void allEnableContent(bool enable)
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].SetActive(enable);
			}
		}

		/// <summary>
		/// Fills seven rows, so texts and items need at least seven entries.
		/// </summary>
		private void viewStateManager()
		{
			StateManager state = GameManager.getInstance.state;

			allEnableContent(false);

			string ui;
			int cnt = 0;

			//state
			ui = "State: " + state.state;
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//battleState
			ui = "BattleState: " + state.battleState;
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//isUI
			ui = "UI: " + state.isUI.ToString();
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//isDialog
			ui = "Dialog: " + state.isDialog.ToString();
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//isConnect
			ui = "通信: " + state.isConnect.ToString();
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//isDemo
			ui = "イベント中: " + state.isDemo.ToString();
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//mainCamera
			ui = "カメラ位置: " + Camera.main.transform.position;
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;
		}

		/// <summary>
		/// A null userInfo prints the word null instead of failing. The hero count row is added
		/// only when userHeroInfo exists, giving three or four rows.
		/// </summary>
		private void viewUserInfo()
		{
			UserInfo info = GameManager.getInstance.user.userInfo;

			//ユーザー情報
			allEnableContent(false);

			string ui;
			int cnt = 0;

			//UserName
			ui = "Name: " + ((info == null) ? "null" : info.userName);
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//ユーザーID
			ui = "UserID: " + ((info == null) ? "null" : "" + info.userID);
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			//ユーザーUUID
			string uuid = UserInfo.GetUUID();
			ui = "UUID: " + uuid;
			texts[cnt].text = ui;
			enableContent(cnt, true);
			cnt++;

			if(GameManager.getInstance.user != null && GameManager.getInstance.user.userHeroInfo != null)
			{
				ui = "HERO: " + GameManager.getInstance.user.userHeroInfo.heros.Count;
				texts[cnt].text = ui;
				enableContent(cnt, true);
				cnt++;
			}
		}
	}

}
