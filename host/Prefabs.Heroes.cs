using System.Linq;
using Lambda;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The hero screens: the list, soul and deck tabs and their dialogs.</summary>
public static partial class Prefabs
{
	static void Heroes()
	{
		// Each controller sits under its window, so that changing the tab hides the others.
		Host.RegisterPrefab("Prefabs/UI/Hero/UIHeroBase", new[] { Screen().Set("m_ControllerOrManagerObj", new object[] { Host.Ref("UIHeroManager") }),
			Object("UIHeroManager", typeof(UIHeroManager)),
			Object("UIHeroManager/_heroListWindow/_heroListController", typeof(UIHeroListController)),
			Object("UIHeroManager/_soulListWindow/_soulListController", typeof(UISoulListController)),
			Object("UIHeroManager/_unitEditWindow/_unitEditController", typeof(UIUnitEditController)) }
			// The deck's eight places, each with the frame that shows while the leader is chosen.
			.Concat(Slots(Object("UIHeroManager/_unitEditWindow/_unitEditController/_unitEditView", typeof(UIUnitEditView)),
				"UIHeroManager/_unitEditWindow/_unitEditController/_unitEditView/Slots", 8,
				("_sortieCharaList", "", typeof(UIEditUnitIcon)), ("_generalSelectFrames", "GeneralFrame", typeof(Transform)))).ToArray());
		Host.RegisterPrefab("Prefabs/UI/Hero/EditCharaIcon", Object("", typeof(UIEditCharaIcon)));
		// The gear list's icon (its list asks the prefab for the icon's base class).
		Host.RegisterPrefab("Prefabs/UI/UIItem/EquipmentIcon", Object("", typeof(UIEquipmentIcon)));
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
