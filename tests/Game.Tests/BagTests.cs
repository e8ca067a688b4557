/*
 * Tests the game's bag of cards through Play, whose Do runs scripted steps such as wait, click,
 * down, up and tap; each case then checks scene objects and the managers' fields. Bag readies a
 * case by editing GameProgress and CardManager directly after the first wait, then opens the bag.
 * A second Play on the first one's DataPath checks what was saved. Several cases also require
 * EngineLoop.ExceptionCount to stay zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class BagTests
{
	/// <summary>
	/// Indexes CardManager's list by the enum's integer value, so that list's order must follow
	/// Card.Type.
	/// </summary>
	static Card Of(Card.Type t) => CardManager.self.cards[(int)t];

	/// <summary>Boots, unlocks levels 0..3, enables the cards given with that many collected and sets the gold, through
	/// the game's members; then opens the bag.</summary>
	static Play Bag(int gold, params (Card.Type type, int collected)[] cards)
	{
		Play p = new Play().Do("wait 7");
		// The bag opens only from level 3 (see the first test), so levels 0 to 3 are unlocked
		// here.
		for (int i = 0; i <= 3; i++)
		{
			GameProgress.self.userWorld[i].locked = false;
		}
		foreach (var c in cards)
		{
			Of(c.type).state = Card.State.kEnabled;
			Of(c.type).collected = c.collected;
		}
		GameProgress.self.gold = gold;
		return p.Do("click BtnBag");
	}

	[Fact]
	public void BagOpensFromLevel3WithTheEnabledCardsFirst()
	{
		using (Play p = new Play().Do("wait 7", "click BtnBag"))
		{
			// With no level unlocked, the bag button shows the locked window instead of the card
			// list.
			Assert.True(Play.Active("WdwLocked"));
			Assert.False(Play.Active("WdwScrollView"));
		}
		using (Play p = Bag(0, (Card.Type.kSlowMo, 1)))
		{
			Assert.False(Play.Active("WdwLocked"));
			// The container must hold 22 children; one is left out of the count, which leaves the
			// 21 cards.
			Assert.Equal(21, Play.Find("ScrollContainer").transform.childCount - 1);
			// #1 and #2 pick the first and second card: the enabled SlowMo comes first with an
			// orange background, and the next card is grey.
			Assert.Equal("power_ups_20", Play.Find("UIBagCard(Clone)/ItemImage#1").GetComponent<Image>().sprite.name);
			Assert.Equal("BgOrange", Play.Find("UIBagCard(Clone)/CardBackground#1").GetComponent<Image>().sprite.name);
			Assert.Equal("Level 1", Play.Text("UIBagCard(Clone)/LevelText#1"));
			// One card collected out of the two that level 0 needs.
			Assert.Equal("1/2", Play.Text("UIBagCard(Clone)/ProgressBar/ProgressText#1"));
			Assert.Equal("power_ups_42", Play.Find("UIBagCard(Clone)/ItemImage#2").GetComponent<Image>().sprite.name);
			Assert.Equal("BgGrey", Play.Find("UIBagCard(Clone)/CardBackground#2").GetComponent<Image>().sprite.name);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void CardInfoShowsTheTablesValues()
	{
		using (Play p = Bag(100, (Card.Type.kJumper, 1)))
		{
			p.Do("click UIBagCard(Clone)#1", "click BtnInfo");
			Assert.Equal("Jumper", Play.Text("CardInfo/Name"));
			Assert.Equal("Rarity:  Common", Play.Text("CardInfo/Rarity"));
			Assert.Equal("Duration:  <color=#ffffff>2 s</color>", Play.Text("CardInfo/Duration"));
			Assert.Equal("Reload:  <color=#ffffff>60 s</color>", Play.Text("CardInfo/Cooldown"));
			Assert.Equal("5", Play.Text("UpgradeCost"));
			Assert.Equal("1/2", Play.Text("CardInfo/ProgressBar/ProgressText"));
			// Gold 100 covers the cost of 5, but 1 of 2 cards does not, so the button stays off.
			Assert.False(Play.Find("BtnCardUpgrade").GetComponent<Button>().interactable);
			p.Do("click BtnCardInfoClose");
			Assert.False(Play.Active("WdwCardInfo"));
		}
	}

	[Fact]
	public void UpgradeTakesTheGoldAndTheCardsAndIsSaved()
	{
		string data;
		using (Play p = Bag(10, (Card.Type.kJumper, 3)))
		{
			data = p.DataPath;
			p.Do("click UIBagCard(Clone)#1", "click BtnInfo");
			// With 3 cards and 10 gold the card can be upgraded, so the info also shows the next
			// level's gain.
			Assert.Equal("Duration:  <color=#ffffff>2</color>  <color=#84CE41FF>(UP +1)</color>", Play.Text("CardInfo/Duration"));
			p.Do("click BtnCardUpgrade");
			// 10 gold - 5 upgrade cost = 5.
			Assert.Equal(5, GameProgress.self.gold);
			Assert.False(Play.Active("WdwCardInfo"));
			p.Do("wait 2");
			Assert.StartsWith("3 ", Play.Text("WdwCardUpgrade/Duration"));
			Assert.StartsWith("50 ", Play.Text("WdwCardUpgrade/Cooldown"));
			p.Do("click BtnScreen");
			Assert.False(Play.Active("WdwCardUpgrade"));
			// The bag shows level + 1: the field is now 1, and the label reads Level 2.
			Assert.Equal("Level 2", Play.Text("UIBagCard(Clone)/LevelText#1"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
		// A new session on the same data path sees only what the upgrade saved.
		using (Play p = new Play(dataPath: data).Do("wait 7"))
		{
			Assert.Equal(1, Of(Card.Type.kJumper).level);
			// 3 collected - 2 spent = 1.
			Assert.Equal(1, Of(Card.Type.kJumper).collected);
			Assert.Equal(5, GameProgress.self.gold);
		}
	}

	[Theory]
	[InlineData(4, 3)]
	[InlineData(100, 1)]
	public void UpgradeIsRefusedWithoutTheGoldOrTheCards(int gold, int collected)
	{
		using (Play p = Bag(gold, (Card.Type.kJumper, collected)))
		{
			p.Do("click UIBagCard(Clone)#1", "click BtnInfo", "click BtnCardUpgrade", "wait 2");
			Assert.False(Play.Active("WdwCardUpgrade"));
			Assert.Equal(gold, GameProgress.self.gold);
			Assert.Equal(0, Of(Card.Type.kJumper).level);
		}
	}

	[Fact]
	public void SlotsAreBoughtForTheirPriceAndTakeACard()
	{
		using (Play p = Bag(20, (Card.Type.kJumper, 0)))
		{
			p.Do("click BagSlot0");
			// The first slot costs 20 and spends all the gold, so the second slot (40) can't be
			// bought and stays disabled.
			Assert.Equal("X20", Play.Text("BtnConfirmBuySlotText"));
			p.Do("click BtnConfirmBuySlot");
			Assert.Equal(0, GameProgress.self.gold);
			Assert.False(Play.Active("WdwBuySlot"));
			Assert.Equal(HandBagManager.HandbagSlot.State.kEnabled, HandBagManager.self.slots[0].state);
			p.Do("click BagSlot1");
			Assert.Equal("X40", Play.Text("BtnConfirmBuySlotText"));
			p.Do("click BtnConfirmBuySlot", "click BtnCloseWdwBuySlot");
			Assert.Equal(HandBagManager.HandbagSlot.State.kDisabled, HandBagManager.self.slots[1].state);

			// The click on the still-disabled BagSlot1 comes first, and the card must end up in
			// slot 0.
			p.Do("click UIBagCard(Clone)#1", "click BtnUse", "click BagSlot1", "click BagSlot0");
			Assert.Equal(HandBagManager.HandbagSlot.State.kInUse, HandBagManager.self.slots[0].state);
			Assert.Same(Of(Card.Type.kJumper), HandBagManager.self.slots[0].card);
			Assert.Equal(Card.State.kInHandbag, Of(Card.Type.kJumper).state);
			Assert.Equal("power_ups_0", Play.Find("BagSlot0/ItemImage").GetComponent<Image>().sprite.name);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	/// <summary>Levels count from zero: each rarity's last table row is max - 1, where upgrading stops.</summary>
	[Fact]
	public void ACardAtItsRaritysLastLevelCantBeUpgraded()
	{
		using (Play p = Bag(1000000, (Card.Type.kJumper, 100000)))
		{
			CardManager cm = CardManager.self;
			Card.Type t = Card.Type.kJumper;
			// The level is set to the last row - 1, so one upgrade reaches max - 1.
			Of(t).level = CardManager.max_level_table_[(int)Of(t).rarity] - 2;
			Assert.True(cm.GetGoldNextLevel(t) > 0 && cm.GetRequiredUpgradeCards(t) > 0 && cm.GetDurationNextLevel(t) > 0);
			Assert.True(cm.Upgrade(t));
			Assert.False(cm.CanBeUpgraded(t));
			Assert.False(cm.Upgrade(t));
			Assert.True(cm.GetCooldownCurrentLevel(t) > 0 && cm.GetDurationCurrentLevel(t) > 0);
			// Reopening the bag makes the screen show the level set by the direct calls above.
			p.Do("click BtnStory", "click BtnBag", "click UIBagCard(Clone)#1", "click BtnInfo", "click BtnCardUpgrade");
			// As the bag shows level + 1, the last level (max - 1) reads as 12.
			Assert.Equal("Level 12", Play.Text("CardInfo/Level"));
			Assert.False(Play.Active("WdwCardUpgrade"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	/// <summary>Level 9 (its column 12 movable) with four cards in the hand bag: each drag out of a slot starts one.</summary>
	[Fact]
	public void ADraggedCardActsForItsDurationThenCoolsDown()
	{
		string data;
		// The hand bag is filled in a first session and saved, so the second session starts from
		// the saved file.
		using (Play p = new Play().Do("wait 7"))
		{
			data = p.DataPath;
			for (int i = 0; i <= 9; i++)
			{
				GameProgress.self.userWorld[i].locked = false;
			}
			Card.Type[] types = { Card.Type.kJumper, Card.Type.kSlowMo, Card.Type.kUnblocker, Card.Type.kLeveller };
			for (int i = 0; i < 4; i++)
			{
				Of(types[i]).state = Card.State.kInHandbag;
				HandBagManager.self.slots[i].state = HandBagManager.HandbagSlot.State.kInUse;
				HandBagManager.self.slots[i].card = Of(types[i]);
			}
			GameProgress.self.Save();
		}
		using (Play p = new Play(dataPath: data).Do("wait 7", "click BtnPlay", "wait 0.5"))
		{
			HeroScript hero = HeroScript.self;
			float impulse = hero.jumpImpulseBase;
			// Dragging from the slot to 576, 400 (576 is half the 1152-pixel screen width) plays
			// the card.
			p.Do("down IngameSlot0", "up 576 400");
			Assert.Equal(2 * impulse, hero.jumpImpulseBase);
			Assert.True(hero.gFeetParticles.activeSelf);
			Assert.Equal("2", Play.Text("IngameSlot0/Timer"));
			// 2.1 s is just past the Jumper's 2 s duration.
			p.Do("wait 2.1");
			Assert.Equal(impulse, hero.jumpImpulseBase);
			Assert.False(hero.gFeetParticles.activeSelf);
			Assert.Equal("SlotCooldown", Play.Find("IngameSlot0").GetComponent<Image>().sprite.name);

			p.Do("down IngameSlot1", "up 576 400");
			Assert.True(Camera.main.GetComponent<Grayscale>().enabled);
			Assert.Equal(CameraRuntime.State.Stop, CameraRuntime.self.state);
			Assert.False(SoundManager.self.gMusicPlayer.isPlaying);
			p.Do("wait 3.1");
			Assert.False(Camera.main.GetComponent<Grayscale>().enabled);
			Assert.True(SoundManager.self.gMusicPlayer.isPlaying);

			// The leveller brings column 12 (at 5.2) to the camera's height; then a tap sends it down until it is
			// blocked at the bottom, and the unblocker lifts it back
			Column c12 = GameLevelRuntime.self.columns[12].GetComponent<Column>();
			// The leveller is played about 8.2 s after the Jumper; 5.1 s later the column has
			// settled.
			p.Do("wait 3", "down IngameSlot3", "up 576 400", "wait 5.1");
			// Compared to one decimal place.
			Assert.Equal(3.6f, c12.transform.position.y, 1);
			// The point 0.52 right of the column's position and 1 below it, turned into screen
			// pixels for the tap.
			Vector3 at = Camera.main.WorldToScreenPoint(c12.transform.position + new Vector3(0.52f, -1, 0));
			p.Do("tap " + (int)at.x + " " + (int)at.y, "wait 4");
			Assert.True(c12.isAnchored());
			p.Do("down IngameSlot2", "up 576 400", "wait 10.1");
			Assert.Equal(Column.State.Waiting, c12.state);
			Assert.Equal(3.6f, c12.transform.position.y, 1);

			// The jumper's cooldown (60 s) runs from its activation
			Assert.Equal(Card.StateInGame.kCoolDown, Of(Card.Type.kJumper).state_in_game_);
			// The Jumper was played about 2.1 + 3.1 + 3 + 5.1 + 4 + 10.1 + 33 = 60.4 s ago, past
			// its 60 s cooldown. SlowMo, played 2.1 s later, has had only about 58.3 s.
			p.Do("wait 33");
			Assert.Equal(Card.StateInGame.kReady, Of(Card.Type.kJumper).state_in_game_);
			Assert.Equal("BgGreen", Play.Find("IngameSlot0").GetComponent<Image>().sprite.name);
			Assert.Equal(Card.StateInGame.kCoolDown, Of(Card.Type.kSlowMo).state_in_game_);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
