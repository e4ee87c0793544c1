using System.Linq;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The blacksmith's and the footer menu's jobs, on MyPage as a returning player reaches it. The screens' content lives
/// in prefabs that did not ship: each screen's controller comes from a blank prefab holding it and goes where the game
/// puts it, on the blank base the screen change (changeUI) opens.
/// </summary>
public class MenuJobTests : GameFixture
{
	const int Frames = 100000;
	readonly UserGameInfo user;

	public MenuJobTests()
	{
		KnownPlayer(600);
		server.Player.Password = string.Empty;
		StartTests.StartAndTapNext();
		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
		user = GameManager.getInstance.user;
	}

	/// <summary>Opens a home screen as its button does and puts the screen's controller on the base it opens.</summary>
	internal static T Open<T>(UIControlBase.TYPE type, string screenBase) where T : Component
	{
		GameManager.getInstance.UI.myPageMapMain.changeUI(type);
		UIController screen = null;
		Assert.True(Host.RunUntil(() => (screen = Object.FindObjectsOfType<UIController>().FirstOrDefault(c => c.name.StartsWith(screenBase))) != null, Frames));
		T controller = Object.Instantiate(Resources.Load<T>(typeof(T).Name), screen.transform);
		Host.Run(1);
		return controller;
	}

	static UIMenuView OpenMenu()
	{
		return Open<UIMenuController>(UIControlBase.TYPE.MENU, "UIMenuBase").GetComponentInChildren<UIMenuView>();
	}

	static T Shown<T>(System.Func<T, bool> match = null) where T : Component
	{
		T shown = null;
		Assert.True(Host.RunUntil(() => (shown = Object.FindObjectsOfType<T>().FirstOrDefault(match ?? (_ => true))) != null, Frames));
		return shown;
	}

	static string Text(Component root, string name)
	{
		return root.GetComponentsInChildren<TextMeshProUGUI>(true).Single(t => t.name == name).text;
	}

	static DialogCommon Dialog(string message)
	{
		return Shown<DialogCommon>(d => d.text_message.text == message);
	}

	/// <summary>Types into a text popup as its input field does when the keyboard closes.</summary>
	static void Enter(UICommentEditingPopup popup, string text)
	{
		popup.inputField.text = text;
		popup.inputField.onEndEdit.Invoke(text);
	}

	[Fact]
	public void BlacksmithForgesEquipmentFromTheChosenMaterialsAndTheAmuletsTheirCountNeeds()
	{
		var smith = Open<BlackSmithEquipItemCreateManager>(UIControlBase.TYPE.BLACKSMITH, "UIBlackSmithBase");
		smith.initialize(user.userBaseInfo);
		SyntheticMaterialController[] plates = smith.GetComponentsInChildren<SyntheticMaterialController>();
		EnpuMaterialController amulets = smith.GetComponentInChildren<EnpuMaterialController>();

		// m_blacksmith: yarn is usable from blacksmith level 3, gem from 5; the player is at 1.
		Assert.Equal("鍛冶屋Lv3到達で解放！", Text(smith, "_reishiReleaceText"));
		Assert.Equal("鍛冶屋Lv5到達で解放！", Text(smith, "_reijuReleaceText"));
		plates[0].onClickMaxBtn();
		plates[1].plusBtn.onClick.Invoke();
		// m_compose_require_amulet_num: 11 to 30 materials need 2 amulets.
		Assert.Equal(2, amulets.selectedEnpuData.needEnpu);
		Assert.True(smith.GetComponentsInChildren<CustomButton>().Single(b => b.name == "_createBtn").interactable);
		bool confirmClosed = false;
		smith.onClickCreateStart(() => confirmClosed = true);

		Assert.True(Host.RunUntil(() => confirmClosed && user.userItemInfo.equipmentList.Count == 4 && user.userBaseInfo.userEquipReishiAmount == 9, Frames));
		Assert.Equal(0, user.userBaseInfo.userEquipReitetsuAmount);
		Assert.Equal(8, amulets.selectedEnpuData.enpuAmount);
		// The forging demo plays; the result popup waits for a tap after it.
		Assert.NotNull(Shown<BlacksmithDemo>());
	}

