using System.Linq;
using GameServer;
using Lambda;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The hero jobs, from the home page's warrior button: deck edit and leader, hero info, training, awakening, release,
/// presents, gear and souls. The server's player has eight heroes in deck 0 and a second copy of the first two outside it.
/// </summary>
public class HeroJobTests : ScreenJobTests
{
	void OpenHeroes()
	{
		StartAtMyPage();
		Tap("_warriorButton");
	}

	readonly UserHero[] heroes;
	// The copies of heroes 0 and 1, outside the deck.
	readonly long Spare, Spare2;

	public HeroJobTests()
	{
		heroes = server.Player.Heroes.ToArray();
		Spare = heroes[8].UserHeroID;
		Spare2 = heroes[9].UserHeroID;
	}

	UserHero Hero(int i) => heroes[i];

	/// <summary>Taps a hero's icon in the list of the shown screen of that type.</summary>
	static void TapHero<TScreen>(long guid) where TScreen : UnityEngine.Component
	{
		UIHeroIcon icon = null;
		Assert.True(Host.RunUntil(() => (icon = Object.FindObjectsOfType<TScreen>().SelectMany(s => s.GetComponentsInChildren<UIHeroIcon>())
			.FirstOrDefault(i => ((UserEquipCharacterInfo)i.heroInfoDara)?.guid == guid)) != null, Frames));
		Tap(icon.button);
	}

	void OpenInfo(long guid)
	{
		OpenHeroes();
		TapHero<UIHeroListController>(guid);
		Tap("_charaInfomationButton");
	}

	[Fact]
	public void DeckEditSwapsInASpareHeroAndTheLeaderDialogSetsTheLeader()
	{
		OpenHeroes();
		Tap("_editTabBtn");
		UIEditUnitIcon Slot(int i) => Shown<UIEditUnitIcon>(s => s.data == User.userSquadInfo.squads[0].heros[i]);

		UIEditCharaIcon Icon(long guid) => Shown<UIEditCharaIcon>(c => ((UserEquipCharacterInfo)c.data).guid == guid);

		// The copy of the first place's hero is masked for the second place: its mask takes the tap, as it does in Unity.
		Tap(Slot(1).button);
		Settle();
		Assert.StartsWith("_button is not clicked: the tap lands on", Program.Click(Icon(Spare).button));
		Settle();
		Assert.DoesNotContain("EditDeck", Kinds());
		Tap(Icon(Spare2).button);
		Assert.True(Host.RunUntil(() => server.Player.Decks[0].DeckHeroInfos[1].UserHeroID == Spare2, Frames));
		Assert.Equal(Spare2, User.userSquadInfo.squads[0].heros[1]);
		Assert.Equal(Hero(0).UserHeroID, User.userSquadInfo.squads[0].heros[0]);

		Tap("_generalSettingButton");
		Tap(Slot(2).button);
		Shows("_heroNameText", "黒田 鉄之助");
		Tap("_applyButton");
		Assert.True(Host.RunUntil(() => server.Player.Decks[0].LeaderIndex == 2, Frames));
		Shows("_ougiName", "鼓舞");
	}

	[Fact]
	public void HeroInfoLocksTheHeroAndMakesItTheFavourite()
	{
		// 29 more of the third hero, rarer, come first in the list: the spare copy of the first hero is the 39th, in the last
		// row, which shows once the list is dragged up.
		server.Player.Heroes.AddRange(Enumerable.Range(0, 29).Select(i => new UserHero { UserHeroID = 2000000000 + i, HeroID = Hero(2).HeroID }));
		UserHero hero = Hero(8);
		OpenHeroes();
		DragListUp();
		TapHero<UIHeroListController>(hero.UserHeroID);
		Tap("_charaInfomationButton");
		Shows("_charaName", "赤松 一馬");

		Tap("_lockButton_OFF");
		Tap("_favoriteButton");
		Answer("お気に入りを変更しました");
		Tap("_closeBtn");

		Assert.True(Host.RunUntil(() => hero.IsProtected && server.Player.FaviorHeroID == hero.UserHeroID, Frames));
		Assert.NotEmpty(Texts("_lockButton_on"));
	}

