/*
 * Opens the store tab and buys chests and gold for gems and gems for money. Boot finds the store
 * still locked on a fresh save, unlocks the first four world entries, sets the gems, and switches
 * tabs away and back so the store shows its content with the new values. Price colors and button
 * interactivity tell what is affordable: white when the gems cover the price, red and off when
 * they don't.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
	/// <summary>Boots with levels 0..3 unlocked and the given gems, and opens the store.</summary>
	static Play Boot(int gems)
	{
		Play p = new Play().Do("wait 7", "click BtnStore");
		Assert.True(Play.Active("StoreLocked"));
		Assert.False(Play.Active("StoreContent"));
		for (int i = 0; i <= 3; i++)
		{
			GameProgress.self.userWorld[i].locked = false;
		}
		GameProgress.self.gems = gems;
		// Reopening the store after the changes makes it show the unlocked content and the new
		// gems.
		return p.Do("click BtnStory", "click BtnStore");
	}

	static Color Price(string button) => Play.Find(button + "/Price").GetComponent<Text>().color;

	static bool On(string button) => Play.Find(button).GetComponent<Button>().interactable;

	[Fact]
	public void ChestForGems()
	{
		using Play p = Boot(100);
		Assert.Equal("90", Play.Text("BtnBuyChest1/Price"));
		Assert.Equal(Color.white, Price("BtnBuyChest1"));
		Assert.Equal(Color.red, Price("BtnBuyChest2"));
		p.Do("click BtnBuyChest2", "click BtnConfirmBuyChest");
		Assert.Equal("Golden chest", Play.Text("ChestName"));
		Assert.Equal("250", Play.Text("BtnConfirmBuyChest/Cost"));
		// The chest costs 250 gems against 100, so the confirm button stays off and no chest
		// opens.
		Assert.False(On("BtnConfirmBuyChest"));
		Assert.False(Play.Active("WdwChestOpen"));
		p.Do("click BtnXClose", "click BtnBuyChest1", "click BtnConfirmBuyChest", "wait 2");
		Assert.True(Play.Active("WdwChestOpen"));
		Assert.False(Play.Active("ChestDetails"));
		// The 90-gem chest leaves 10 of 100 gems, plus what the chest gave, shown as OpenGems.
		Assert.Equal(10 + int.Parse(Play.Text("OpenGems")), GameProgress.self.gems);
		Assert.Equal(Color.red, Price("BtnBuyChest1"));
		Assert.Equal(0, EngineLoop.ExceptionCount);
	}

	[Fact]
	public void GoldForGems()
	{
		using Play p = Boot(100);
		int gold = GameProgress.self.gold;
		p.Do("click BtnBuyGold1", "click BtnConfirmBuyGold");
		// 10000 gold costs 500 gems, more than the 100 held, so gold stays unchanged.
		Assert.Equal("Buy 10000 gold coins?", Play.Text("Question"));
		Assert.Equal("500", Play.Text("BtnConfirmBuyGold/Cost"));
		Assert.False(On("BtnConfirmBuyGold"));
		Assert.Equal(gold, GameProgress.self.gold);
		p.Do("click BtnXClose", "click BtnBuyGold0", "click BtnConfirmBuyGold");
		Assert.False(Play.Active("WdwGoldConfirmBuy"));
		Assert.Equal(gold + 1000, GameProgress.self.gold);
		// The smaller pack adds 1000 gold and leaves 40 of the 100 gems.
		Assert.Equal(40, GameProgress.self.gems);
		Assert.Equal(Color.red, Price("BtnBuyGold0"));
		Assert.Equal(0, EngineLoop.ExceptionCount);
	}

	[Fact]
	public void GemsForMoneyOnlyWhenTheStorePays()
	{
		string data;
		using (Play p = Boot(0))
		{
			data = p.DataPath;
			Assert.Equal("Not available", Play.Text("BtnBuyGems1/Cost"));
			Assert.Equal("BtnDisabled", Play.Find("BtnBuyGems1").GetComponent<Image>().sprite.name);
			FakeStore.CompleteNextPurchase("500_gems");
			// Clicking the disabled button leaves gems at 0, while calling OnPurchaseClicked
			// directly completes the queued purchase and adds 500.
			p.Do("click BtnBuyGems1");
			Assert.Equal(0, GameProgress.self.gems);
			Play.Find("WdwStore").GetComponent<WdwStore>().OnPurchaseClicked("500_gems");
			Assert.Equal(500, GameProgress.self.gems);
		}
		// A new boot on the same data keeps the 500 gems.
		using (new Play(dataPath: data).Do("wait 7"))
		{
			Assert.Equal(500, GameProgress.self.gems);
		}
	}
}
