// The game scene's chests: WdwChest (menu.wdwChests) with its pile slots, the free and skull chests, the skull bar,
// the chest details window, and WdwChestOpen (shared with the store) with its card prefab.
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
	WdwChestOpen chestOpen;

	partial void BuildChests()
	{
		ChestManager chests = managers.GetComponent<ChestManager>();
		chests.tChestSpritesClosed = new[] { Art("ChestWood"), Art("ChestSilver"), Art("ChestGold") };
		chests.tChestSpriteFreeBW = Art("ChestFreeBW");
		chests.tChestSpriteSkullBW = Art("ChestSkullBW");

		menu.wdwChests = Ui("WdwChest", mainMenus, 0, -230, false);
		Transform t = menu.wdwChests.transform;
		WdwChest wdw = Add<WdwChest>(menu.wdwChests);
		wdw.eBgChestLocked = new Color32(128, 128, 128, 255);
		wdw.eBgChestUnlocking = new Color32(64, 160, 224, 255);
		wdw.eBgChestUnlocked = new Color32(255, 200, 64, 255);
		wdw.gChests = new UIPileChest[4];
		for (int i = 0; i < wdw.gChests.Length; i++)
		{
			wdw.gChests[i] = PileChest("BtnClickPileChest" + i, t, -300 + 150 * i);
		}
		wdw.gFreeArk = PileChest("BtnClickFreeArk", t, 330);
		wdw.gSkullArk = PileChest("BtnClickSkullArk", t, 480);
		UIChestSkullBar bar = Add<UIChestSkullBar>(Image("SkullBar", wdw.gSkullArk.transform, 0, -60).gameObject);
		bar.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 20);
		bar.gBar = Image("Bar", bar.transform).GetComponent<RectTransform>();
		bar.gBarText = Text("SkullBarText", bar.transform);
		Add<UIAnimationEffects2>(bar.gBarText.gameObject);
		wdw.gSkullArk.gSkullBar = bar;

		// Prefabs of the star flying from the level's map dot into the skull bar, and of its rays (they follow its child)
		GameObject star = Ui("SkullChestStar", null);
		Image("Star", star.transform);
		wdw.pSkullChestStarAnim = EngineLoop.MakePrefab(star);
		GameObject rays = Image("SkullChestStarRays", null).gameObject;
		Add<Follow>(rays);
		wdw.pSkullChestStarRays = EngineLoop.MakePrefab(rays);

		wdw.wdwChestDetail = ChestDetails(t);

		GameObject open = Ui("WdwChestOpen", canvas, active: false);
		chestOpen = wdw.wdwChestOpen = Add<WdwChestOpen>(open);
		chestOpen.gGold = Text("OpenGold", open.transform, "", -100, 120);
		chestOpen.gGems = Text("OpenGems", open.transform, "", 100, 120);
		chestOpen.gCardsContainer = Ui("Cards", open.transform).transform;
		GameObject card = Image("OpenCard", null).gameObject;
		Text("OpenCardAmount", card.transform);
		chestOpen.pCard = EngineLoop.MakePrefab(card);
		Button("BtnClose", open.transform, chestOpen.BtnClose, 0, -250);
		menu.wdwStory.wdwChestOpen = open;
	}

	/// <summary>A chest tile: its background image, and the chest image, status and time each in an animated parent.</summary>
	UIPileChest PileChest(string name, Transform parent, float x)
	{
		GameObject go = Ui(name, parent, x);
		Add<Image>(go);
		Add<UIButtonOnX>(go);
		UIPileChest c = Add<UIPileChest>(go);
		c.gImage = Image("Chest", Animated("ChestAnim", go.transform));
		c.gStatusText = Text("Status", Animated("StatusAnim", go.transform));
		c.gTimeText = Text("Time", Animated("TimeAnim", go.transform));
		c.gGem = Image("Gem", go.transform, -20, -40);
		c.gCost = Text("Cost", go.transform, "", 20, -40);
		return c;
	}

	Transform Animated(string name, Transform parent)
	{
		GameObject go = Ui(name, parent);
		Add<UIAnimationEffects2>(go);
		return go.transform;
	}

	/// <summary>The chest details window (the pile's and the store's each have one); its buy and unlock buttons
	/// both call BtnConfirmBuyChest, and only one of them shows at a time.</summary>
	UIChestDetails ChestDetails(Transform parent)
	{
		GameObject go = Ui("ChestDetails", parent, 0, 230, false);
		UIChestDetails d = Add<UIChestDetails>(go);
		Transform t = go.transform;
		d.gChestImage = Image("ChestImage", t, 0, 100);
		d.gChestName = Text("ChestName", t, "", 0, 160);
		d.gGoldQuantity = Text("GoldQuantity", t, "", -100, 40);
		d.gCardQuantity = Text("CardQuantity", t, "", 100, 40);
		d.gAlMenos = Ui("AtLeast", t, 0, 0);
		d.gCardRareQuantity = Text("CardRareQuantity", Ui("RareCards", t, -60, -30).transform);
		d.gCardEpicQuantity = Text("CardEpicQuantity", Ui("EpicCards", t, 60, -30).transform);
		d.gRemainingTimeTitle = Text("RemainingTimeTitle", t, "", 0, -70);
		d.gRemainingTime = Text("RemainingTime", t, "", 0, -100);
		d.gBtnBuy = Button("BtnConfirmBuyChest", t, null, 0, -150);
		Add<UIButtonOnX>(d.gBtnBuy.gameObject);
		d.gCost = Text("Cost", d.gBtnBuy.transform);
		d.gBtnUnlockOpen = Button("BtnConfirmBuyChest", t, null, 0, -150);
		Add<UIButtonOnX>(d.gBtnUnlockOpen.gameObject);
		d.gBtnUnlockText = d.gBtnUnlockOpen.transform.GetChild(0).GetComponent<Text>();
		Button("BtnXClose", t, d.BtnXClose, 200, 160);
		return d;
	}
}
