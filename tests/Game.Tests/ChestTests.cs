/*
 * Drives the chest system end to end through the game's UI commands and checks the ChestManager,
 * GameProgress and CardManager singletons afterwards. Most tests start from Boot. Boot reuses
 * LevelTests.Boot to unlock levels, then hands in won chests with WonChest, then does a
 * store-and-back round trip. The persistence tests keep the first session's DataPath and open a
 * second Play on it, so the second block sees only what the first left on disk. Most tests finish
 * by requiring EngineLoop.ExceptionCount to be zero.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChestTests
{
	/// <summary>
	/// An expression-bodied property, so it reads ChestManager.self on every access; after a new
	/// Play it points at that session's pile. An emptied slot reads as null.
	/// </summary>
	static Chest[] Pile => ChestManager.self.chestPile;

	/// <summary>Boots with levels 0..last unlocked and the given chests won (through the game's code); going to the
	/// store and back to the story redraws the pile.</summary>
	static Play Boot(int last, params Chest.Type[] won)
	{
		// LevelTests.Boot runs start-up, unlocks levels 0..last and leaves exactly one gem, which
		// the gem-cost checks below depend on.
		Play p = LevelTests.Boot(last);
		foreach (Chest.Type t in won)
		{
			// Chests are handed in order, so the first type lands in slot 0, the second in slot 1,
			// and so on while free slots remain.
			ChestManager.self.WonChest(t);
		}
		return p.Do("click BtnStore", "click BtnStory");
	}

	/// <summary>
	/// int.Parse throws on empty or non-numeric label text, which fails the test rather than
	/// comparing a wrong number.
	/// </summary>
	static int Number(string name) => int.Parse(Play.Text(name));

	[Fact]
	public void PileChestUnlocksOneAtATimeAndOpensForGemsOrWhenItsTimeIsUp()
	{
		string data;
		int gold, gems;
		// Wood lands in slot 0 and Silver in slot 1, with one gem in the wallet.
		using (Play p = Boot(0, Chest.Type.Wood, Chest.Type.Silver))
		{
			data = p.DataPath;
			Assert.False(Play.Active("BtnClickFreeArk"));
			Assert.Equal("ChestSilver", Play.Find("BtnClickPileChest1/ChestAnim/Chest").GetComponent<Image>().sprite.name);
			Assert.Equal("Unlock", Play.Text("BtnClickPileChest0/StatusAnim/Status"));
			p.Do("click BtnClickPileChest0");
			Assert.Equal("Wooden chest", Play.Text("ChestName"));
			// Before unlocking starts, the details show the wooden chest's whole 15 minutes.
			Assert.Equal("15<size=32>M</size> 0<size=32>S</size>", Play.Text("RemainingTime"));
			p.Do("click BtnConfirmBuyChest");
			Assert.False(Play.Active("ChestDetails"));
			Assert.Equal(Chest.State.Unlocking, Pile[0].mState);
			// Unlocking starts at once, so just under 15 minutes remain: two started 10-minute
			// blocks, hence a cost of 2.
			Assert.StartsWith("14<size=20>M</size>", Play.Text("BtnClickPileChest0/TimeAnim/Time"));
			Assert.Equal("2", Play.Text("BtnClickPileChest0/Cost"));

			// Another chest can't start unlocking meanwhile: it opens for its whole time's gems (3 h: 18), or not at all
			p.Do("click BtnClickPileChest1");
			Assert.Equal("Another chest is already unlocking", Play.Text("RemainingTimeTitle"));
			// Three hours are 18 started 10-minute blocks, so 18 gems; with one gem the confirm
			// button is disabled and the click changes nothing.
			Assert.Equal("18", Play.Text("BtnConfirmBuyChest/Cost"));
			Assert.False(Play.Find("BtnConfirmBuyChest").GetComponent<Button>().interactable);
			p.Do("click BtnConfirmBuyChest");
			Assert.Equal(Chest.State.Locked, Pile[1].mState);
			// Twenty gems cover the 18, leaving 2 before the opened chest's own gem roll is added.
			GameProgress.self.gems = 20;
			gold = GameProgress.self.gold;
			// The wait lets the opening window appear, and the slot is emptied.
			p.Do("click BtnClickPileChest1", "click BtnConfirmBuyChest", "wait 2");
			Assert.True(Play.Active("WdwChestOpen"));
			Assert.Null(Pile[1]);
			Assert.Equal("Empty", Play.Text("BtnClickPileChest1/StatusAnim/Status"));
			Assert.Equal(2 + Number("OpenGems"), GameProgress.self.gems);
			Assert.Equal(gold + Number("OpenGold"), GameProgress.self.gold);

			// Once its time is up, the unlocking chest opens for free
			Pile[0].mDateObtained = DateTime.Now.AddMinutes(-16);
			p.Do("click BtnClose", "wait 0.1");
			Assert.Equal("Open", Play.Text("BtnClickPileChest0/StatusAnim/Status"));
			gems = GameProgress.self.gems;
			// A finished chest opens with no gem charge, so the gems grow by exactly the roll.
			p.Do("click BtnClickPileChest0", "wait 2");
			Assert.Null(Pile[0]);
			Assert.Equal(gems + Number("OpenGems"), GameProgress.self.gems);
			// Final totals after both openings, to compare with what the restart reads back.
			gold = GameProgress.self.gold;
			gems = GameProgress.self.gems;
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
		// A second session on the same data path: four empty slots and unchanged totals show both
		// openings and their rewards were stored.
		using (Play p = new Play(dataPath: data).Do("wait 7"))
		{
			Assert.Equal(new Chest[4], Pile);
			Assert.Equal(gold, GameProgress.self.gold);
			Assert.Equal(gems, GameProgress.self.gems);
		}
	}

	[Fact]
	public void FreeChestOpensWhenReadyThenRegeneratesAndALevelsCardComesOnce()
	{
		using Play p = Boot(8);
		// The leveller card's collected count is read straight from CardManager, so every
		// increment shows here.
		Card leveller = CardManager.self.cards[(int)Card.Type.kLeveller];
		// Level 7 becomes the current level; the check after the second opening shows its card
		// came with the first free chest only.
		GameProgress.self.currentLevel = 7;
		Assert.Equal("Open\nnow", Play.Text("BtnClickFreeArk/StatusAnim/Status"));
		p.Do("click BtnClickFreeArk", "wait 1.1");
		Assert.InRange(Number("OpenGold"), 40, 80);
		Assert.Equal(1, leveller.collected);
		Assert.Equal(Chest.State.Regenerating, ChestManager.self.mFreeChest.mState);
		// Just opened, the free chest regenerates for 4 hours, shown as 3 H 59 and some seconds.
		Assert.StartsWith("<size=22>Next in</size>\n3<size=22>H</size> 59", Play.Text("BtnClickFreeArk/StatusAnim/Status"));
		// A click while it regenerates does not open it.
		p.Do("click BtnClickFreeArk");
		Assert.Equal(Chest.State.Regenerating, ChestManager.self.mFreeChest.mState);
		// Backdating by 4 hours ends regeneration; closing the window and waiting lets the button
		// show Open again.
		ChestManager.self.mFreeChest.mDateObtained = DateTime.Now.AddHours(-4);
		p.Do("click BtnClose", "wait 0.1");
		Assert.Equal("Open\nnow", Play.Text("BtnClickFreeArk/StatusAnim/Status"));
		// Level 7 handed its card out with the first chest only
		p.Do("click BtnClickFreeArk", "wait 1.1");
		Assert.Equal(1, leveller.collected);
		Assert.Equal(0, EngineLoop.ExceptionCount);
	}

	[Fact]
	public void SaveIsReadBackAfterARestart()
	{
		string data;
		// One fixed timestamp is used for both chests so the reloaded dates can be compared
		// exactly.
		DateTime obtained = DateTime.Now.AddMinutes(-5);
		using (Play p = Boot(4, Chest.Type.Wood, Chest.Type.Silver))
		{
			data = p.DataPath;
			// Each value set here stands for a separate part of the save: wallet, a card and its
			// handbag slot, a level flag, the pile, and the free and skull chests.
			GameProgress.self.gold = 1234;
			GameProgress.self.gems = 56;
			CardManager.self.cards[4].collected = 7;
			CardManager.self.cards[4].state = Card.State.kInHandbag;
			HandBagManager.self.slots[1] = new HandBagManager.HandbagSlot(HandBagManager.HandbagSlot.State.kInUse, Card.Type.kUnblocker);
			GameProgress.self.userWorld[2].completed = true;
			Pile[0] = null;
			Pile[1].mState = Chest.State.Unlocking;
			Pile[1].mDateObtained = obtained;
			Pile[1].mCountryObtained = GameProgress.Countrys.Egypt;
			ChestManager.self.mFreeChest.mState = Chest.State.Regenerating;
			ChestManager.self.mFreeChest.mDateObtained = obtained;
			ChestManager.self.mSkullChest.mSkullsCollected = 6;
			// The save is written explicitly before the session is disposed, so the second session
			// reads exactly this state.
			GameProgress.self.Save();
		}
		using (new Play(dataPath: data).Do("wait 7"))
		{
			Assert.Equal(1234, GameProgress.self.gold);
			Assert.Equal(56, GameProgress.self.gems);
			Assert.Equal(7, CardManager.self.cards[4].collected);
			Assert.Equal(Card.State.kInHandbag, CardManager.self.cards[4].state);
			Assert.Equal(Card.Type.kUnblocker, HandBagManager.self.slots[1].card.type);
			Assert.Equal(HandBagManager.HandbagSlot.State.kInUse, HandBagManager.self.slots[1].state);
			Assert.True(GameProgress.self.userWorld[2].completed);
			// Boot unlocked levels 0..4, and 4 must come back as the last unlocked level.
			Assert.Equal(4, GameProgress.GetLastUnlockedLevel());
			Assert.Null(Pile[0]);
			// Silver is Boot's second won chest; the tuple compares type, state, date and country
			// in one assertion.
			Assert.Equal((Chest.Type.Silver, Chest.State.Unlocking, obtained, GameProgress.Countrys.Egypt), (Pile[1].mType, Pile[1].mState, Pile[1].mDateObtained, Pile[1].mCountryObtained));
			Assert.Equal(Chest.State.Regenerating, ChestManager.self.mFreeChest.mState);
			Assert.Equal(6, ChestManager.self.mSkullChest.mSkullsCollected);
		}
	}

	/// <summary>A save of version 3, 4 or 5, written as those loaders read it: the first level completed with its item and
	/// three fires, the second with one fire.</summary>
	[Theory]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	public void AnOlderSavesLevelsAreReadBack(int version)
	{
		// A fresh temp folder, so the only save there is the one written below.
		string data = Play.NewTemp("game");
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(data, "luckyman.sav"))))
		{
			// The version comes first; version 5 alone has two more ints before the level count of
			// 2.
			w.Write(version);
			if (version == 5)
			{
				w.Write(321);
				w.Write(9);
			}
			w.Write(2);
			// Each record holds country, region, name, completed and item (written with the same
			// value), the fire count, then one bool per fire, true for the first `fires`. For
			// ("BasqueCountry_01", true, 3, 7) that gives seven bools: three true, four false.
			foreach ((string name, bool completed, int fires, int of) in new[] { ("BasqueCountry_01", true, 3, 7), ("BasqueCountry_02", false, 1, 5) })
			{
				w.Write((int)GameProgress.Countrys.Spain);
				w.Write((int)GameProgress.Regions.BasqueCountry);
				w.Write(name);
				w.Write(completed);
				w.Write(completed);
				w.Write(of);
				for (int i = 0; i < of; i++)
				{
					w.Write(i < fires);
				}
			}
			// Versions 4 and 5 end with two more ints, and version 4 adds a third.
			if (version > 3)
			{
				w.Write(0);
				w.Write(0);
			}
			if (version == 4)
			{
				w.Write(77);
			}
		}
		// The wait lets start-up load and convert the old save.
		using (new Play(dataPath: data).Do("wait 7"))
		{
			GameProgress.Level[] levels = GameProgress.self.userWorld;
			Assert.True(levels[0].completed);
			Assert.True(levels[0].item);
			Assert.Equal(new[] { true, true, true, false, false, false, false }, levels[0].godfire);
			Assert.False(levels[1].completed);
			Assert.Equal(new[] { true, false, false, false, false }, levels[1].godfire);
			Assert.Equal(1, GameProgress.GetLastUnlockedLevel());
			// The filename comes from the game's world data, not from the name stored in the save.
			Assert.Equal("LevTutorial02", levels[1].filename);
			// The second level's one fire out of five is shown on the map.
			Assert.Equal("1/5", Play.Text("TextFOG"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void AFirstRunInTheEditorWithSavingOffStartsAFreshGame()
	{
		using (Play p = new Play(isEditor: true))
		{
			// Saving is turned off before the start-up wait runs, so no save file may appear in
			// the data path.
			GameProgress.self.eDisableSave = true;
			p.Do("wait 7");
			Assert.True(Play.Active("MainMenus"));
			Assert.False(File.Exists(Path.Combine(p.DataPath, "luckyman.sav")));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void ChestRules()
	{
		using Play p = Boot(0, Chest.Type.Wood, Chest.Type.Wood, Chest.Type.Wood);
		// A won chest goes into the first free slot, locked, with its level's country; with no free slot it is lost
		Pile[1] = null;
		// Level 8 is unlocked and made current, so the next won chest takes its country, Egypt.
		GameProgress.self.userWorld[8].locked = false;
		GameProgress.self.currentLevel = 8;
		ChestManager.self.WonChest(Chest.Type.Gold);
		Assert.Equal(Chest.Type.Gold, Pile[1].mType);
		Assert.Equal(GameProgress.Countrys.Egypt, Pile[1].mCountryObtained);
		Assert.Equal(Chest.State.Locked, Pile[1].mState);
		// Silver takes slot 3, the last of the four, so the pile is full.
		ChestManager.self.WonChest(Chest.Type.Silver);
		Assert.False(ChestManager.self.HasFreeSlots());
		// With no free slot the Wood chest is dropped, and Silver stays in slot 3.
		ChestManager.self.WonChest(Chest.Type.Wood);
		Assert.Equal(Chest.Type.Silver, Pile[3].mType);

		// The gem cost falls with the time left (a gem per started 10 minutes) and unlocking ends after its time
		Chest gold = Pile[1];
		// A locked gold chest costs its whole 8 hours: 48 started 10-minute blocks.
		Assert.Equal(48, gold.GetGemOpenCost());
		gold.mState = Chest.State.Unlocking;
		gold.mDateObtained = DateTime.Now;
		Assert.Equal(48, gold.GetGemOpenCost());
		gold.mDateObtained = DateTime.Now.AddHours(-7).AddMinutes(-55);
		// After 7 h 55 m, 5 minutes remain, which is one started block, so the cost is 1 gem.
		Assert.Equal(1, gold.GetGemOpenCost());
		gold.mDateObtained = DateTime.Now.AddHours(-8);
		// After 8 h nothing remains, so the cost is 0.
		Assert.Equal(0, gold.GetGemOpenCost());
		// A short wait lets the chest's update move it to Unlocked.
		p.Do("wait 0.1");
		Assert.Equal(Chest.State.Unlocked, gold.mState);
		Assert.Equal("Open", Play.Text("BtnClickPileChest1/StatusAnim/Status"));

		// Rolls stay within the tables of the chest's country (Egypt: gold 800-1600, gems 25-50, 60 cards)
		for (int i = 0; i < 20; i++)
		{
			int gold0 = GameProgress.self.gold, gems0 = GameProgress.self.gems, cards0 = CardCount();
			// Opens the same gold chest twenty times through WdwChestOpen.Open to sample its rolls
			// against Egypt's tables.
			GameNewMainMenu.self.wdwChests.GetComponent<WdwChest>().wdwChestOpen.Open(gold);
			Assert.InRange(GameProgress.self.gold - gold0, 800, 1600);
			Assert.InRange(GameProgress.self.gems - gems0, 25, 50);
			Assert.Equal(60, CardCount() - cards0);
		}
		Assert.Equal(0, EngineLoop.ExceptionCount);
	}

	/// <summary>
	/// Sums `collected` over every card, so each card copy gained in an opening adds one.
	/// </summary>
	static int CardCount()
	{
		int n = 0;
		foreach (Card c in CardManager.self.cards)
		{
			n += c.collected;
		}
		return n;
	}

	[Fact]
	public void StarsWonInLevelsUnlockTheSkullChest()
	{
		// Level 8 won with its 3 stars: its chest goes into the pile, its stars fly from its map dot into the skull bar
		using Play p = Boot(8);
		Assert.Equal("0/10", Play.Text("SkullBarText"));
		// Plays level 8 to its end, continues, and gives the stars a moment to start flying toward
		// the skull bar.
		p.Do(LevelTests.TapDot(8), "wait 1", "click BtnPlay", "wait 23", "click BtnContinue", "wait 0.7");
		Assert.Equal("ChestWood", Play.Find("BtnClickPileChest0/ChestAnim/Chest").GetComponent<Image>().sprite.name);
		// A cloned star object under the skull button is the flight in progress; it is gone once
		// the bar reads 3/10.
		Assert.True(Play.Active("BtnClickSkullArk/SkullChestStar(Clone)"));
		p.Do("wait 3");
		Assert.Equal("3/10", Play.Text("SkullBarText"));
		Assert.False(Play.Active("BtnClickSkullArk/SkullChestStar(Clone)"));
		// Adds stars straight to the skull chest, after which the chest must be Unlocked.
		ChestManager.self.AddStarsToSkullChest(7, 8);
		Assert.Equal(Chest.State.Unlocked, ChestManager.self.mSkullChest.mState);
		// The store-and-back trip redraws the menu; the wait lets the button show Open.
		p.Do("click BtnStore", "click BtnStory", "wait 4");
		Assert.Equal("Open\nnow", Play.Text("BtnClickSkullArk/StatusAnim/Status"));
		p.Do("click BtnClickSkullArk");
		Assert.True(Play.Active("WdwChestOpen"));
		Assert.Equal(Chest.State.Regenerating, ChestManager.self.mSkullChest.mState);
		// Regenerated, it is locked again and collects its stars from zero
		ChestManager.self.mSkullChest.mDateObtained = DateTime.Now.AddHours(-8);
		p.Do("click BtnClose", "wait 0.1");
		Assert.Equal("0/10", Play.Text("SkullBarText"));
		Assert.Equal(0, EngineLoop.ExceptionCount);
	}
}