	[Fact]
	public void BlacksmithDismantlesTheChosenEquipmentAfterSendingTheLocksChangedMeanwhile()
	{
		var sell = Open<BlackSmithEquipItemSellController>(UIControlBase.TYPE.BLACKSMITH, "UIBlackSmithBase");
		sell.initialize(user.userItemInfo.equipmentList, user.userBaseInfo);
		SellItemIcon[] icons = sell.GetComponentsInChildren<SellItemIcon>();
		EquipItemInfo sword = (EquipItemInfo)icons.Single(i => ((EquipItemInfo)i.itemData).equipmentId == "41001").itemData;
		SellItemIcon armour = icons.Single(i => ((EquipItemInfo)i.itemData).equipmentId == "42001");
		long armourId = ((EquipItemInfo)armour.itemData).guid;

		armour.lockToggle.isOn = true;
		icons.Single(i => i.itemData == sword).button.onClick.Invoke();
		// m_decompose_result: a rarity 1 weapon yields 5 iron, 2 yarn and no gem.
		Assert.Equal(new[] { "×5", "×2", "×0" }, new[] { "_obtainReitetsuText", "_obtainReishiText", "_obtainReijuText" }.Select(n => Text(sell, n)));
		// The sell confirmation's item slots are prefab content; its sell button calls this.
		sell.onClickSell(null);

		Assert.True(Host.RunUntil(() => user.userItemInfo.equipmentList.All(e => e.guid != sword.guid), Frames));
		Assert.Equal(new[] { "UpdateProtectEquipment", "DecomposeEquipment" },
			server.Received.Select(r => r.Kind).Where(k => k == "UpdateProtectEquipment" || k == "DecomposeEquipment"));
		Assert.True(user.userItemInfo.equipmentList.Single(e => e.guid == armourId).isProtect);
		Assert.NotNull(Shown<BlacksmithSellResultPopup>());
	}

	[Fact]
	public void BelongingsCountTheEquipmentAgainstTheLevelsLimitAndListTheOwnedMaterials()
	{
		server.Player.Level = 2;
		Assert.True(Run(APICall.GetUserData(null)));
		// The belongings screen nests its tabs deeper than blank prefabs reach; its initialize starts them so.
		var equipmentTab = Open<UIMenuEquipmentController>(UIControlBase.TYPE.MENU, "UIMenuBase");
		equipmentTab.initialize();
		var materialTab = Object.Instantiate(Resources.Load<UIMenuBelongingItemController>(nameof(UIMenuBelongingItemController)), equipmentTab.transform.parent);
		materialTab.initialize(UIMenuBelongingItemController.MenuBelongingCategory.Material);

		// m_user_level: level 2 holds 110 pieces of equipment.
		UpperLimitViewer limit = equipmentTab.GetComponentInChildren<UpperLimitViewer>();
		Assert.Equal("装備所持数", Text(limit, "m_upperLimitTitle"));
		Assert.Equal("3/110", Text(limit, "m_upperLimitText"));
		Assert.Equal(new[] { "60001", "61001", "62001", "63001" },
			materialTab.GetComponentsInChildren<UIBelongingItemIcon>().Select(i => ((BelongingItemData)i.itemData).itemId).OrderBy(id => id));
	}

	[Fact]
	public void ProfileNameWithAnNgWordIsRefusedAndAnotherIsSavedOnTheServer()
	{
		OpenMenu().profileBunner.onClick.Invoke();
		UIMenuProfileView profile = Shown<UIMenuProfileView>();
		Assert.Equal("Player", profile.userNameText.text);
		profile.userNameEditingButton.onClick.Invoke();
		UICommentEditingPopup popup = Shown<UICommentEditingPopup>();

		// m_ngword: ばか is refused in names.
		Enter(popup, "ばか殿");
		popup.decideButton.onClick.Invoke();
		Assert.Equal("使用できない文字が含まれています", Text(Shown<CommonMiniPopup>(), "m_contentText"));
		Enter(popup, "信長");
		popup.decideButton.onClick.Invoke();
		Dialog("ユーザー名を変更します。よろしいですか").btn3.onClick.Invoke();

		Assert.True(Host.RunUntil(() => profile.userNameText.text == "信長", Frames));
		Assert.Equal("信長", user.userInfo.userName);
		Assert.Single(server.Received, r => r.Kind == "UpdateProfil" && r.Body.Contains("\"Name\":\"信長\""));
	}

	[Fact]
	public void FriendsMenuOpensOnAPingWithItsListsEmpty()
	{
		UIMenuView menu = OpenMenu();
		int sent = server.Received.Count;

		menu.friendBunner.onClick.Invoke();

		UIMenuFriendsController friends = Shown<UIMenuFriendsController>();
		// There is no friend list request: the menu waits on a Ping and shows the local lists, which nothing fills.
		Assert.Equal(new[] { "Ping" }, server.Received.Skip(sent).Select(r => r.Kind).Distinct());
		Assert.Empty(friends.GetComponentsInChildren<UIFriendsBunner>());
		Assert.False(menu.gameObject.activeInHierarchy);
	}

