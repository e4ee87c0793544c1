using System.Linq;
using Lambda;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The hero screens: the list, soul and deck tabs and their dialogs.</summary>
public static partial class Prefabs
{
	/// <summary>
	/// The view with its list of icons in the upper part of its screen, above the screen's buttons: the list's rows of icons
	/// side by side go down from there (the list scrolls its rows within the list's place).
	/// </summary>
	static Part[] IconList(Part view, string path)
	{
		view.Set("_infiniteScroll", Host.Ref(path + "/List/Scroll")).Set("_itemControllerLimited", Host.Ref(path + "/List/Scroll")).Set("_scrollRect", Host.Ref(path + "/List"));
		return ScrollList(path + "/List").Prepend(view).ToArray();
	}

	static void Heroes()
	{
		// Each controller sits under its window, so that changing the tab hides the others.
		const string list = "UIHeroManager/_heroListWindow/_heroListController/_heroListView", souls = "UIHeroManager/_soulListWindow/_soulListController/_soulListView",
			edit = "UIHeroManager/_unitEditWindow/_unitEditController/_unitEditView";
		Part editView = Object(edit, typeof(UIUnitEditView));
		Host.RegisterPrefab("Prefabs/UI/Hero/UIHeroBase", new[] { Screen().Set("m_ControllerOrManagerObj", new object[] { Host.Ref("UIHeroManager") }),
			Object("UIHeroManager", typeof(UIHeroManager)),
			Object("UIHeroManager/_heroListWindow/_heroListController", typeof(UIHeroListController)),
			Object("UIHeroManager/_soulListWindow/_soulListController", typeof(UISoulListController)),
			Object("UIHeroManager/_unitEditWindow/_unitEditController", typeof(UIUnitEditController)) }
			.Concat(IconList(Object(list, typeof(UIHeroListView)), list)).Concat(IconList(Object(souls, typeof(UISoulListView)), souls)).Concat(IconList(editView, edit))
			// The deck's eight places, each with the frame that shows while the leader is chosen.
			.Concat(Slots(editView, edit + "/Slots", 8, ("_sortieCharaList", "", typeof(UIEditUnitIcon)), ("_generalSelectFrames", "GeneralFrame", typeof(Transform))).Skip(1))
			.ToArray());
		// The training's, awakening's and gear's lists of icons.
		Host.RegisterPrefab("Prefabs/UI/Hero/HeroTraining", IconList(Object("", typeof(UIHeroTraining)), ""));
		Host.RegisterPrefab("Prefabs/UI/Hero/HeroAwaking", IconList(Object("", typeof(UIHeroAwaking)), ""));
		Host.RegisterPrefab("Prefabs/UI/Hero/EquipmentSelect", IconList(Object("", typeof(UIEquipmentSelect)), ""));
		// The icons of the lists: the mask that greys out a hero or a piece of gear that cannot be picked lies over the
		// icon's button and takes its taps while it shows.
		Host.RegisterPrefab("Prefabs/UI/Hero/UIHeroIcon", Object("", typeof(UIHeroIcon)), Object("_button", typeof(CustomButton)), Object("_maskObj", typeof(Image)).Inactive());
		Host.RegisterPrefab("Prefabs/UI/Hero/EditCharaIcon", Object("", typeof(UIEditCharaIcon)), Object("_button", typeof(CustomButton)), Object("_mask", typeof(Image)).Inactive());
		// The gear list's icon (its list asks the prefab for the icon's base class).
		Host.RegisterPrefab("Prefabs/UI/UIItem/EquipmentIcon", Object("", typeof(UIEquipmentIcon)), Object("_button", typeof(CustomButton)), Object("_mask", typeof(Image)).Inactive());
		// The training and present demos (from the bundles' fallback) play as soon as they are made.
		Host.RegisterPrefab("Assets/ui/cutin/synthesis/SynthesisDemo", Object("", typeof(SynthesisDemo)).Set("m_playOnAwake", true));
		Host.RegisterPrefab("Assets/ui/cutin/present/PresentDemo", Object("", typeof(PresentDemo)).Set("m_playOnAwake", true));
		// The training dialog hides itself through its own canvas group while the demo plays; one icon per trainer.
		Host.RegisterPrefab("Prefabs/UI/Hero/HeroTrainingDialog", Slots(Object("", typeof(UIHeroTrainingDialog), typeof(CanvasGroup)), "Trainers", 10, ("_trainerList", "", typeof(Image))));
		// Ten slots of chosen gifts: each shown with its icon, count and the mark of the hero's region.
		Host.RegisterPrefab("Prefabs/UI/Hero/HeroConcededDialog", Slots(Object("", typeof(UIHeroConcededDialog), typeof(CanvasGroup)), "Items", 10,
			("_selectedItemObjList", "", typeof(Transform)), ("_selectedItemImageList", "Icon", typeof(Image)),
			("_selectedItemCountList", "Count", typeof(TextMeshProUGUI)), ("_selectedItemBonusMark", "Bonus", typeof(Transform))));
	}
}
