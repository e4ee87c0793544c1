using System.Linq;
using Lambda;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The home page's other screens: blacksmith, facility, shop, gift box and news.</summary>
public static partial class Prefabs
{
	/// <summary>A facility's controller, at its place on the screen, and its view's two button sets, each with its button (and
	/// label) and its figures.</summary>
	static Part[] FacilityView(string controller, float y)
	{
		string view = controller + "/_contentsView/";
		Part Figure(string path) => Object(view + path, typeof(TextMeshProUGUI)).Set("raycastTarget", false);
		return new[]
		{
			Object(controller, typeof(FacilityUpdateController)).Set("anchoredPosition", new Vector2(0f, y)), Object(controller + "/_contentsView", typeof(ContentsView)),
			Figure("_executionSet/_needZeniText"), Figure("_executionSet/_needFoodText"), Figure("_executionSet/_completionTimeText"),
			Object(view + "_executionSet/_executionBtn", typeof(CustomButton)), Object(view + "_executionSet/_executionBtn/_executionText", typeof(TextMeshProUGUI)),
			Figure("_duringExecutionSet/_amountTimeText"), Figure("_duringExecutionSet/_needKobanText"),
			Object(view + "_duringExecutionSet/_completeProductionBtn", typeof(CustomButton)),
			Object(view + "_duringExecutionSet/_completeProductionBtn/_completeProfuctionText", typeof(TextMeshProUGUI)),
		};
	}

	/// <summary>A material plate of the blacksmith's create tab, at its place on the screen (clear of the tabs), with its
	/// buttons, and for a plate the blacksmith's level unlocks, its label, which lies over the buttons while it shows.</summary>
	static Part[] MaterialPlate(string plate, float y, string release = null)
	{
		string path = "UIBlackSmithManager/_createEquipItemTab/" + plate + "/";
		var parts = new[]
		{
			Object(path.TrimEnd('/'), typeof(SyntheticMaterialController)).Set("anchoredPosition", new Vector2(0f, y)),
			Object(path + "_plusBtn", typeof(CustomButton)), Object(path + "_minusBtn", typeof(CustomButton)),
		};
		return release == null ? parts : parts.Concat(new[]
		{
			Object(path + release + "ReleaceObj", typeof(Image)),
			Object(path + release + "ReleaceObj/" + release + "ReleaceText", typeof(TextMeshProUGUI)).Set("raycastTarget", false),
		}).ToArray();
	}

	static void Shop()
	{
		// The two tabs' buttons are wired in the Inspector (plain buttons: a game type would stand in for the screen's other
		// buttons that no object of their name holds).
		Host.RegisterPrefab("Prefabs/UI/BlackSmith/UIBlackSmithBase", new[]
		{
			Screen(), Object("UIBlackSmithManager", typeof(UIBlackSmithManager)),
			Object("UIBlackSmithManager/CreateTab", typeof(Button)).OnClick("UIBlackSmithManager", "onClickMenuTab", true),
			Object("UIBlackSmithManager/SellTab", typeof(Button)).OnClick("UIBlackSmithManager", "onClickMenuTab", false),
			Object("UIBlackSmithManager/_createEquipItemTab", typeof(BlackSmithEquipItemCreateManager)),
		}.Concat(MaterialPlate("_plate1", 300f)).Concat(MaterialPlate("_plate2", 150f, "_reishi")).Concat(MaterialPlate("_plate3", -150f, "_reiju")).ToArray());
		// The two facilities, one above the other, each with its own view, whose button sets (an upgrade's start, and the finish
		// of one under way) hold their button and their figures.
		Host.RegisterPrefab("Prefabs/UI/FacilityUpdate/UIFacilityUpgradeBase", new[] { Screen(), Object("FacilityManager", typeof(FacilityManager)) }
			.Concat(FacilityView("FacilityManager/_marketController", 150f)).Concat(FacilityView("FacilityManager/_riceFieldController", -150f)).ToArray());
		// The finished upgrade shows the product's icon, found by the facility's id (1 market, 2 rice field): art, left blank.
		Host.RegisterPrefab("Prefabs/UI/FacilityUpdate/FacilityUpdateCompletionDialog",
			Object("", typeof(FacilityUpdateCompletionDialog)).Set("m_productsImage", new object[3]));
		Host.RegisterPrefab("Prefabs/UI/Shop/UIShopBase", Screen().Set("m_ControllerOrManagerObj", new object[] { Host.Ref("UIShopManager") }),
			Object("UIShopManager", typeof(UIShopManager)),
			// The tabs' buttons, wired in the Inspector to the tab's number (the last opens the header's koban purchase).
			Object("UIShopManager/EventTab", typeof(Button)).OnClick("UIShopManager", "changeTab", 0),
			Object("UIShopManager/ZeniTab", typeof(Button)).OnClick("UIShopManager", "changeTab", 1),
			Object("UIShopManager/KobanTab", typeof(Button)).OnClick("UIShopManager", "changeTab", 2),
			Object("UIShopManager/KobanBuyTab", typeof(Button)).OnClick("UIShopManager", "changeTab", 3));
		// The purchase popup makes its own copy of the item's icon prefab.
		Host.RegisterPrefab("Prefabs/UI/Shop/ShopPopUpWindow",
			Object("", typeof(ShopPopUpWindow)).Set("_shopItemIconPref", Host.Asset("Prefabs/UI/Shop/ShopItemIcon")));
		// The gift box locks its own canvas group while gifts are received; its page buttons are copies of a prefab; the bulk
		// receipt's button and the note that there is nothing to receive show and hide with their frames; its list of the
		// page's gifts, a gift a row, in the upper part of the screen.
		Host.RegisterPrefab("Prefabs/UI/Gift/UIGiftBase", new[] { Screen(), Object("GiftController", typeof(GiftController), typeof(CanvasGroup))
			.Set("_giftPagerBtnPref", Host.Asset("Prefabs/UI/Gift/GiftPagerButton")).Set("_infinityScroll", Host.Ref("GiftController/List/Scroll")),
			Object("GiftController/_packageRcvBtnObj/_packageRcvBtn", typeof(CustomButton)),
			Object("GiftController/_packageRcvBtnObj/_packageRcvBtn/_packageRcvBtnText", typeof(TextMeshProUGUI)),
			Object("GiftController/_noGiftMessageObj/_noGiftMessageText", typeof(TextMeshProUGUI)).Set("raycastTarget", false) }
			.Concat(ScrollList("GiftController/List")).ToArray());
		Host.RegisterPrefab("Prefabs/UI/News/UINewsBase", Screen(), Object("NewsController", typeof(NewsController)));
		// The sale's confirmation (bundle fallback): an icon for each of the ten pieces a sale may take.
		Host.RegisterPrefab("Assets/ui/popup/SellPopUpWindow", Slots(Object("", typeof(SellPopUpWindow)), "_multipleInfo", 10, ("_sellMultipleInfoItemIcon", "", typeof(Image))));
		Host.RegisterPrefab("Assets/ui/demo/BlacksmithDemo", Object("", typeof(BlacksmithDemo)).Set("m_playOnAwake", true));
		// The level-up cut-in (of the blacksmith, through the demos) plays its timeline as soon as it is made.
		Host.RegisterPrefab("CutIn/Prefabs/FacilityLevelUpDemo", Object("", typeof(FacilityLevelUpDemo)).Set("m_director", Host.Ref("Timeline")),
			Object("Timeline", typeof(UnityEngine.Playables.PlayableDirector)));
	}
}
