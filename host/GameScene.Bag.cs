// The game scene's bag part: WdwBag (menu.wdwBag) with its cards (the UIBagCard prefab), the card info, the upgrade
// window, the six hand-bag slots and the buy-slot window; and HandBagIngame, the six card slots of the level HUD.
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
	/// <summary>
	/// The five card backgrounds go onto CardManager first. The bag window, its card prefab, the
	/// info, buy-slot and upgrade windows, and the HUD slots follow.
	/// </summary>
	partial void BuildBag()
	{
		// CardManager must already be on managers; only its background sprites are set here.
		CardManager cards = managers.GetComponent<CardManager>();
		cards.tBgBlue = Art("BgBlue");
		cards.tBgOrange = Art("BgOrange");
		cards.tBgGreen = Art("BgGreen");
		cards.tBgYellow = Art("BgYellow");
		cards.tBgPink = Art("BgPink");

		menu.wdwBag = Ui("WdwBag", mainMenus, active: false);
		Transform w = menu.wdwBag.transform;
		WdwBag bag = Add<WdwBag>(menu.wdwBag);
		bag.wdwLocked = Ui("WdwLocked", w);
		bag.wdwHandbag = Ui("WdwHandbag", w, 0, -230);
		// The array size and the loop count are both 6 and must stay equal. Otherwise the loop
		// writes past the array or leaves slots null.
		bag.gSlots = new UIBagSlot[6];
		for (int i = 0; i < 6; i++)
		{
			// The offsets 150*i - 375 give -375, -225, -75, 75, 225 and 375, centred on 0. The HUD
			// slots below use the same spacing.
			UIBagSlot slot = Add<UIBagSlot>(Image("BagSlot" + i, bag.wdwHandbag.transform, 150 * i - 375).gameObject);
			slot.tDefaultSlotSprite = Art("SlotDefault");
			slot.tBuySlotSprite = Art("SlotBuy");
			slot.uiItemImage = Image("ItemImage", slot.transform);
			slot.uiLevelText = Text("LevelText", slot.transform, "", 0, -50);
			slot.uiBuyText = Text("BuyText", slot.transform, "+").gameObject;
			Add<UIButtonOnX>(slot.gameObject);
			// Each slot gets an incline wobble that is disabled at start, so it runs only once
			// something enables it.
			UIAnimationEffects wobble = Add<UIAnimationEffects>(slot.gameObject);
			wobble.eOnAnimation = UIAnimationEffects.AnimationsLoop.Incline;
			wobble.enabled = false;
			bag.gSlots[i] = slot;
		}
		bag.wdwScrollView = Ui("WdwScrollView", w, 0, 100);
		bag.gScrollContainer = Ui("ScrollContainer", bag.wdwScrollView.transform, -500, 150);
		bag.gUnlockedCardsTitle = Text("LockedCardsTitle", bag.gScrollContainer.transform).gameObject;
		bag.pUIBagCard = CardPrefab();

		GameObject info = Ui("WdwCardInfo", w, active: false);
		UIBagCardInfo ci = Add<UIBagCardInfo>(Image("CardInfo", info.transform).gameObject);
		bag.gCardInfo = ci;
		ci.gRarityBackground = Image("RarityBackground", ci.transform, -200, 0);
		ci.gPowerUp = Image("PowerUp", ci.gRarityBackground.transform);
		ci.gName = Text("Name", ci.transform, "", 0, 150);
		ci.gLevel = Text("Level", ci.transform, "", 0, 120);
		ci.gRarity = Text("Rarity", ci.transform, "", 0, 90);
		ci.gDescription = Text("Description", ci.transform, "", 0, 60);
		ci.gUpgradeTime = Text("Duration", ci.transform, "", 0, 30);
		ci.gUpgradeCoolDown = Text("Cooldown", ci.transform, "", 0, 0);
		ci.gUpgradePower = Text("Power", ci.transform, "", 0, -30);
		ci.gProgressBar = ProgressBar(ci.transform, 0, -70);
		// The upgrade button calls the bag's handler, not the info panel's. Its cost text is a
		// child of the button.
		ci.gUpgradeButton = Button("BtnCardUpgrade", ci.transform, bag.BtnCardUpgrade, 0, -130);
		ci.gUpgradeCost = Text("UpgradeCost", ci.gUpgradeButton.transform);
		Button("BtnCardInfoClose", info.transform, bag.BtnCardInfoClose, 300, 200);

		bag.wdwBuySlot = Ui("WdwBuySlot", w, active: false);
		// No handler is passed here. The button only gets UIButtonOnX, and its label text becomes
		// the bag's buy-slot cost text.
		Button confirm = Button("BtnConfirmBuySlot", bag.wdwBuySlot.transform, null, 0, -50);
		Add<UIButtonOnX>(confirm.gameObject);
		bag.wdwBuySlotCost = Label(confirm);
		Button("BtnCloseWdwBuySlot", bag.wdwBuySlot.transform, bag.BtnCloseWdwBuySlot, 300, 200);

		GameObject upgrade = Ui("WdwCardUpgrade", w, active: false);
		WdwCardUpgrade cu = Add<WdwCardUpgrade>(upgrade);
		bag.wdwCardUpgrade = cu;
		// This button is 1152 by 648, a 16:9 size, and calls BtnScreen on a press anywhere inside
		// it.
		Button("BtnScreen", upgrade.transform, cu.BtnScreen).GetComponent<RectTransform>().sizeDelta = new Vector2(1152, 648);
		cu.gItemCardColor = Image("ItemCardColor", upgrade.transform, 0, 100);
		cu.gItemImage = Image("ItemImage", cu.gItemCardColor.transform);
		cu.gLevel = Text("Level", upgrade.transform, "", 0, 0);
		cu.gCurrentTime = Text("Duration", upgrade.transform, "", 0, -40);
		cu.gCurrentCoolDown = Text("Cooldown", upgrade.transform, "", 0, -80);
		cu.gProgressBar = ProgressBar(upgrade.transform, 0, -120);

		// In the level HUD (shown by PlayHistoryLevel, so the slots are read again for each level): six card slots
		GameObject hand = Ui("HandBagIngame", menu.uiHUD.transform, 0, -260);
		// The 900 by 120 container holds the six slots placed 150 apart.
		hand.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 120);
		HandBagIngame hb = Add<HandBagIngame>(hand);
		hb.tSlotEmpty = Art("SlotEmpty");
		hb.tSlotCooldown = Art("SlotCooldown");
		hb.powerUpBtns = new UIIngameSlot[6];
		for (int i = 0; i < 6; i++)
		{
			UIIngameSlot s = Add<UIIngameSlot>(Image("IngameSlot" + i, hand.transform, 150 * i - 375).gameObject);
			// Unlike the bag slots, the HUD slots have no wobble. Each holds a bottom image, a top
			// image and a timer text, added in that order.
			Add<UIButtonOnX>(s.gameObject);
			s.gBot = Image("Bot", s.transform);
			s.gTop = Image("Top", s.transform);
			s.gTimer = Text("Timer", s.transform);
			hb.powerUpBtns[i] = s;
		}
	}

	/// <summary>The UIBagCard prefab: its buttons call the card's own handlers (inspector-set listeners).</summary>
	GameObject CardPrefab()
	{
		GameObject go = Ui("UIBagCard", null);
		go.tag = "UIBagCard";
		go.AddComponent<Image>();
		UIBagCard card = Add<UIBagCard>(go);
		// Persistent listeners are kept when the prefab is copied. Because the target card is
		// inside the copied object, each copy's button calls its own card.
		go.AddComponent<Button>().onClick.AddPersistentListener(card.BtnCard);
		card.tBtnBlue = Art("BtnBlue");
		card.tBtnGreen = Art("BtnGreen");
		card.uiCardBackground = Image("CardBackground", go.transform).gameObject;
		card.uiItemImage = Image("ItemImage", go.transform);
		card.uiLevelText = Text("LevelText", go.transform, "", 0, 60);
		card.gProgressBar = ProgressBar(go.transform, 0, -60);
		card.gIsNew = Image("IsNew", go.transform, 60, 80).gameObject;
		card.gButtons = Ui("Buttons", go.transform, 0, -60, false);
		// BtnInfo and BtnUse are created with no handler and get persistent listeners instead, for
		// the same reason. BtnInfo's label becomes gBtnInfoUpgrade.
		Button info = Button("BtnInfo", card.gButtons.transform, null, 0, 0);
		info.onClick.AddPersistentListener(card.BtnInfo);
		card.gBtnInfoUpgrade = Label(info);
		Button("BtnUse", card.gButtons.transform, null, 0, -40).onClick.AddPersistentListener(card.BtnUse);
		return EngineLoop.MakePrefab(go);
	}

	static UICardProgressBar ProgressBar(Transform parent, float x, float y)
	{
		// Each bar holds a blue and a green sprite for its up marker, its background and its fill.
		UICardProgressBar bar = Add<UICardProgressBar>(Ui("ProgressBar", parent, x, y));
		bar.tUpB = Art("UpBlue");
		bar.tUpG = Art("UpGreen");
		bar.tBarBgB = Art("BarBgBlue");
		bar.tBarBgG = Art("BarBgGreen");
		bar.tBarB = Art("BarBlue");
		bar.tBarG = Art("BarGreen");
		bar.gBarBg = Image("BarBg", bar.transform);
		// Only the background gets a fixed size, 120 by 20. The up marker at -70 sits past the
		// left end of that 60 half-width.
		bar.gBarBg.rectTransform.sizeDelta = new Vector2(120, 20);
		bar.gBar = Image("Bar", bar.transform);
		bar.gUP = Image("Up", bar.transform, -70);
		bar.gText = Text("ProgressText", bar.transform);
		return bar;
	}
}
