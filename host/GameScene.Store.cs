// The game scene's store: WdwStore (menu.wdwStore) with its chest, gold and gem buttons (WdwStore binds them itself),
// its chest details window, and WdwGoldConfirmBuy. It opens chests in the WdwChestOpen built with the chests.
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
	partial void BuildStore()
	{
		menu.wdwStore = Ui("WdwStore", mainMenus, active: false);
		Transform t = menu.wdwStore.transform;
		WdwStore store = Add<WdwStore>(menu.wdwStore);
		store.wdwLocked = Ui("StoreLocked", t);
		store.wdwStoreContent = Ui("StoreContent", t);
		store.wdwScrollContent = Ui("ScrollContent", store.wdwStoreContent.transform);
		Transform scroll = store.wdwScrollContent.transform;
		// Pages as WdwStore scrolls to them: chests at 0, gold packs at 616, gems at 2000
		store.gChests = new[] { PriceButton("BtnBuyChest1", scroll, 0), PriceButton("BtnBuyChest2", scroll, 200) };
		store.gGolds = new GameObject[3];
		store.tGoldSprites = new Sprite[3];
		for (int i = 0; i < 3; i++)
		{
			store.gGolds[i] = PriceButton("BtnBuyGold" + i, scroll, 616 + 200 * i);
			store.tGoldSprites[i] = Art("GoldPack" + i);
		}
		store.gGems = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			store.gGems[i] = Image("BtnBuyGems" + i, scroll, 2000 + 150 * i).gameObject;
			Text("Cost", store.gGems[i].transform);
		}
		store.tBtnActive = Art("BtnActive");
		store.tBtnDisabled = Art("BtnDisabled");
		Button("MoveToCoinPacks", store.wdwStoreContent.transform, store.MoveToCoinPacks, -100, -280);
		Button("MoveToGemPacks", store.wdwStoreContent.transform, store.MoveToGemPacks, 100, -280);
		store.wdwChestDetail = ChestDetails(t);
		store.wdwChestOpen = chestOpen;

		GameObject go = Ui("WdwGoldConfirmBuy", t, active: false);
		WdwGoldConfirmBuy confirm = store.wdwConfirmBuy = Add<WdwGoldConfirmBuy>(go);
		confirm.gImage = Image("GoldImage", go.transform, 0, 80);
		confirm.gQuestionText = Text("Question", go.transform, "", 0, 0);
		confirm.gBtnBuy = Button("BtnConfirmBuyGold", go.transform, null, 0, -100);
		Add<UIButtonOnX>(confirm.gBtnBuy.gameObject);
		confirm.gCost = Text("Cost", confirm.gBtnBuy.transform);
		Button("BtnXClose", go.transform, confirm.BtnXClose, 200, 150);
	}

	/// <summary>A store slot priced in gems: its price text and the animated shine that WdwStore turns off when the
	/// gems fall short (GameObjectContainer gos[0], gos[1]).</summary>
	GameObject PriceButton(string name, Transform parent, float x)
	{
		GameObject go = Image(name, parent, x).gameObject;
		GameObject shine = Ui("Shine", go.transform);
		Add<Animator>(shine);
		Add<GameObjectContainer>(go).gos = new[] { Text("Price", go.transform).gameObject, shine };
		return go;
	}
}
