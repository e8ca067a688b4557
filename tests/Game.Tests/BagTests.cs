using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BagTests
{
	static Card Card(Card.Type t) => CardManager.self.cards[(int)t];

	/// <summary>Boots, unlocks levels 0..3, enables the cards given with that many collected and sets the gold, through
	/// the game's members; then opens the bag.</summary>
	static Play Bag(int gold, params (Card.Type type, int collected)[] cards)
	{
		Play p = new Play().Do("wait 7");
		for (int i = 0; i <= 3; i++)
		{
			GameProgress.self.userWorld[i].locked = false;
		}
		foreach (var c in cards)
		{
			Card(c.type).state = global::Card.State.kEnabled;
			Card(c.type).collected = c.collected;
		}
		GameProgress.self.gold = gold;
		return p.Do("click BtnBag");
	}

	[Fact]
	public void BagOpensFromLevel3WithTheEnabledCardsFirst()
	{
		using (Play p = new Play().Do("wait 7", "click BtnBag"))
		{
			Assert.True(Play.Active("WdwLocked"));
			Assert.False(Play.Active("WdwScrollView"));
		}
		using (Play p = Bag(0, (global::Card.Type.kSlowMo, 1)))
		{
			Assert.False(Play.Active("WdwLocked"));
			Assert.Equal(21, Play.Find("ScrollContainer").transform.childCount - 1);
			Assert.Equal("power_ups_20", Play.Find("UIBagCard(Clone)/ItemImage#1").GetComponent<Image>().sprite.name);
			Assert.Equal("BgOrange", Play.Find("UIBagCard(Clone)/CardBackground#1").GetComponent<Image>().sprite.name);
			Assert.Equal("Level 1", Play.Text("UIBagCard(Clone)/LevelText#1"));
			Assert.Equal("1/2", Play.Text("UIBagCard(Clone)/ProgressBar/ProgressText#1"));
			Assert.Equal("power_ups_42", Play.Find("UIBagCard(Clone)/ItemImage#2").GetComponent<Image>().sprite.name);
			Assert.Equal("BgGrey", Play.Find("UIBagCard(Clone)/CardBackground#2").GetComponent<Image>().sprite.name);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void CardInfoShowsTheTablesValues()
	{
		using (Play p = Bag(100, (global::Card.Type.kJumper, 1)))
		{
			p.Do("click UIBagCard(Clone)#1", "click BtnInfo");
			Assert.Equal("Jumper", Play.Text("CardInfo/Name"));
			Assert.Equal("Rarity:  Common", Play.Text("CardInfo/Rarity"));
			Assert.Equal("Duration:  <color=#ffffff>2 s</color>", Play.Text("CardInfo/Duration"));
			Assert.Equal("Reload:  <color=#ffffff>60 s</color>", Play.Text("CardInfo/Cooldown"));
			Assert.Equal("5", Play.Text("UpgradeCost"));
			Assert.Equal("1/2", Play.Text("CardInfo/ProgressBar/ProgressText"));
			Assert.False(Play.Find("BtnCardUpgrade").GetComponent<Button>().interactable);
			p.Do("click BtnCardInfoClose");
			Assert.False(Play.Active("WdwCardInfo"));
		}
	}

	[Fact]
	public void UpgradeTakesTheGoldAndTheCardsAndIsSaved()
	{
		string data;
		using (Play p = Bag(10, (global::Card.Type.kJumper, 3)))
		{
			data = p.DataPath;
			p.Do("click UIBagCard(Clone)#1", "click BtnInfo");
			Assert.Equal("Duration:  <color=#ffffff>2</color>  <color=#84CE41FF>(UP +1)</color>", Play.Text("CardInfo/Duration"));
			p.Do("click BtnCardUpgrade");
			Assert.Equal(5, GameProgress.self.gold);
			Assert.False(Play.Active("WdwCardInfo"));
			p.Do("wait 2");
			Assert.StartsWith("3 ", Play.Text("WdwCardUpgrade/Duration"));
			Assert.StartsWith("50 ", Play.Text("WdwCardUpgrade/Cooldown"));
			p.Do("click BtnScreen");
			Assert.False(Play.Active("WdwCardUpgrade"));
			Assert.Equal("Level 2", Play.Text("UIBagCard(Clone)/LevelText#1"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
		using (Play p = new Play(dataPath: data).Do("wait 7"))
		{
			Assert.Equal(1, Card(global::Card.Type.kJumper).level);
			Assert.Equal(1, Card(global::Card.Type.kJumper).collected);
			Assert.Equal(5, GameProgress.self.gold);
		}
	}

	[Theory]
	[InlineData(4, 3)]
	[InlineData(100, 1)]
	public void UpgradeIsRefusedWithoutTheGoldOrTheCards(int gold, int collected)
	{
		using (Play p = Bag(gold, (global::Card.Type.kJumper, collected)))
		{
			p.Do("click UIBagCard(Clone)#1", "click BtnInfo", "click BtnCardUpgrade", "wait 2");
			Assert.False(Play.Active("WdwCardUpgrade"));
			Assert.Equal(gold, GameProgress.self.gold);
			Assert.Equal(0, Card(global::Card.Type.kJumper).level);
		}
	}

	[Fact]
	public void SlotsAreBoughtForTheirPriceAndTakeACard()
	{
		using (Play p = Bag(20, (global::Card.Type.kJumper, 0)))
		{
			p.Do("click BagSlot0");
			Assert.Equal("X20", Play.Text("BtnConfirmBuySlotText"));
			p.Do("click BtnConfirmBuySlot");
			Assert.Equal(0, GameProgress.self.gold);
			Assert.False(Play.Active("WdwBuySlot"));
			Assert.Equal(HandBagManager.HandbagSlot.State.kEnabled, HandBagManager.self.slots[0].state);
			p.Do("click BagSlot1");
			Assert.Equal("X40", Play.Text("BtnConfirmBuySlotText"));
			p.Do("click BtnConfirmBuySlot", "click BtnCloseWdwBuySlot");
			Assert.Equal(HandBagManager.HandbagSlot.State.kDisabled, HandBagManager.self.slots[1].state);

			p.Do("click UIBagCard(Clone)#1", "click BtnUse", "click BagSlot1", "click BagSlot0");
			Assert.Equal(HandBagManager.HandbagSlot.State.kInUse, HandBagManager.self.slots[0].state);
			Assert.Same(Card(global::Card.Type.kJumper), HandBagManager.self.slots[0].card);
			Assert.Equal(global::Card.State.kInHandbag, Card(global::Card.Type.kJumper).state);
			Assert.Equal("power_ups_0", Play.Find("BagSlot0/ItemImage").GetComponent<Image>().sprite.name);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	/// <summary>Levels count from zero: each rarity's last table row is max - 1, where upgrading stops.</summary>
	[Fact]
	public void ACardAtItsRaritysLastLevelCantBeUpgraded()
	{
		using (Play p = Bag(1000000, (global::Card.Type.kJumper, 100000)))
		{
			CardManager cm = CardManager.self;
			foreach (global::Card.Type t in new[] { global::Card.Type.kJumper, global::Card.Type.kUnblocker, global::Card.Type.kSlowMo, global::Card.Type.kLeveller })
			{
				Card(t).level = CardManager.max_level_table_[(int)Card(t).rarity] - 2;
				Assert.True(cm.GetGoldNextLevel(t) > 0 && cm.GetRequiredUpgradeCards(t) > 0 && cm.GetDurationNextLevel(t) > 0);
				Assert.True(cm.Upgrade(t));
				Assert.False(cm.CanBeUpgraded(t));
				Assert.False(cm.Upgrade(t));
				Assert.True(cm.GetCooldownCurrentLevel(t) > 0 && cm.GetDurationCurrentLevel(t) > 0);
			}
			p.Do("click BtnStory", "click BtnBag", "click UIBagCard(Clone)#1", "click BtnInfo", "click BtnCardUpgrade");
			Assert.Equal("Level 12", Play.Text("CardInfo/Level"));
			Assert.False(Play.Active("WdwCardUpgrade"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