	[Fact]
	public void SettingsAreSavedOnTheDeviceAndSentWhenTheScreenIsLeft()
	{
		UIMenuView menu = OpenMenu();
		menu.gameSettingsBunner.onClick.Invoke();
		UIMenuSettingsView settings = Shown<UIMenuSettingsView>();
		Assert.False(settings.autoSellItemBtnStar1_ON.gameObject.activeSelf);

		settings.autoSellItemBtnStar1_OFF.onClick.Invoke();
		settings.maxMoneyNotificationBtn_OFF.onClick.Invoke();
		Assert.True(settings.autoSellItemBtnStar1_ON.gameObject.activeSelf);
		GameManager.getInstance.UI.uiBackButton.button.onClick.Invoke();

		Assert.True(Host.RunUntil(() => server.Received.Any(r => r.Kind == "SetGameOption"), Frames));
		string sent = server.Received.Single(r => r.Kind == "SetGameOption").Body;
		Assert.Contains("\"AutoSaleEquipment1\":true", sent);
		Assert.Contains("\"NotifyMoneyMax\":true", sent);
		var saved = (UserSaveData_SystemSetting)UserSaveDataManager.getInstance.Load(UserSaveDataType.SystemSetting);
		Assert.True(saved.settingInfo.autoSellStar1ItemFlg && saved.settingInfo.maxMoneyNotificationFlg);
		Assert.True(menu.gameObject.activeInHierarchy);
	}

	[Fact]
	public void DataConnectionCopiesTheTransferIdAndSetsAPasswordEnteredTwice()
	{
		const string password = "Transfer2026Ab";
		OpenMenu().dataConnectionBunner.onClick.Invoke();
		UIMenuDataConnectionView view = Shown<UIMenuDataConnectionView>();
		Assert.Equal("100000001", view.dataConnectionIdText.text);
		Assert.Equal("未設定", view.passwordSettingStateText.text);

		view.copyButton.onClick.Invoke();
		Assert.Equal("100000001", GUIUtility.systemCopyBuffer);
		view.inputButton.onClick.Invoke();
		UICommentEditingPopup first = Shown<UICommentEditingPopup>();
		Enter(first, password);
		first.decideButton.onClick.Invoke();
		UICommentEditingPopup again = Shown<UICommentEditingPopup>(p => p != first);
		Enter(again, password);
		again.decideButton.onClick.Invoke();
		Dialog("パスワードを変更します。よろしいですか").btn3.onClick.Invoke();

		Assert.True(Host.RunUntil(() => view.passwordSettingStateText.text == "設定済", Frames));
		Assert.True(user.userInfo.hasPassword);
		Assert.Single(server.Received, r => r.Kind == "SetPassword" && r.Body.Contains(password));
	}

	[Fact]
	public void BulkDownloadFromTheMenuEndsWithItsCompletionDialog()
	{
		OpenMenu().dataManagementBunner.onClick.Invoke();

		Shown<UIMenuCashDataView>().allDownLoadBtn.onClick.Invoke();
		Dialog("一括ダウンロードを行いますか？").btn3.onClick.Invoke();

		Assert.NotNull(Dialog("一括ダウンロードが完了しました"));
	}

	[Fact]
	public void TermsInquiryAndHelpShowTheirTextsInScrollPopups()
	{
		UIMenuView menu = OpenMenu();
		menu.termsOfUseBunner.onClick.Invoke();
		PopupScrollCommon popup = Shown<PopupScrollCommon>(p => Text(p, "m_title") == "利用規約");
		Assert.Equal(Resources.Load<TextAsset>("Assets/text/terms_of_service").text, Text(popup, "m_content"));
		menu.inquiryBunner.onClick.Invoke();
		Dialog("問い合わせを行いますか？").btn3.onClick.Invoke();
		popup = Shown<PopupScrollCommon>(p => Text(p, "m_title") == "お問い合わせ");
		Assert.Contains("100000001", Text(popup, "m_content"));

		menu.helpBunner.onClick.Invoke();
		UIMenuHelp help = Shown<UIMenuHelp>();
		System.Action<string> tap = label => help.GetComponentsInChildren<CustomButton>()
			.Single(b => b.GetComponentInChildren<TextMeshProUGUI>().text == label).onClick.Invoke();
		// m_help_category and m_help_detail: a category lists its entries, each opening its text.
		tap("遊び方");
		tap("合戦について");
		popup = Shown<PopupScrollCommon>(p => Text(p, "m_title") == "合戦について");
		Assert.Contains("武将を出陣させて敵の城を落とせば勝利です。", Text(popup, "m_content"));
	}
}
