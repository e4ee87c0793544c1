using System.Collections.Generic;
using System.Linq;
using GameServer;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The hero jobs (deck edit, hero list, training, awakening, release, presents, gear, souls, dictionary).</summary>
public class HeroJobTests : GameFixture
{
	const int Frames = 100000;

	static UserGameInfo User => GameManager.getInstance.user;

	/// <summary>A player whose prologue is done, logged in as the title does, on the my page's shared icons.</summary>
	public HeroJobTests()
	{
		KnownPlayer((int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished);
		// The managers the Logo and Front scenes start.
		GameController.Initialize();
		LoadManager.Initialize();
		UIResourceStorage.Initialize();
		IAPManager.createIAPManager();
		new GameObject("DialogManager", typeof(DialogManager));
		GameManager.getInstance.initGame();
		Assert.True(Run(InitialAPIs.call(true)));
		Assert.True(Run(UIResourceStorage.getInstance().firstLoad()));
	}

	static T Button<T>(Component popup, string name) where T : Component
	{
		return popup.GetComponentsInChildren<T>(true).Single(b => b.name == name);
	}

	[Fact]
	public void DeckEditSwapsAHeroIntoSquadZeroAndTheLeaderDialogSetsTheLeader()
	{
		long spare = GetHeroes(server.Player.Heroes[0].HeroID).Single();
		SquadInfo squad = User.userSquadInfo.squads[0];

		// As UIUnitEditController.onClickDecide: the picked slot takes the list hero, then squad 0 goes to the server.
		long replaced = squad.heros[1];
		squad.heros[1] = spare;
		Assert.True(Run(APICall.EditDeck(null, 0)));

		Assert.Equal(spare, server.Player.Decks[0].DeckHeroInfos[1].UserHeroID);
		Assert.NotSame(squad, User.userSquadInfo.squads[0]);
		squad = User.userSquadInfo.squads[0];
		Assert.Equal(spare, squad.heros[1]);
		Assert.DoesNotContain(replaced, squad.heros);

		var canvas = new GameObject("UIFrontCanvas");
		GeneralSetDialog dialog = GeneralSetDialog.create(canvas.transform);
		dialog.SetInit(2, squad.heros[2], 0);
		bool applied = false;
		dialog.SetApplyCallBack(() => applied = true);
		Host.Run(5);
		Button<CustomButton>(dialog, "_applyButton").onClick.Invoke();
		Assert.True(Host.RunUntil(() => applied, Frames));
		Assert.Equal(2, User.userSquadInfo.squads[0].generalIndex);
		Assert.Equal(squad.heros[2], User.userSquadInfo.squads[0].getGeneralHeroInfo().guid);
	}

	static UserEquipCharacterInfo Pick(HeroInfo hero)
	{
		return new UserEquipCharacterInfo { guid = hero.guid, characterId = hero.id };
	}

	[Fact]
	public void HeroInfoLocksTheHeroAndMakesItTheFavourite()
	{
		HeroInfo hero = User.userHeroInfo.heros[1];
		UIHeroInfoView view = UIHeroInfoView.create(new GameObject("UIFrontCanvas").transform, Vector3.zero);
		view.initialize(Pick(hero), 0, () => { });
		Host.Run(5);

		Button<CustomButton>(view, "_lockButton_OFF").onClick.Invoke();
		Button<CustomButton>(view, "_favoriteButton").onClick.Invoke();
		Assert.True(Host.RunUntil(() => server.Received.Any(r => r.Kind == "UpdateProfil"), Frames));
		Button<CustomButton>(view, "_closeBtn").onClick.Invoke();
		Assert.True(Host.RunUntil(() => view == null, Frames));
		Assert.True(Run(APICall.GetUserHeroList(null)));
		Assert.True(Run(APICall.GetUserData(null)));

		Assert.True(User.userHeroInfo.getHero(hero.guid).isProtect);
		Assert.Equal(hero.guid, User.userHeroInfo.favoriteCharaId);
	}

	/// <summary>The player gets more heroes on the server (as from a gacha); the hero list is loaded again.</summary>
	List<long> GetHeroes(params int[] heroIds)
	{
		var added = heroIds.Select((id, i) => new UserHero { UserHeroID = 900000 + server.Player.Heroes.Count + i, HeroID = id }).ToList();
		server.Player.Heroes.AddRange(added);
		Assert.True(Run(APICall.GetUserHeroList(null)));
		return added.Select(h => h.UserHeroID).ToList();
	}

	[Fact]
	public void TrainingConsumesTheMaterialHeroesAndTheRefreshedListShowsTheLevelUp()
	{
		HeroInfo hero = User.userHeroInfo.heros[0];
		List<long> materials = GetHeroes(server.Player.Heroes[1].HeroID, server.Player.Heroes[2].HeroID);
		APIResult result = null;

		Assert.True(Run(APICall.GrowHeroStatus(r => result = r, hero.guid, materials)));

		Assert.False(result.isError);
		Assert.Equal(1, ((GrowHeroStatusRcvMessage)result.ResultMessage).Result.SuccessRank);
		// 3,000 and 6,000 exp take Lv.1 past Lv.10, the cap before awakening.
		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(hero.guid).level == 10, Frames));
		Assert.All(materials, id => Assert.Null(User.userHeroInfo.getHero(id)));
	}

	[Fact]
	public void AwakeningDialogSpendsTheSameCharacterAndRaisesTheEvolveCount()
	{
		HeroInfo hero = User.userHeroInfo.heros[0];
		long material = GetHeroes(server.Player.Heroes[0].HeroID).Single();
		UIHeroAwakingDialog dialog = UIHeroAwakingDialog.create(new GameObject("UIFrontCanvas").transform, Vector3.zero);
		dialog.initialize(Pick(hero), Pick(User.userHeroInfo.getHero(material)), () => { });
		Host.Run(5);

		Button<CustomButton>(dialog, "_revolutionBtn").onClick.Invoke();

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<UIHeroAwakingSuccessDialog>() != null, Frames));
		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(hero.guid).evolveCount == hero.evolveCount + 1, Frames));
		Assert.Null(User.userHeroInfo.getHero(material));
	}

	[Fact]
	public void ReleaseDialogAsksForARareHeroRemovesItAndTakesTheMoneyFromTheReply()
	{
		long spare = GetHeroes(server.Player.Heroes[0].HeroID).Single();
		UIHeroSingleReleaceDialog dialog = UIHeroSingleReleaceDialog.create(new GameObject("UIFrontCanvas").transform, Vector3.zero);
		bool released = false;
		dialog.initialize(Pick(User.userHeroInfo.getHero(spare)), 800, () => released = true);
		Host.Run(5);
		// The server credits the sale; the reply's user data brings the new total.
		server.Player.Money = User.money + 800;

		Assert.True(User.userHeroInfo.getHero(spare).rarity >= 3);

		Button<CustomButton>(dialog, "_releaseBtn").onClick.Invoke();
		DialogCommon confirm = Object.FindObjectOfType<DialogCommon>();
		confirm.btn3.onClick.Invoke();
		DialogCommon done = null;
		Assert.True(Host.RunUntil(() => (done = Object.FindObjectsOfType<DialogCommon>().FirstOrDefault(d => d != confirm)) != null, Frames));
		Host.Run(30);
		done.btn2.onClick.Invoke();

		Assert.True(Host.RunUntil(() => released, Frames));
		Assert.Equal(server.Player.Money, User.money);
		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(spare) == null, Frames));
	}

	[Fact]
	public void PresentRaisesTheKizunaAndTheReplySetsTheItemCount()
	{
		HeroInfo hero = User.userHeroInfo.heros[0];
		ItemInfo gift = User.userItemInfo.itemList.First(i => i.itemCategory == ITEMCATEGORY.SPECIALITY);
		int had = gift.num;

		Assert.True(Run(APICall.SendHeroPresent(null, hero.characterID, new Dictionary<long, int> { { gift.userItemId, 3 } })));

		Assert.True(hero.friendshipExp > 0);
		Assert.Equal(had - 3, User.userItemInfo.itemList.Single(i => i.userItemId == gift.userItemId).num);
	}

	[Fact]
	public void GearIsEquippedAndTakenOffAgainAsTheRefreshedListShows()
	{
		HeroInfo hero = User.userHeroInfo.heros[0];
		EquipItemInfo weapon = User.userItemInfo.equipWeaponList.First();

		Assert.True(Run(APICall.EquipItem(null, hero.guid, weapon.guid, true)));
		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(hero.guid).equipWeaponID == weapon.guid, Frames));

		// As UIEquipmentSelect's removal cell: the piece worn now is sent with false.
		Assert.True(Run(APICall.EquipItem(null, hero.guid, weapon.guid, false)));
		Assert.True(Host.RunUntil(() => User.userHeroInfo.getHero(hero.guid).equipWeaponID == 0, Frames));
	}

	/// <summary>A list screen made from its prefab, as the hero and menu screens hold it; its icons after the first frames.</summary>
	static List<T> Icons<T>(MonoBehaviour screen) where T : UIBaseInfo
	{
		Host.Run(5);
		return screen.GetComponentsInChildren<T>(true).Where(i => i.gameObject.activeInHierarchy).ToList();
	}

	[Fact]
	public void SoulListShowsOnlyHeldSoulsRarestFirst()
	{
		server.Player.Souls.Clear();
		server.Player.Souls.AddRange(new[]
		{
			new UserSoul { HeroID = "300000001", Num = 2 }, new UserSoul { HeroID = "500000005", Num = 1 },
			new UserSoul { HeroID = "400000003", Num = 0 }, new UserSoul { HeroID = "400000004", Num = 7 },
		});
		Assert.True(Run(APICall.GetUserHeroSoulList(null)));

		var list = Object.Instantiate(Resources.Load<UISoulListController>("Prefabs/UI/Hero/UISoulListController"));

		var shown = Icons<UISoulIcon>(list).Select(i => ((UserEquipCharacterInfo)i.soulData).characterId);
		Assert.Equal(new[] { "500000005", "400000004", "300000001" }, shown);
	}

	[Fact]
	public void DictionaryEntryStateComesFromTheHeroSummary()
	{
		server.Player.Summaries.RemoveAll(s => s.HeroID == "500000005");
		server.Player.Summaries.Add(new HeroSummary { HeroID = "500000006", HeroStatus = 1 });
		server.Player.Summaries.Single(s => s.HeroID == "300000001").HeroStatus = 3;
		Assert.True(Run(APICall.GetHeroSummary(null)));

		var dictionary = Object.Instantiate(Resources.Load<UIMenuCharaDictionaryController>("Prefabs/UI/Menu/UIMenuCharaDictionaryController"));

		var icons = Icons<UICharaDictionaryIcon>(dictionary).ToDictionary(i => ((DictionaryCharacterInfo)i.charaData).characterID);
		Assert.Equal(6, icons.Count);
		Assert.Equal(UIMenuCharaDictionaryController.CHARASTATE.AWAKEN, ((DictionaryCharacterInfo)icons["300000001"].charaData).charaState);
		Assert.Equal(UIMenuCharaDictionaryController.CHARASTATE.COMMANDER, ((DictionaryCharacterInfo)icons["300000002"].charaData).charaState);
		Assert.Equal(UIMenuCharaDictionaryController.CHARASTATE.UNK, ((DictionaryCharacterInfo)icons["500000005"].charaData).charaState);
		Assert.True(icons["500000006"].selectSoulFrameObj.activeSelf);
		Assert.False(icons["500000006"].charaTypeObj.activeSelf);
		Assert.True(icons["300000002"].charaTypeObj.activeSelf);
	}
}
