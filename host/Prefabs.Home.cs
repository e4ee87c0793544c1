using System;
using System.Collections.Generic;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The home's and the map's screens, popups and dialogs, the story and its briefing, the common dialog and the debug
/// view's pages.</summary>
public static partial class Prefabs
{
	static void Home()
	{
		// The common dialog: hidden, its buttons and texts are in the view whose group it fades.
		Host.RegisterPrefab("Prefabs/UI/Dialog/UIDialog",
			Object("", typeof(UIDialog)).Set("m_BGImage", Host.Ref("m_BGObject")).Set("m_viewGroup", Host.Ref("m_viewObject"))
				.Set("m_dialogTrans", Host.Ref("m_viewObject")),
			Object("m_BGObject", typeof(Image)), Object("m_viewObject", typeof(CanvasGroup)),
			Object("m_viewObject/m_headText", typeof(TextMeshProUGUI)), Object("m_viewObject/m_mainText", typeof(TextMeshProUGUI)),
			Object("m_viewObject/m_okButton").Set("anchoredPosition", new Vector2(-120f, 0f)),
			Object("m_viewObject/m_cancelButton").Set("anchoredPosition", new Vector2(120f, 0f)),
			Object("m_viewObject/m_okButton/m_okButtonText", typeof(TextMeshProUGUI)),
			Object("m_viewObject/m_cancelButton/m_cancelButtonText", typeof(TextMeshProUGUI)),
			Object("m_viewObject/m_confirmButton/m_confirmButtonText", typeof(TextMeshProUGUI)),
			Object("m_viewObject/m_closeButton", typeof(CustomButton)).Inactive());

		// The dialogs' roots: the dialogs go on their anchor's canvas, over the screens and their popups (the system's over
		// the others), above the dim and the background button that covers the screen behind them while a dialog asks for it.
		foreach (var (root, order) in new[] { ("Prefabs/Dialog/DialogUIRoot", 5), ("Prefabs/Dialog/SystemDialogRoot", 6) })
			Host.RegisterPrefab(root, Object("", typeof(DialogUIRoot), typeof(CanvasScaler)), Object("uiAnchor", typeof(Canvas)).Set("sortingOrder", order),
				Object("uiAnchor/dialogBgMask", typeof(CanvasGroup)).Inactive(),
				Object("uiAnchor/dialogBgBtn", typeof(Button), typeof(Image)).Set("sizeDelta", new Vector2(540f, 960f)).Inactive());
		// A tutorial's slides: their backing covers the screen and takes every tap until the slides are closed.
		Host.RegisterPrefab("Prefabs/Tutorial/TutorialImageObject", Object("", typeof(TutorialImageObject), typeof(Image)).Set("sizeDelta", new Vector2(540f, 960f)));

		// The scenario player: its log starts hidden, its lines are made from a hidden item as they are read. Its choices
		// start hidden too: a Select shows as many of the three buttons, one above the other, with their texts.
		const string log = "m_logControllrer/m_logObject", choices = "m_selectListener/m_selectUIObject";
		Host.RegisterPrefab("Adventure/Prefab/Adventure", new[] { Object("", typeof(AdventureController), typeof(CanvasGroup)),
			Object("m_logControllrer", typeof(ScenarioLogController)), Object(log).Inactive(), Object(log + "/m_scroll", typeof(ScrollRect)),
			Object(log + "/m_scroll/m_contentParent/m_originItem", typeof(ScenarioLogItem)).Inactive(), Object(log + "/m_closeButton", typeof(CustomButton)) }
			.Concat(Slots(Object("m_selectListener", typeof(SelectListener)), choices, 3, ("m_choiceButtons", "", typeof(CustomButton)), ("m_choiceTexts", "text", typeof(TextMeshProUGUI))))
			.Concat(Enumerable.Range(0, 3).Select(i => Object(choices + "/" + i).Set("anchoredPosition", new Vector2(0f, 150f - 150f * i))))
			.Append(Object(choices).Inactive()).ToArray());

		// The map's dialogs, whose buttons are wired in the Inspector: the HQ move (its question is written by the code),
		// its note and the shortfall, the search's count, and the map's summon with the parts the code fills.
		const string move = "animParent/BaseMoveDialog/baseFlm/baseWindow/";
		Host.RegisterPrefab("Prefabs/UI/Search/BaseMoveDialog", Object("", typeof(SearchDialog)), Object(move + "text", typeof(TextMeshProUGUI)),
			Wired(move + "yesButton", "BaseMove"), Wired(move + "noButton", "BaseMoveCancel"));
		Host.RegisterPrefab("Prefabs/UI/Search/BaseMoveCountMaxDialog", Object("", typeof(SearchDialog)), Wired("yesButton", "BaseCountUp"),
			Wired("noButton", "BaseMoveCancel"));
		Host.RegisterPrefab("Prefabs/UI/Search/BaseMoveedDialog", Object("", typeof(SearchDialog)), Wired("closeButton", "CloseAction"));
		Host.RegisterPrefab("Prefabs/UI/Search/MaterialErrorDialog", Object("", typeof(SearchDialog)), Wired("closeButton", "CloseAction"));
		Host.RegisterPrefab("Prefabs/UI/Search/SearchCountDialog", Object("", typeof(SearchDialog)), Wired("searchButton", "SearchCheck", 1),
			Wired("search10Button", "SearchCheck", 10), Wired("closeButton", "CloseAction"));
		Host.RegisterPrefab("Prefabs/UI/Search/MoneyErrorDialog", Object("", typeof(SearchDialog)), Wired("shopButton", "AddMoney"),
			Wired("closeButton", "CloseAction"));
		const string summon = "animParent/baseFlm/";
		Host.RegisterPrefab("Prefabs/UI/Search/MapGachaDialog", Object("", typeof(SearchDialog)), Object("DialogBgMask(Clone)"),
			Object(summon + "Plate/text", typeof(TextMeshProUGUI)), Object(summon + "banner", typeof(Image)),
			Object(summon + "btn/Koban1/count", typeof(TextMeshProUGUI)), Object(summon + "btn/Koban1/icon", typeof(Image)),
			Object(summon + "btn/Koban10/count", typeof(TextMeshProUGUI)), Object(summon + "btn/Koban10/icon", typeof(Image)),
			Wired(summon + "btn/BtnR1/btnR", "CloseAction"), Wired(summon + "btn/BtnR10/btnR", "CloseAction"),
			Object(summon + "Arrows/arrowR", typeof(CustomButton)), Object(summon + "Arrows/arrowL", typeof(CustomButton)));
		// The koban shortfall of a summon: its buttons lead to the shop or close it.
		const string shortfall = "animParent/baseFlm/baseWindow/";
		Host.RegisterPrefab("Prefabs/UI/Search/IAPMonenyErrorDialog", Object("", typeof(SearchDialog)), Object(shortfall + "text", typeof(TextMeshProUGUI)),
			Wired(shortfall + "btn/BtnRBuy/btnR", "AddMoney"), Wired(shortfall + "btn/BtnYBack/btnY", "CloseAction"));
		// The summon screen (also its control, for changeUI), and its rates popup: the rarities' rates, the offer's pages
		// and the rarity's rows (copies of a hidden row, on a field that drags with its scroll bar), closed by its button.
		Host.RegisterPrefab("Prefabs/HUD/commonUi/UIGachaTop", Screen(typeof(UIGachaTopController)));
		const string rates = "animParent/data/generalPlate/", plate = rates + "Mask/plate/", tabs = "animParent/baseFlm/baseWindow/tabBtn/";
		Host.RegisterPrefab("Prefabs/HUD/commonUi/EstablishmentDialog", Object("", typeof(SearchDialog)),
			Object(rates + "textkakuritu", typeof(TextMeshProUGUI)), Object(rates + "textrea", typeof(TextMeshProUGUI)), Object(rates + "textline", typeof(TextMeshProUGUI)),
			Object(plate + "plateHead/baseSBtnRight/tabNavi", typeof(TextMeshProUGUI)), Object(plate + "plateHead/baseSBtnRight/Arrows/arrowL"),
			Object(plate + "plateHead/baseSBtnRight/Arrows/arrowR"), Object(plate + "msk/plateset/name", typeof(TextMeshProUGUI)),
			Object(plate + "msk/plateset/line", typeof(TextMeshProUGUI)), Object(plate + "msk/plateset/par", typeof(TextMeshProUGUI)),
			Object(plate + "msk/parent", typeof(DragObject)), Object(plate + "msk/parent/Notes/text", typeof(TextMeshProUGUI)),
			Object(rates + "Mask/scrollBar/scrollBarNob", typeof(DragObject)), Object(tabs + "baseSBtn/btnSColorY/tabNavi2", typeof(TextMeshProUGUI)),
			Object(tabs + "Arrows/arrowL"), Object(tabs + "Arrows/arrowR"), Wired("animParent/baseFlm/baseWindow/closeButton", "CloseAction"));
		// The search's finds, ten places on a shelf a page (an icon, a character's face, a count), the button that pages
		// on to the souls, whose dialog pages on from soul to soul.
		Host.RegisterPrefab("Prefabs/UI/Search/GetActorResultDialog", Enumerable.Range(0, 10).SelectMany(i => new[]
			{
				Object("m_Plate/" + i, typeof(Image)), Object("m_Plate/" + i + "/chara/icon", typeof(Image)), Object("m_Plate/" + i + "/text", typeof(TextMeshProUGUI)),
			}).Concat(new[]
			{
				Object("", typeof(SearchDialog)), Wired("nextButton", "ItemOverDialog"), Object("nextButton/m_textItemComent", typeof(TextMeshProUGUI)),
				Object("m_errorText", typeof(TextMeshProUGUI)).Inactive(),
			}).ToArray());
		Host.RegisterPrefab("Prefabs/UI/Search/GetActorDialog", Object("", typeof(SearchDialog)), Wired("nextButton", "GetActorDialog"));
		// The search's result, which goes once played (no timeline follows it): the canvases it puts the finds on, by index (the souls' up to 8), the
		// last one on top; a hidden place for each of ten finds, and the souls' effects whose last child shows the soul.
		Host.RegisterPrefab("Assets/ui/cutin/lootbox/SearchSub3Demo", Slots(Object("", typeof(SearchSub1Demo)).Set("m_finishAfterRemove", true).Set("m_nextDirector", null), "canvas", 9, ("m_canvasList", "", typeof(Canvas)))
			.Concat(new[] { "m_Items", "m_EventItems" }.SelectMany(items => Slots(Object(""), items, 10, (items, "", typeof(Image)))
				.Concat(Enumerable.Range(0, 10).SelectMany(i => new[] { Object(items + "/" + i).Inactive(), Object(items + "/" + i + "/item", typeof(Image)) }))))
			.Concat(new[] { "m_RareEffect", "m_MaxRareEffect", "m_EventSoul" }.SelectMany(effect => new[] { Object(effect).Inactive(), Object(effect + "/image", typeof(Image)) }))
			.ToArray());

		// The summon's cut-ins, which play as they are made; the opening's rare marks, one a box.
		Host.RegisterPrefab("Assets/ui/cutin/lootbox/LootBoxStartDemo", Object("", typeof(LootBoxStartDemo)).Set("m_playOnAwake", true));
		foreach (int boxes in new[] { 1, 10 })
			foreach (string open in new[] { "LootBoxOpen" + boxes + "Demo", "LootBoxOpen" + boxes + "DemoContinuation" })
				Host.RegisterPrefab("Assets/ui/cutin/lootbox/" + open,
					Slots(Object("", typeof(LootBoxOpenDemo)).Set("m_playOnAwake", true), "m_resultRares", boxes, ("m_resultRares", "", typeof(Image))));

		// The summon's result: a place for each of ten draws (with its new mark), the face of the one picked with its stars
		// and figures, closing and once more.
		const string result = "animParent/baseFlm/", face = result + "generalPlate/face_set/";
		Host.RegisterPrefab("Prefabs/HUD/commonUi/GachaResult", Enumerable.Range(0, 10)
			.SelectMany(i => new[] { Object(result + "generalPlate/Contents/basePlate/Plate/" + i, typeof(Image)), Object(result + "generalPlate/Contents/basePlate/Plate/" + i + "/new") })
			.Concat(Enumerable.Range(1, 5).Select(i => Object(face + "set/plate/star/star" + i))).Concat(new[]
			{
				Object("", typeof(SearchDialog)), Object(result + "btn").Set("anchoredPosition", new Vector2(0f, -300f)),
				Object(result + "btn/BtnR1").Set("anchoredPosition", new Vector2(-120f, 0f)), Object(result + "btn/BtnR10").Set("anchoredPosition", new Vector2(120f, 0f)),
				Object(result + "btn/Koban10").Set("anchoredPosition", new Vector2(120f, -60f)), Wired(result + "btn/BtnR1/btnY", "CloseAction"), Object(result + "btn/BtnR10/One_more_button", typeof(CustomButton)),
				Object(result + "btn/Koban10/One_more_money", typeof(TextMeshProUGUI)), Object(result + "btn/Koban10/icon1", typeof(Image)),
				Object(result + "text", typeof(TextMeshProUGUI)), Object(face + "set/plate/text", typeof(TextMeshProUGUI)), Object(face + "set/plate/type", typeof(Image)),
				Object(face + "set2/face/image", typeof(Image)), Object(face + "set3/plate/powerSet/countBase3/text", typeof(TextMeshProUGUI)),
				Object(face + "set3/plate/powerSet/countBase/text", typeof(TextMeshProUGUI)),
			}).ToArray());

		// The koban shop: the offers' list (the icon is the shop's prefab) and its hidden steps, the age bands' buttons.
		Host.RegisterPrefab("Prefabs/UI/Shop/BuyKobanPopup", ScrollList("m_itemList").Prepend(Object("", typeof(BuyKobanPopup))
			.Set("m_buyKobanIconPref", Host.Asset("Prefabs/UI/Shop/ShopItemIcon")).Set("_infinityScroll", Host.Ref("m_itemList/Scroll"))).Concat(new[] {
			Object("m_buyKobanConfirm", typeof(BuyKobanConfirm)).Inactive(),
			Object("m_selectAge", typeof(SelectAge)).Inactive().Set("m_ageSegumentBtns", Enum.GetValues(typeof(SelectAge.AgeSegment)).Cast<object>()
				.Select(age => new Dictionary<string, object> { ["segment"] = age, ["btn"] = Host.Ref("m_selectAge/" + age) }).ToArray()),
			Object("m_selectAge/" + SelectAge.AgeSegment.Under15, typeof(CustomButton)),
			Object("m_selectAge/" + SelectAge.AgeSegment.Between16to19, typeof(CustomButton)),
			Object("m_selectAge/" + SelectAge.AgeSegment.Over20, typeof(CustomButton)),
			Object("m_confirmAge", typeof(ConfirmAge)).Inactive(), Object("m_cantBuyBecauseAge", typeof(CantBuyBecauseAge)).Inactive() }).ToArray());

		// The story's three tabs and the briefing, each screen's manager first in its list.
		Host.RegisterPrefab("Prefabs/UI/Story/UIStoryBase", Screen().Set("m_ControllerOrManagerObj", new object[] { Host.Ref("UIStoryManager") }),
			Object("UIStoryManager", typeof(UIStoryManager)), Object("UIStoryManager/_mainStoryController", typeof(UIStoryController)),
			Object("UIStoryManager/_subStoryController", typeof(UIStoryController)),
			Object("UIStoryManager/_eventStoryController", typeof(UIStoryController)));
		// An episode's banner: while the episode is locked, its lock lies over the banner's button and takes its taps, with
		// the reason it is locked.
		Host.RegisterPrefab("Prefabs/UI/Story/UIEpisodeBunner", Object("", typeof(UIEpisodeBunner)).Set("_closeObjects", new object[] { Host.Ref("_closeObj") }),
			Object("_button", typeof(CustomButton)), Object("_closeObj", typeof(Image)),
			Object("_closeObj/_closeReasonText", typeof(TextMeshProUGUI)).Set("raycastTarget", false));
		// The briefing's icons: one per job of the enemies, one per place of the deck, each with its leader mark.
		const string briefing = "UIBriefingManager/_briefingController/_briefingView";
		Host.RegisterPrefab("Prefabs/UI/Story/UIBriefingBase", Slots(Object(briefing, typeof(UIStoryBriefing)), briefing + "/enemies", 6, ("_enemyUnitIcons", "", typeof(Image)))
			.Concat(Slots(Object(briefing), briefing + "/units", 8, ("_charaUnitIcons", "", typeof(Image)), ("_charaGeneralIconObj", "general", typeof(Image))))
			.Append(Screen().Set("m_ControllerOrManagerObj", new object[] { Host.Ref("UIBriefingManager") })).Append(Object("UIBriefingManager", typeof(UIBriefingManager)))
			.ToArray());

		// The debug view's pages: the system page, whose own text the view writes, shows the player's or the game's state
		// in seven rows; the tool page's eight rows each switch a tool.
		Host.RegisterPrefab("DebugSystemPage", DebugPage(Object("", typeof(Text), typeof(DebugTool2)), "topText", 7, false));
		Host.RegisterPrefab("DebugToolPage", DebugPage(Object("", typeof(DebugTool1)), "buttonText", 8, true));
	}

