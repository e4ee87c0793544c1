/*
 * Two-page debug menu with a fixed row of eight buttons, each with a label and a caption, and
 * left/right arrows that cycle the pages. settingPage fills the rows for the current page and
 * shows or hides the item objects. Each button click goes to an actionButtonN router, which uses
 * the shared page field to pick the camera or battle handler and passes the row index. Page 0
 * flips TouchManager flags, while page 1 only lays out battle rows. items and buttons need eight
 * entries, and texts and buttonTexts need seven.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lambda
{
	public class DebugTool1 : MonoBehaviour
	{
		public List<GameObject> items;
		public List<Button> buttons;
		public List<Text> texts;
		public List<Text> buttonTexts;

		public Text headText;
		public Button buttonL;
		public Text buttonText;
		public Button buttonR;

		/// <summary>
		/// Zero-based current page, shared by the arrow listeners and every actionButtonN router.
		/// </summary>
		public int page;
		private const int PageMax = 2;

		private void Start()
		{
			buttons[0].onClick.AddListener(() => { actionButton1(); });
			buttons[1].onClick.AddListener(() => { actionButton2(); });
			buttons[2].onClick.AddListener(() => { actionButton3(); });
			buttons[3].onClick.AddListener(() => { actionButton4(); });
			buttons[4].onClick.AddListener(() => { actionButton5(); });
			buttons[5].onClick.AddListener(() => { actionButton6(); });
			buttons[6].onClick.AddListener(() => { actionButton7(); });
			buttons[7].onClick.AddListener(() => { actionButton8(); });

			page = 0;
			// The arrows wrap around: from page 0 the left arrow goes to PageMax - 1, which is 1,
			// and from page 1 the right arrow returns to 0.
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
		}

		void Update()
		{
		}

		/// <summary>
		/// The parameter hides the page field. Values other than 0 and 1 leave the rows untouched,
		/// and the page setup method overwrites the headText set here.
		/// </summary>
		private void settingPage(int page)
		{
			if (page == 0)
			{
				buttonText.text = "カメラ" + "\n" + "<1>";
				headText.text = "カメラモード";
				settingPageCamera();
			}
			else if (page == 1)
			{
				buttonText.text = "バトル" + "\n" + "<2>";
				headText.text = "バトル簡易機能";
				settingPageBattle();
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

		private void settingPageCamera()
		{
			headText.text = "カメラツール";

			// With no TouchManager every row is hidden, so the camera page shows nothing to press.
			TouchManager man = GameManager.getInstance.touch;
			if (man != null)
			{
				string ui;
				//人差し指で移動やカメラの有効化
				if (man.enableControll) { ui = "有効"; }
				else { ui = "無効"; }
				// Only rows 0, 1 and 3 are filled here. Row 2 keeps whatever visibility and text
				// it already had.
				enableContent(0, true);
				buttonTexts[0].text = ui;
				texts[0].text = "特殊操作全般";

				//足で移動
				if (man.enableDragPlane) { ui = "有効"; }
				else { ui = "無効"; }
				enableContent(1, true);
				buttonTexts[1].text = ui;
				texts[1].text = "地面の移動";

				//カメラ平行移動
				if (man.enableCameraRoll) { ui = "有効"; }
				else { ui = "無効"; }
				enableContent(3, true);
				buttonTexts[3].text = ui;
				texts[3].text = "カメラロール";

				enableContent(4, false);
				enableContent(5, false);
				enableContent(6, false);
				enableContent(7, false);
			}
			else
			{
				allEnableContent(false);
			}
		}

		/// <summary>
		/// Each case toggles one TouchManager flag and rewrites only that row's label, using the
		/// same row-to-flag mapping as settingPageCamera. Any other index, including 2 from the
		/// third button, matches no case and does nothing.
		/// </summary>
		private void actionPageCamera(int idx)
		{
			if (GameManager.getInstance.touch == null) { return; }
			TouchManager man = GameManager.getInstance.touch;
			switch (idx)
			{
				case 0:
					man.enableControll = !man.enableControll;
					string ui;
					if (man.enableControll) { ui = "有効"; }
					else { ui = "無効"; }
					buttonTexts[0].text = ui;

					break;
				case 1:
					man.enableDragPlane = !man.enableDragPlane;
					if (man.enableDragPlane) { ui = "有効"; }
					else { ui = "無効"; }
					buttonTexts[1].text = ui;
					break;
				case 3:
					man.enableCameraRoll = !man.enableCameraRoll;
					if (man.enableCameraRoll) { ui = "有効"; }
					else { ui = "無効"; }
					buttonTexts[3].text = ui;
					break;
			}
		}

		private void settingPageBattle()
		{
			headText.text = "バトル簡易ツール";

			// The battle rows are labels only. Their button texts are fixed strings, and no
			// BattleManager state is read.
			BattleManager man = GameManager.getInstance.battleManager;
			if (man == null)
			{
				allEnableContent(false);
			}
			else
			{
				string ui;

				//全部無敵
				ui = "無効";
				enableContent(0, true);
				buttonTexts[0].text = ui;
				texts[0].text = "全部無敵";

				//敵行動制限
				ui = "無効";
				enableContent(1, true);
				buttonTexts[1].text = ui;
				texts[1].text = "敵の行動制限(使用不可)";

				//指揮値最大
				ui = "使用不可";
				enableContent(2, true);
				buttonTexts[2].text = ui;
				texts[2].text = "指揮値上昇";

				//奥義値最大
				ui = "使用不可";
				enableContent(3, true);
				buttonTexts[3].text = ui;
				texts[3].text = "奥義値最大";

				//敵城に
				ui = "使用不可";
				enableContent(4, true);
				buttonTexts[4].text = ui;
				texts[4].text = "敵の城に";

				//ダメージ表示
				ui = "無効";
				enableContent(5, true);
				buttonTexts[5].text = ui;
				texts[5].text = "ダメージ表示";

				//敵復活
				ui = "使用不可";
				enableContent(6, true);
				buttonTexts[6].text = ui;
				texts[6].text = "敵復活";

				enableContent(7, false);
			}
		}

		private void actionPageBattle(int idx)
		{
			BattleManager man = GameManager.getInstance.battleManager;
			if (man == null) { return; }

			switch (idx)
			{
				//全部無敵
				case 0:
					break;
				//敵行動制限
				case 1:
					break;
				//指揮値最大
				case 2:
					break;
				//奥義値最大
				case 3:
					break;
				//敵城に
				case 4:
					break;
				//ダメージ表示
				case 5:
					break;
				//敵復活
				case 6:
					break;
				case 7:
					break;
			}
		}

		/// <summary>
		/// Button N routes to handler index N - 1. Buttons 5 to 8 have no camera action, so they
		/// respond only on page 1.
		/// </summary>
		private void actionButton1()
		{
			if (page == 0) { actionPageCamera(0); }
			else if (page == 1) { actionPageBattle(0); }
		}

		private void actionButton2()
		{
			if (page == 0) { actionPageCamera(1); }
			else if (page == 1) { actionPageBattle(1); }
		}

		private void actionButton3()
		{
			if (page == 0) { actionPageCamera(2); }
			else if (page == 1) { actionPageBattle(2); }
		}

		private void actionButton4()
		{
			if (page == 0) { actionPageCamera(3); }
			else if (page == 1) { actionPageBattle(3); }
		}

		private void actionButton5()
		{
			if (page == 1) { actionPageBattle(4); }
		}

		private void actionButton6()
		{
			if (page == 1) { actionPageBattle(5); }
		}

		private void actionButton7()
		{
			if (page == 1) { actionPageBattle(6); }
		}

		private void actionButton8()
		{
			if (page == 1) { actionPageBattle(7); }
		}
	}

}
