using System.Linq;
using Lambda;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The blacksmith's jobs, from the home page, and the footer menu's.</summary>
public class MenuJobTests : ScreenJobTests
{
	void OpenMenu()
	{
		StartAtMyPage();
		Tap("m_menuButton");
	}

	static SellItemIcon Equipment(string equipmentId)
	{
		return Shown<SellItemIcon>(i => ((EquipItemInfo)i.itemData).equipmentId == equipmentId);
	}

	[Fact]
	public void BlacksmithForgesEquipmentFromTheChosenMaterialsAndTheAmuletsTheirCountNeeds()
	{
		server.Player.Items.Single(i => i.ItemID == "60001").Num = 20;
		StartAtMyPage();
		Tap("_blackSmithButton");
		// m_blacksmith: yarn is usable from blacksmith level 3 and gem from 5; the player is at 1, and their plates' labels
		// take the taps on their buttons.
		Shows("_reijuReleaceText", "鍛冶屋Lv5到達で解放！");
		Settle();
		Assert.EndsWith("the tap lands on _createEquipItemTab/_plate2/_reishiReleaceObj, over it", Program.Click("_plusBtn", 2));
		Assert.Equal("0", Texts("_useMaterialAmountText")[1]);

		for (int i = 0; i < 11; i++) Tap("_plusBtn", 1);
		// m_compose_require_amulet_num: 11 to 30 materials need 2 amulets.
		Shows("_needEnpu", "2");
		Tap("_createBtn");
		Tap("_startBtn");

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<BlacksmithDemo>() != null, Frames));
		TapScreenUntil(() => Object.FindObjectOfType<CreateEquipItemResultPopUp>() != null);
		Assert.True(Host.RunUntil(() => User.userItemInfo.equipmentList.Count == 4 && User.userBaseInfo.userEquipReitetsuAmount == 9, Frames));
		// Iron sent most makes a weapon; 11 materials, in the amulets' second range, its rarity 2 one (m_equipment).
		Shows("_equipmentName", "業物の刀");
		// Closing the result shows the materials left, then the blacksmith's level-up: 11 exp passed level 1's 10
		// (m_blacksmith_exp_table), and the one left shows on level 2's gauge.
		Tap("_closeBtn");
		Shows("_enpuAmount", "8");
		FacilityLevelUpDemo levelUp = Shown<FacilityLevelUpDemo>();
		Assert.Equal(("Lv.1", "Lv.2"), (levelUp.m_before.text, levelUp.m_after.text));
		Assert.Equal((2, 1), (server.Player.BlacksmithLevel, server.Player.BlacksmithEXP));
		Assert.Equal(1 / 30f, User.blacksmithNextExpRate);
		Shows("_blacksmithLvText", "2");
		// Its button ends it and gives the menus back.
		Tap("m_Button");
		Assert.True(Host.RunUntil(() => GameManager.getInstance.UI.uiMyPageFooter.GetComponent<CanvasGroup>().interactable, Frames));
		// The sell tab, refreshed by the forge, lists each of the four pieces once.
		Tap("SellTab");
		Assert.Equal(4, Object.FindObjectsOfType<SellItemIcon>().Count(i => i.gameObject.activeInHierarchy));
	}

	[Fact]
	public void BlacksmithDismantlesTheChosenEquipmentAfterSendingTheLocksChangedMeanwhile()
	{
		StartAtMyPage();
		Tap("_blackSmithButton");
		Tap("SellTab");

		Tap(Equipment("42001").lockToggle);
		Tap(Equipment("41001").button);
		// m_decompose_result: a rarity 1 weapon yields 5 iron, 2 yarn and no gem.
		Assert.Equal(new[] { "×5", "×2", "×0" }, new[] { "_obtainReitetsuText", "_obtainReishiText", "_obtainReijuText" }.Select(n => Texts(n).Single()));
		Tap("_sellBtn");
		Tap("_sellBtn");

		Shows("m_spiritIronNum", "5");
		Assert.Equal(new[] { "UpdateProtectEquipment", "DecomposeEquipment" }, Kinds().Where(k => k == "UpdateProtectEquipment" || k == "DecomposeEquipment"));
		Assert.DoesNotContain(server.Player.Equipment, e => e.EquipmentID == "41001");
		Assert.True(server.Player.Equipment.Single(e => e.EquipmentID == "42001").IsProtected);
	}

	[Fact]
	public void BlacksmithSendsALockChangedBeforeTheListWasCleared()
	{
		StartAtMyPage();
		Tap("_blackSmithButton");
		Tap("SellTab");

		// A lock waits ten seconds for further changes before it goes out; clearing the list meanwhile keeps it.
		Tap(Equipment("42001").lockToggle);
		Tap("_clearBtn");
		GameController.getInstance.ServerTimeDelta += 11;
		Assert.True(Host.RunUntil(() => server.Player.Equipment.Single(e => e.EquipmentID == "42001").IsProtected, Frames));
	}

	[Fact]
	public void BelongingsCountTheEquipmentAgainstTheLevelsLimitSellItAndListTheMaterials()
	{
		server.Player.Level = 2;
		OpenMenu();
		Tap("_belongingsBunner");
		// m_user_level: level 2 holds 110 pieces of equipment.
		Shows("m_upperLimitTitle", "装備所持数");
		Shows("m_upperLimitText", "3/110");

		Tap(Equipment("41001").button);
		Tap("m_equipSellBtn");
		Tap("m_sellBtn");
		Shows("m_spiritIronNum", "5");
		Tap("m_closeBtn");
		Shows("m_upperLimitText", "2/110");

		Tap("_materialBtn");
		Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<UIBelongingItemIcon>().Length == 4, Frames));
		Assert.Equal(new[] { "60001", "61001", "62001", "63001" },
			Object.FindObjectsOfType<UIBelongingItemIcon>().Select(i => ((BelongingItemData)i.itemData).itemId).OrderBy(id => id));
	}

	[Fact]
	public void DictionaryEntryStateComesFromTheHeroSummary()
	{
		server.Player.Summaries.RemoveAll(s => s.HeroID == "500000005");
		server.Player.Summaries.Single(s => s.HeroID == "300000001").HeroStatus = 3;
		OpenMenu();
		Tap("_dictionaryBunner");

		Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<UICharaDictionaryIcon>().Length == 9, Frames));
		var icons = Object.FindObjectsOfType<UICharaDictionaryIcon>().ToDictionary(i => ((DictionaryCharacterInfo)i.charaData).characterID);
		Assert.Equal(UIMenuCharaDictionaryController.CHARASTATE.AWAKEN, ((DictionaryCharacterInfo)icons["300000001"].charaData).charaState);
		Assert.Equal(UIMenuCharaDictionaryController.CHARASTATE.COMMANDER, ((DictionaryCharacterInfo)icons["300000002"].charaData).charaState);
		Assert.Equal(UIMenuCharaDictionaryController.CHARASTATE.UNK, ((DictionaryCharacterInfo)icons["500000005"].charaData).charaState);
		// The sixth hero is held as souls only.
		Assert.True(icons["500000006"].selectSoulFrameObj.activeSelf);
		Assert.False(icons["500000006"].charaTypeObj.activeSelf);
		Tap(icons["300000002"].GetComponentsInChildren<CustomButton>().First());
		Tap("_infoBtn");
		Shows("m_nameText", "青柳 弓");
	}

	[Fact]
	public void ProfileNameAndCommentAreRefusedForNgWordsOrLengthAndOthersAreSavedOnTheServer()
	{
		OpenMenu();
		Tap("_profileBunner");
		Shows("_userNameText", "Player");
		Tap("_userNameEditingButton");

		// m_ngword: ばか is refused in names.
		Type("_inputField", "ばか殿");
		Tap("_decideButton");
		Shows("m_contentText", "使用できない文字が含まれています");
		Type("_inputField", "信長");
		Tap("_decideButton");
		Answer("ユーザー名を変更します。よろしいですか");

		Answer("ユーザー名の変更が完了しました");
		Shows("_userNameText", "信長");
		Assert.Equal("信長", server.Player.Name);

		// The comment's length is the server's to check: past the popup's 17, it answers 100.
		Tap("_userCommentEditingButton");
		Shows("_limitText", "最大17文字");
		void Comment(string comment)
		{
			Type("_inputField", comment);
			Tap("_decideButton");
			Answer("ユーザコメントを変更します。よろしいですか");
		}
		Comment("天下布武の志を胸に今日も合戦に励みます");
		Shows("m_contentText", "文字数が長すぎます");
		// A word of the server's m_ngword that the device's list lacks (an older list): 101.
		GameManager.getInstance.master.dicNgWordInfo.Remove("2");
		Comment("あほです");
		Shows("m_contentText", "使用不可能な文字列が含まれています");
		Comment("天下布武");

		Shows("_userCommentText", "天下布武");
		Assert.Equal("天下布武", server.Player.Comment);
	}

	[Fact]
	public void FriendsMenuOpensOnAPingWithItsListsEmpty()
	{
		OpenMenu();
		int sent = server.Received.Count;

		Tap("_friendBunner");

		UIMenuFriendsController friends = Shown<UIMenuFriendsController>();
		// There is no friend list request: the menu waits on a Ping and shows the local lists, which nothing fills.
		Assert.Equal(new[] { "Ping" }, server.Received.Skip(sent).Select(r => r.Kind).Distinct());
		Assert.Empty(friends.GetComponentsInChildren<UIFriendsBunner>());
		Assert.DoesNotContain(Program.Shown(), go => go.name == "_profileBunner");
	}

	[Fact]
	public void SettingsAreSavedOnTheDeviceAndSentWhenTheScreenIsLeftAndTheServerKeepsThemForTheNextStart()
	{
		OpenMenu();
		Tap("_gameSettingsBunner");

		Tap("_autoSellItemBtnStar1_OFF");
		Tap("_maxMoneyNotificationBtn_OFF");
		Assert.NotEmpty(Texts("_autoSellItemBtnStar1_ON"));
		Tap("_button");

		Assert.True(Host.RunUntil(() => server.Received.Any(r => r.Kind == "SetGameOption"), Frames));
		string sent = server.Received.Single(r => r.Kind == "SetGameOption").Body;
		Assert.Contains("\"AutoSaleEquipment1\":true", sent);
		Assert.Contains("\"NotifyMoneyMax\":true", sent);
		var saved = (UserSaveData_SystemSetting)UserSaveDataManager.getInstance.Load(UserSaveDataType.SystemSetting);
		Assert.True(saved.settingInfo.autoSellStar1ItemFlg && saved.settingInfo.maxMoneyNotificationFlg);
		Assert.NotEmpty(Texts("_profileBunner"));

		// The device starts the app again: it logs in with its UUID as the same player, past the tutorial, whose
		// settings the server kept in the data folder.
		Restart();
		StartTests.StartAndTapNext();
		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
		Assert.DoesNotContain("CreateUser", Kinds());
		Assert.True(User.userSettingInfo.autoSellStar1ItemFlg && User.userSettingInfo.maxMoneyNotificationFlg);
	}

	[Fact]
	public void DataConnectionCopiesTheTransferIdAndSetsAPasswordEnteredTwice()
	{
		const string password = "Transfer2026Ab";
		server.Player.Password = string.Empty;
		OpenMenu();
		Tap("_dataConnectionBunner");
		Shows("_dataConnectionIdText", "100000001");
		Shows("_passwordSettingStateText", "未設定");

		Tap("_copyButton");
		Assert.Equal("100000001", GUIUtility.systemCopyBuffer);
		Tap("_inputButton");
		Type("_inputField", password);
		Tap("_decideButton");
		Shows("_title", "パスワード再入力");
		Type("_inputField", password);
		Tap("_decideButton");
		Answer("パスワードを変更します。よろしいですか");

		Shows("_passwordSettingStateText", "設定済");
		Assert.Equal(password, server.Player.Password);
	}

	/// <summary>The bundles of the manifest that are in the data folder's bundle cache, by key.</summary>
	static string[] Cached()
	{
		return GameManager.getInstance.master.dicAssetBundleManifestInfo.Values.Where(ResourceCacheManager.instance.isCached).Select(b => b.bundleName).OrderBy(k => k).ToArray();
	}

	[Fact]
	public void BulkDownloadFillsTheBundleCacheOnceItsBundlesAreLoadedFromAndCacheClearEmptiesIt()
	{
		OpenMenu();
		// The title's download took the scenarios (ResourceManager.InitialDownloadDirs), from the asset host's manifest.
		Assert.True(Host.RunUntil(() => ResourceManager.instance.bulkOperation.isDone, Frames));
		Assert.Equal(new[] { "scenario^etc^ch_9999", "scenario^story^ch_0100" }, Cached());
		Tap("_dataManagementBunner");

		Tap("_allDownLoadBtn");
		Answer("一括ダウンロードを行いますか？");
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<Lambda.UGUILibrary.DialogDownload>() != null, Frames));
		Answer("一括ダウンロードが完了しました");
		// Every bundle the project ships under Resources/Assets/ is cached, each fetched from the asset host once.
		Assert.Equal(new[] { "scenario^etc^ch_9999", "scenario^story^ch_0100", "text" }, Cached());
		Assert.Equal(Cached(), server.Assets.Served.Where(n => n != "manifest").OrderBy(k => k));

		// The terms come from the cached bundle, read from the data folder, with no new download.
		Tap("_button");
		Tap("_termsOfUseBunner");
		Shows("m_content", Resources.Load<TextAsset>("Assets/text/terms_of_service").text);
		Assert.True(AssetBundleCacheManager.CachedBundle("text").Contains("terms_of_service"));
		Assert.Single(server.Assets.Served, "text");
		Tap("m_closeBtn");

		Tap("_dataManagementBunner");
		Tap("_cashClearBtn");
		Answer("画像が正常に表示されないなど");
		Answer("キャッシュクリアが完了しました");
		Assert.Empty(Cached());
	}

	[Fact]
	public void TermsPrivacyLicenceInquiryAndHelpShowTheirTextsInScrollPopups()
	{
		OpenMenu();
		foreach (var (banner, title, text) in new[] { ("_termsOfUseBunner", "利用規約", "terms_of_service"), ("_privacyPolicyBunner", "プライバシーポリシー", "privacy_policy"), ("_licenseBunner", "ライセンス表示", "license") })
		{
			Tap(banner);
			Shows("m_title", title);
			Shows("m_content", Resources.Load<TextAsset>("Assets/text/" + text).text);
			Tap("m_closeBtn");
		}
		Tap("_inquiryBunner");
		Answer("問い合わせを行いますか？");
		Shows("m_title", "お問い合わせ");
		Assert.Contains(Texts("m_content"), t => t.Contains("100000001"));
		// The address is the link after "Mail: " on the second of the text's two lines (TMP_Text.cs: its lower half of the
		// 500 x 400 at the centre); a tap on it opens the mailer with the inquiry code.
		var log = new System.IO.StringWriter();
		Host.log = log;
		PopupScrollCommon popup = Shown<PopupScrollCommon>();
		Assert.True(Host.RunUntil(() => !popup.isAnimation, Frames));
		Host.Tap(new Vector2(270f, 380f));
		string url = null;
		Assert.True(Host.RunUntil(() => { lock (log) return (url = log.ToString().Split('\n').FirstOrDefault(l => l.Contains("OpenURL: mailto:"))) != null; }, Frames));
		string mail = System.Uri.UnescapeDataString(url.Substring(url.IndexOf("mailto:")));
		Assert.StartsWith("mailto:support@game-server.example?subject=お問い合わせ【", mail);
		Assert.EndsWith("お問い合わせコード:100000001", mail);
		Tap("m_closeBtn");

		Tap("_helPBunner");
		// m_help_category and m_help_detail: a category lists its entries, each opening its text.
		TapLabel("遊び方");
		TapLabel("合戦について");
		Shows("m_title", "合戦について");
		Assert.Contains(Texts("m_content"), t => t.Contains("武将を出陣させて敵の城を落とせば勝利です。"));
	}
}