	/// <summary>
	/// A page of the debug view, which it puts on its left panel: over the page's rows, its own arrows about the
	/// text that names the page, and its head; each row a text, a tool's row also its switch (a button with its text) beside it.
	/// </summary>
	static Part[] DebugPage(Part page, string name, int rows, bool switches)
	{
		var lists = new[] { ("items", "", typeof(RectTransform)), ("texts", "text", typeof(Text)), ("buttons", "button", typeof(Button)), ("buttonTexts", "button/text", typeof(Text)) };
		return Slots(page, "items", rows, lists.Take(switches ? 4 : 2).ToArray())
			.Concat(Enumerable.Range(0, rows).Select(i => Object("items/" + i).Set("anchoredPosition", new Vector2(0f, 100f - 100f * i))))
			.Concat(Enumerable.Range(0, switches ? rows : 0).Select(i => Object("items/" + i + "/button").Set("anchoredPosition", new Vector2(100f, 0f))))
			.Concat(new[]
			{
				Object("buttonL", typeof(Button)).Set("anchoredPosition", new Vector2(-100f, 300f)), Object(name, typeof(Text)).Set("anchoredPosition", new Vector2(0f, 300f)),
				Object("buttonR", typeof(Button)).Set("anchoredPosition", new Vector2(100f, 300f)), Object("headText", typeof(Text)).Set("anchoredPosition", new Vector2(0f, 200f)),
			}).ToArray();
	}