	[Fact]
	public void TrainingSpendsTheTrainerAndTheHeroReachesTheLevelItsPreviewShowed()
	{
		UserHero hero = Hero(2);
		OpenHeroes();
		TapHero<UIHeroListController>(hero.UserHeroID);
		Tap("_trainingButton");
		TapHero<UIHeroTraining>(Spare);
		string after = Texts("_afterLv").Single();
		Tap("_trainingBtn");
		Tap("_trainingBtn");
		Answer("★★★以上の武将が含まれています。強化してよろしいですか？");
		Shown<UIHeroTrainingSuccess>();
		Tap("_closeBtn");

		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(Spare) == null, Frames));
		Assert.Equal(after, "Lv." + User.userHeroInfo.getHero(hero.UserHeroID).level);
		Assert.Equal(after, "Lv." + hero.Level);
	}

	[Fact]
	public void AwakeningSpendsASecondCopyAndRaisesTheEvolveCount()
	{
		OpenInfo(Hero(0).UserHeroID);
		Tap("_evolveButton");
		TapHero<UIHeroAwaking>(Spare);
		Tap("_awakeingButton");
		Tap("_revolutionBtn");

		Shown<UIHeroAwakingSuccessDialog>();
		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(Hero(0).UserHeroID).evolveCount == 1, Frames));
		Assert.Null(User.userHeroInfo.getHero(Spare));
	}

	[Fact]
	public void ReleaseOfARareHeroAsksFirstAndCreditsTheSaleShown()
	{
		OpenInfo(Spare2);
		int money = User.money;
		Tap("_releaseButton");
		Shows("_sumMoney", "2,500");

		Tap("_releaseBtn");
		Answer("★★★以上の武将が含まれています。売却してよろしいですか？");
		Answer("売却しました");

		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(Spare2) == null, Frames));
		Assert.Equal(money + 2500, User.money);
		Assert.DoesNotContain(server.Player.Heroes, h => h.UserHeroID == Spare2);
	}

	[Fact]
	public void BulkReleaseTakesOnlyTheHeroesOutsideTheDeck()
	{
		OpenHeroes();
		UIHeroIcon Icon(long guid) => Shown<UIHeroIcon>(i => ((UserEquipCharacterInfo)i.heroInfoDara)?.guid == guid);
		Tap("_multipleSelectBtn");

		// The deck's heroes are masked in the selection: the mask takes the tap.
		Settle();
		Assert.StartsWith("_button is not clicked: the tap lands on", Program.Click(Icon(Hero(2).UserHeroID).button));
		Tap(Icon(Spare2).button);
		Shows("_sumMoneyText", "2,500");
		Tap("_releaceBulkBtn");
		Tap("_releaseBtn");
		Answer("★★★以上の武将が含まれています。売却してよろしいですか？");
		Answer("売却しました");

		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(Spare2) == null, Frames));
		Assert.Equal(new[] { Spare2 }, heroes.Select(h => h.UserHeroID).Except(server.Player.Heroes.Select(h => h.UserHeroID)));
	}

	[Fact]
	public void PresentOfTwoSpecialitiesRaisesTheKizunaAndSpendsThem()
	{
		OpenInfo(Hero(0).UserHeroID);
		ItemInfo gift = User.userItemInfo.itemList.First(i => i.itemCategory == ITEMCATEGORY.SPECIALITY);
		int had = gift.num;
		Tap("_friendshipUpgradeButton");
		Tap(Shown<UISpecialityIcon>(i => ((EquipMaterialInfo)i.itemData)?.id.ToString() == gift.itemId).GetComponentInChildren<CustomButton>());
		Tap("_plusButton");
		Tap("_plusButton");
		Tap("_closeButton");
		// m_item: the tea set gives 30 a piece to a hero of its area (m_hero area_id 3); 60 passes kizuna level 1's 50.
		Shows("_afterFriendshipLevel", "絆Lv.2");
		Tap("_concededBtn");
		Tap("_presentBtn");

		// The server gives what the preview showed: level 2, 10 of its 100 in.
		Shown<UIHeroConcededSuccess>();
		Shows("_afterLevel", "絆Lv.2");
		Shows("_nowExp", "10");
		Assert.True(Host.RunUntil(() => User.userItemInfo.getUserItemInfo(gift.itemId).num == had - 2, Frames));
		HeroSummary summary = server.Player.Summaries.Single(s => s.HeroID == Hero(0).HeroID.ToString());
		Assert.Equal((2, 10), (summary.KizunaLevel, summary.KizunaEXP));
	}

	[Fact]
	public void GearChosenInTheWeaponSlotIsEquipped()
	{
		OpenInfo(Hero(0).UserHeroID);
		EquipItemInfo weapon = User.userItemInfo.equipWeaponList.First();
		EquipItemInfo accessory = User.userItemInfo.equipmentList.First(e => e.equipmentType == EQUIPMENTCATEGORY.ACCESSORY);
		CustomButton Icon(EquipItemInfo gear) => Shown<UIEquipmentIcon>(i => (i.equipmentData as EquipItemInfo)?.guid == gear.guid).GetComponentInChildren<CustomButton>();
		Tap("_weaponButton");
		// An accessory is masked in the weapon slot's list: its mask takes the tap.
		Settle();
		Assert.StartsWith("_button is not clicked: the tap lands on", Program.Click(Icon(accessory)));
		Tap(Icon(weapon));
		Tap("_decideBtn");
		Tap("_decideBtn");
		Answer("装備を変更しました");

		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(Hero(0).UserHeroID).equipWeaponID == weapon.guid, Frames));
		Assert.Contains(weapon.guid, Hero(0).UserEquipmentIDs);

		// The list's removal cell takes it off: the header stays locked while the request is out.
		Tap("_weaponButton");
		Tap(Shown<UIEquipmentIcon>(i => (i.equipmentData as EquipItemInfo)?.guid == -1).GetComponentInChildren<CustomButton>());
		Answer("装備をはずします。よろしいですか");
		Assert.False(GameManager.getInstance.UI.uiCommonHeader.GetComponent<CanvasGroup>().interactable);
		Answer("装備を変更しました");
		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(Hero(0).UserHeroID).equipWeaponID == 0, Frames));
		Assert.DoesNotContain(weapon.guid, Hero(0).UserEquipmentIDs);
	}

	[Fact]
	public void SoulTabListsTheHeldSoulsRarestFirst()
	{
		server.Player.Souls.Clear();
		server.Player.Souls.AddRange(new[]
		{
			new UserSoul { HeroID = "300000001", Num = 2 }, new UserSoul { HeroID = "500000005", Num = 1 },
			new UserSoul { HeroID = "400000003", Num = 0 }, new UserSoul { HeroID = "400000004", Num = 7 },
		});
		OpenHeroes();

		Tap("_soulTabBtn");

		var shown = Shown<UISoulListController>().GetComponentsInChildren<UISoulIcon>().Select(i => ((UserEquipCharacterInfo)i.soulData).characterId);
		Assert.Equal(new[] { "500000005", "400000004", "300000001" }, shown);
	}
}
