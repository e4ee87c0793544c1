using Lambda;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The home page's other screens: blacksmith, facility, shop, gift box and news.</summary>
public static partial class Prefabs
{
	static void Shop()
	{
		// The two tabs' buttons are wired in the Inspector (plain buttons: a game type would stand in for the screen's other
		// buttons that no object of their name holds).
		Host.RegisterPrefab("Prefabs/UI/BlackSmith/UIBlackSmithBase", Screen(),
			Object("UIBlackSmithManager", typeof(UIBlackSmithManager)),
			Object("UIBlackSmithManager/CreateTab", typeof(Button)).OnClick("UIBlackSmithManager", "onClickMenuTab", true),
			Object("UIBlackSmithManager/SellTab", typeof(Button)).OnClick("UIBlackSmithManager", "onClickMenuTab", false));
		// The two facilities, each with its own view.
		Host.RegisterPrefab("Prefabs/UI/FacilityUpdate/UIFacilityUpgradeBase", Screen(), Object("FacilityManager", typeof(FacilityManager)),
			Object("FacilityManager/_marketController", typeof(FacilityUpdateController)),
			Object("FacilityManager/_riceFieldController", typeof(FacilityUpdateController)));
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
		// The gift box locks its own canvas group while gifts are received; its page buttons are copies of a prefab.
		Host.RegisterPrefab("Prefabs/UI/Gift/UIGiftBase", Screen(), Object("GiftController", typeof(GiftController), typeof(CanvasGroup))
			.Set("_giftPagerBtnPref", Host.Asset("Prefabs/UI/Gift/GiftPagerButton")));
		Host.RegisterPrefab("Prefabs/UI/News/UINewsBase", Screen(), Object("NewsController", typeof(NewsController)));
		// The sale's confirmation (bundle fallback): an icon for each of the ten pieces a sale may take.
		Host.RegisterPrefab("Assets/ui/popup/SellPopUpWindow", Slots(Object("", typeof(SellPopUpWindow)), "_multipleInfo", 10, ("_sellMultipleInfoItemIcon", "", typeof(Image))));
		Host.RegisterPrefab("Assets/ui/demo/BlacksmithDemo", Object("", typeof(BlacksmithDemo)).Set("m_playOnAwake", true));
		// The level-up cut-in (of the blacksmith, through the demos) plays its timeline as soon as it is made.
		Host.RegisterPrefab("CutIn/Prefabs/FacilityLevelUpDemo", Object("", typeof(FacilityLevelUpDemo)).Set("m_director", Host.Ref("Timeline")),
			Object("Timeline", typeof(UnityEngine.Playables.PlayableDirector)));
	}
}