	/// <summary>
	/// The login bonus sheet of MyPage, shown while it is checked: the plates of each size, the icon, and the icons' places
	/// for each length of the last row, which it copies from hidden templates.
	/// </summary>
	internal static IEnumerable<Part> LoginBonus(string path)
	{
		string templates = path + "/Templates/";
		return Slots(Object(path, typeof(LoginBonusController)).Inactive(), templates + "m_WhiteBG", 4, ("m_WhiteBG", "", typeof(Image)))
			.Concat(Enumerable.Range(0, 5).SelectMany(i => Enumerable.Range(0, 5).Select(j => Object(templates + "m_IconPositionTemplate/" + i + "/" + j))))
			.Concat(new[]
			{
				Object(path).Set("m_IconPositionTemplate", Enumerable.Range(0, 5).Select(i => Host.Ref(templates + "m_IconPositionTemplate/" + i)).ToArray()),
				Object(path + "/m_exitButon", typeof(CustomButton)).Set("anchoredPosition", new Vector2(220f, 420f)), Object(path + "/Templates").Inactive(),
				Object(templates + "m_TemplateIcon", typeof(Image)), Object(templates + "m_TemplateIcon/Image", typeof(Image)),
				Object(templates + "m_TemplateIcon/count/textItemComent", typeof(TextMeshProUGUI)),
				Object(templates + "m_TemplateIcon/day/textItemComent", typeof(TextMeshProUGUI)), Object(templates + "m_TemplateIcon/clear1"),
			});
	}

	/// <summary>A button whose click the Inspector wires to a method of the prefab's root.</summary>
	static Part Wired(string path, string method, object arg = null)
	{
		return Object(path, typeof(CustomButton)).OnClick("", method, arg);
	}
}
