/*
 * Runs the store screen, which sells chests and gold packs for in-game gems and gem packs for real
 * money through Unity IAP. Start first fills the chest and gold slots with prices and click
 * bindings and marks gem slots as connecting, then starts Unity Purchasing. Later, OnInitialized
 * writes store prices onto the gem slots. Chest and gold clicks open a detail or confirm window
 * whose buy button is bound to a confirm method, and that method re-checks the gem balance before
 * spending. Each confirm method and ProcessPurchase changes GameProgress.self.gems and then calls
 * RefreshPriceColors, so the affordability colours follow the balance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using GameAnalyticsSDK;

/// <summary>
/// Implementing IStoreListener lets Unity Purchasing report initialization and purchase results
/// back to this component.
/// </summary>
public class WdwStore : MonoBehaviour,IStoreListener {
	/*
	************************************************** ATRIBUTES 
	*/

    #region VARIABLES
	public GameObject[]                     gChests;                    // Chest slots
    /// <summary>
    /// Init and RefreshPriceColors index these slots in parallel with gold_pack_cost_in_gems, and
    /// BtnBuyGold uses the same index for gold_pack_quantity and tGoldSprites, so a slot count
    /// above those array lengths throws.
    /// </summary>
    public GameObject[]                     gGolds;                     // Gold slots
    /// <summary>
    /// BtnBuyGems maps slot i to gem_product_ids[i], while OnInitialized shows the price of
    /// products.all[i], so slot order has to match the catalog order for each slot to show its own
    /// price.
    /// </summary>
    public GameObject[]                     gGems;                      // Gem slots
    public UIChestDetails                   wdwChestDetail;             // Detalles del cofre
	public WdwChestOpen						wdwChestOpen;               // Chest open
    public WdwGoldConfirmBuy                wdwConfirmBuy;              // Ventana con la que se confirma la compra
    public Sprite[]                         tGoldSprites;               // Sprites de los slots de oro
    public Sprite                           tBtnActive;                 // Active purchase button sprite
    public Sprite                           tBtnDisabled;               // Disabled purchase button sprite
    public GameObject                       wdwLocked;                  // Window of locked store
    public GameObject                       wdwStoreContent;            // Window of the active store
    public GameObject                       wdwScrollContent;           // Window of the scroll content
    /// <summary>
    /// Chest slot i sells mBuyableChests[i], so gChests may hold at most two entries. The type's
    /// int value, not the slot index, is passed to the click handler and used as the row of the
    /// Chest price and card tables.
    /// </summary>
    private Chest.Type[]                    mBuyableChests = new Chest.Type[2]{ Chest.Type.Silver, Chest.Type.Gold }; // Chofres que se pueden comprar
    /// <summary>
    /// Stays null until OnInitialized runs, and BtnBuyGems checks for that before starting a
    /// purchase.
    /// </summary>
    private IStoreController                mStorecontroller;           //Referencia al a store controller de IAP

    /*----------  PRODUCTOS Y PRECIOS  ----------*/
    // Ordered in the same order as they appear in the product catalog
    // 80-500-1200- 2500- 6500 - 14000
    public static int[]       gold_pack_cost_in_gems = {  60, 500, 4500 };
	/// <summary>
	/// Parallel to gold_pack_cost_in_gems, so index 1 trades 500 gems for 10000 gold.
	/// </summary>
	public static int[]		  gold_pack_quantity = { 1000, 10000, 100000 };
    /// <summary>
    /// Parallel to gem_product_ids. ProcessPurchase credits entry i when product i is bought, so
    /// "1200_gems" adds 1200.
    /// </summary>
    public static int[]       gems_pack_quantity = { 80, 500, 1200, 2500, 6500, 14000 };
    //               En el orden en el que aparecen en la game catalog
    private static string[]   gem_product_ids = { "80_gems", "500_gems", "1200_gems", "2500_gems", "6500_gems", "14000_gems" };
    /// <summary>
    /// Same index as gem_product_ids. IAPInitialize attaches these per-store IDs to each generic ID
    /// under the Google Play and Mac App Store names.
    /// </summary>
    private static string[]   google_play_gem_product_ids = { "80_gems_google", "500_gems_google", "1200_gems_google", "2500_gems_google", "6500_gems_google", "14000_gems_google"};
    private static string[]   ios_gem_product_ids = { "80_gems_ios", "500_gems_ios", "1200_gems_ios", "2500_gems_ios", "6500_gems_ios", "14000_gems_ios"};

    /*----------  CHECKPOINTS  ----------*/
    // Precios de cada checkpoint
    public static int[] checkpont_base_cost = { 100, 100, 100, 100, 100, 100 };
    // Cantidad que se incrementa el precio cada vez que usas un checkpoint
    public static int[] checkpont_retry_increase = { 100, 100, 100, 100, 100, 100 };
    #endregion

    /*
	************************************************** MONOBEHAVIOUR FUNCTIONS
	*/

    #region MONOBEHAVIOUR_FUNCTIONS
	void Awake () {}
	/// <summary>
	/// Init runs first so the gem slots already show the disabled sprite and connecting text before
	/// the asynchronous OnInitialized can overwrite them.
	/// </summary>
	void Start () {
        Init();
        IAPInitialize();
	}
    
	// Update is called once per frame
	void Update () {
	}
    
    // Called when the script is re/activated
    void OnEnable() {
        // Re-evaluated on every activation, so the store unlocks once the last unlocked level
        // index reaches 3. The colour refresh also picks up gem changes made while the window was
        // hidden.
        if(GameProgress.GetLastUnlockedLevel() >= 3) {
            wdwLocked.SetActive(false);
            wdwStoreContent.SetActive(true);
        }
        else {
            wdwLocked.SetActive(true);
            wdwStoreContent.SetActive(false);
        }
        RefreshPriceColors();
    }
    #endregion

    /*
    ************************************************** METHODS
    */

    #region METHODS
	// Show the page of coin packs
	public void MoveToCoinPacks() {
		GameNewMainMenu.self.BtnStore(); // Close story
		// Tweens the scroll content over 0.4 s to a fixed anchored x and keeps the current y.
		// MoveToGemPacks does the same with a different x.
		MyTween.MoveToAnchored (wdwScrollContent, new Vector3(-616, wdwScrollContent.GetComponent<RectTransform>().anchoredPosition.y, 0), 0.4f);
	}
	
	// Show the page of gem packs
	public void MoveToGemPacks() {
		GameNewMainMenu.self.BtnStore(); // Close story
		MyTween.MoveToAnchored (wdwScrollContent, new Vector3(-2000, wdwScrollContent.GetComponent<RectTransform>().anchoredPosition.y, 0), 0.4f);
	}

    private void Init() {
        // Get and set the buttons
        int i;

        // Chests
        for (i = 0; i < gChests.Length; i++) {
            if(gChests[i].GetComponent<UIButtonOnX>() == null) {
                gChests[i].AddComponent<UIButtonOnX>();
            }
            // The price comes from chest_prices_in_store[chest type, last unlocked country], the
            // same cell that RefreshPriceColors, BtnBuyChest and BtnConfirmBuyChest read.
            gChests[i].GetComponent<GameObjectContainer>().gos[0].GetComponent<Text>().text = Chest.chest_prices_in_store[((int)mBuyableChests[i]), GameProgress.GetLastUnlockedCountry()].ToString();

            gChests[i].AddComponent<UIButtonOnX>();
            // The handler is named as a string, so renaming BtnBuyChest means changing this
            // argument as well.
            gChests[i].GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, this.gameObject, "BtnBuyChest", (int)mBuyableChests[i]);
        }

        // Golds
        for (i = 0; i < gGolds.Length; i++) {
            if(gGolds[i].GetComponent<UIButtonOnX>() == null) {
                gGolds[i].AddComponent<UIButtonOnX>();
            }
            gGolds[i].GetComponent<GameObjectContainer>().gos[0].GetComponent<Text>().text = gold_pack_cost_in_gems[i].ToString();

            gGolds[i].AddComponent<UIButtonOnX>();
            // Passes the slot index, which BtnBuyGold and BtnConfirmBuyGold use with the parallel
            // gold arrays.
            gGolds[i].GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, this.gameObject, "BtnBuyGold", i);
        }

        // Gems
        for (i = 0; i < gGems.Length; i++) {
            // Gem buttons start disabled, and only OnInitialized switches a slot to tBtnActive
            // when its product is available.
            gGems[i].GetComponent<Image>().sprite = tBtnDisabled; // Btn inactive by default
            if(gGems[i].GetComponent<UIButtonOnX>() == null) {
                gGems[i].AddComponent<UIButtonOnX>();
            }
            // Only a slot with a child named "Cost" gets placeholder text and a click binding to
            // BtnBuyGems.
            Transform gGemCostView = gGems[i].transform.Find("Cost");
            if(gGemCostView != null) {
                // OnInitialized replaces this text with the price or NOT_AVAILABLE. If
                // initialization fails, the text stays as it is.
                gGemCostView.GetComponent<Text>().text = LangManager.GetTranslation("STORE_CONNECTING");
                gGems[i].AddComponent<UIButtonOnX>();
                gGems[i].GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, this.gameObject, "BtnBuyGems", i);
            }
        }

        RefreshPriceColors();
    }

    // Refresh the colors of the prices
    //    If you dont have enough money, it's red
    //    If you have enough money, it's a golden color
    private void RefreshPriceColors() {
        for (int i = 0; i < gChests.Length; i++) {
            // Strictly greater means the player can't afford it, so an exact balance counts as
            // affordable, matching the >= checks in the buy methods. In that case the price turns
            // red and the gos[1] animator stops.
            if(Chest.chest_prices_in_store[((int)mBuyableChests[i]), GameProgress.GetLastUnlockedCountry()] > GameProgress.self.gems) {
                gChests[i].GetComponent<GameObjectContainer>().gos[0].GetComponent<Text>().color = GameNewMainMenu.self.eColorNotEnoughMoney;
                gChests[i].GetComponent<GameObjectContainer>().gos[1].GetComponent<Animator>().enabled = false;
            }
            else {
                gChests[i].GetComponent<GameObjectContainer>().gos[0].GetComponent<Text>().color = Color.white;
                gChests[i].GetComponent<GameObjectContainer>().gos[1].GetComponent<Animator>().enabled = true;
            }
        }
        for (int i = 0; i < gGolds.Length; i++) {
            if(gold_pack_cost_in_gems[i] > GameProgress.self.gems) {
                gGolds[i].GetComponent<GameObjectContainer>().gos[0].GetComponent<Text>().color = GameNewMainMenu.self.eColorNotEnoughMoney;
                gGolds[i].GetComponent<GameObjectContainer>().gos[1].GetComponent<Animator>().enabled = false;
            }
            else {
                gGolds[i].GetComponent<GameObjectContainer>().gos[0].GetComponent<Text>().color = Color.white;
                gGolds[i].GetComponent<GameObjectContainer>().gos[1].GetComponent<Animator>().enabled = true;
            }
        }
    }

    // We click on a chest to buy in the store
    private void BtnBuyChest(int btnIndex) {
        // btnIndex is the Chest.Type value, so it selects rows in chest_card_amount and
        // chest_prices_in_store and the closed-chest sprite.
        SoundManager.PlayFX(SoundManager.SFX.Click);
        
        // Chest details
        wdwChestDetail.gBtnBuy.gameObject.SetActive(true);
        wdwChestDetail.gBtnUnlockOpen.gameObject.SetActive(false);

        wdwChestDetail.gRemainingTimeTitle.text = string.Empty;
        wdwChestDetail.gRemainingTime.text = LangManager.GetTranslation("OPEN_NOW");
        wdwChestDetail.gCardQuantity.text = "X" + Chest.chest_card_amount[btnIndex, GameProgress.GetLastUnlockedCountry()];
        // Guaranteed rare and epic counts come from integer division. With 20 cards and a
        // threshold of 6, the label shows X3. Below the threshold, the row is hidden.
        if(Chest.chest_card_amount[btnIndex, GameProgress.GetLastUnlockedCountry()] >= CardManager.card_rarity_probability[0]) {
            wdwChestDetail.gAlMenos.SetActive(true);
            wdwChestDetail.gCardRareQuantity.transform.parent.gameObject.SetActive(true);
            wdwChestDetail.gCardRareQuantity.text = "X" + (Chest.chest_card_amount[btnIndex, GameProgress.GetLastUnlockedCountry()] / CardManager.card_rarity_probability[0]);
        }
        else {
            wdwChestDetail.gAlMenos.SetActive(false);
            wdwChestDetail.gCardRareQuantity.transform.parent.gameObject.SetActive(false);   
        }
        if(Chest.chest_card_amount[btnIndex, GameProgress.GetLastUnlockedCountry()] >= CardManager.card_rarity_probability[1]) {
            wdwChestDetail.gCardEpicQuantity.transform.parent.gameObject.SetActive(true);
            wdwChestDetail.gCardEpicQuantity.text = "X" + (Chest.chest_card_amount[btnIndex, GameProgress.GetLastUnlockedCountry()] / CardManager.card_rarity_probability[1]);
        }
        else {
            wdwChestDetail.gCardEpicQuantity.transform.parent.gameObject.SetActive(false);
        }
        wdwChestDetail.gChestImage.sprite = ChestManager.self.tChestSpritesClosed[btnIndex];
        wdwChestDetail.gChestName.text = ChestManager.GetChestName((Chest.Type)btnIndex);
        wdwChestDetail.gCost.text = Chest.chest_prices_in_store[btnIndex, GameProgress.GetLastUnlockedCountry()].ToString();
        // Set the button to confirm the buy
        if(GameProgress.self.gems >= Chest.chest_prices_in_store[btnIndex, GameProgress.GetLastUnlockedCountry()]) {
            wdwChestDetail.gBtnBuy.interactable = true;
            wdwChestDetail.gBtnBuy.GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, this.gameObject, "BtnConfirmBuyChest", btnIndex);
        }
        else {
            wdwChestDetail.gBtnBuy.interactable = false;
        }
        wdwChestDetail.gameObject.SetActive(true);
    }

    private void BtnConfirmBuyChest(int btnIndex) {
        // The balance is checked again because it can change between opening the detail window and
        // confirming. Opening the chest window happens before the gems are deducted.
        if(GameProgress.self.gems >= Chest.chest_prices_in_store[btnIndex, GameProgress.GetLastUnlockedCountry()]) {
            wdwChestDetail.gameObject.SetActive(false);
            wdwChestOpen.gameObject.SetActive(true);
            wdwChestOpen.Open(new Chest((Chest.Type)btnIndex));
            GameProgress.self.gems -= Chest.chest_prices_in_store[btnIndex, GameProgress.GetLastUnlockedCountry()];

            // Logs the gem spend with the chest type name as the item ID. Price colours refresh
            // afterwards because the balance dropped.
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Gems", Chest.chest_prices_in_store[btnIndex, GameProgress.GetLastUnlockedCountry()], "Store", ((Chest.Type)btnIndex).ToString());
            
            RefreshPriceColors();
        }
    }

    private void BtnBuyGold(int btnIndex) {
        SoundManager.PlayFX(SoundManager.SFX.Click);
        // Fills the shared confirm window from the parallel gold arrays at btnIndex, and
        // SetNativeSize resizes the image to each pack's sprite.
        wdwConfirmBuy.gImage.sprite = tGoldSprites[btnIndex];
        wdwConfirmBuy.gImage.SetNativeSize();
        
        wdwConfirmBuy.gQuestionText.text = LangManager.GetTranslation ("BUY") + " " + gold_pack_quantity[btnIndex] + " " + LangManager.GetTranslation ("GOLD COINS?");
        wdwConfirmBuy.gCost.text = gold_pack_cost_in_gems[btnIndex].ToString();

        // Configuring buy button
        if(GameProgress.self.gems >= gold_pack_cost_in_gems[btnIndex]) {
            wdwConfirmBuy.gBtnBuy.GetComponent<Button>().interactable = true;
            wdwConfirmBuy.gBtnBuy.GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, this.gameObject, "BtnConfirmBuyGold", btnIndex);
        }
        else {
            wdwConfirmBuy.gBtnBuy.GetComponent<Button>().interactable = false;
            // Clears the binding to a null target, so a confirm handler bound for an earlier,
            // affordable pack can't fire.
            wdwConfirmBuy.gBtnBuy.GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, null, string.Empty, 0);
        }
        wdwConfirmBuy.gameObject.SetActive(true);
    }

    private void BtnConfirmBuyGold(int btnIndex) {
        // Gold is added and gems deducted only after the re-check. Two analytics events then
        // record the gem sink and gold source, each using the quantity as the item ID.
        if(GameProgress.self.gems >= gold_pack_cost_in_gems[btnIndex]) {
            GameProgress.self.gold += gold_pack_quantity[btnIndex];
            GameProgress.self.gems -= gold_pack_cost_in_gems[btnIndex];
            wdwConfirmBuy.gameObject.SetActive(false);
            SoundManager.PlayFX(SoundManager.SFX.BuySlot);
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Gems", gold_pack_cost_in_gems[btnIndex], "StoreBuyGold", gold_pack_quantity[btnIndex].ToString());
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Gold", gold_pack_quantity[btnIndex], "StoreBuyGold", gold_pack_quantity[btnIndex].ToString());
            RefreshPriceColors();
        }
    }
    
    private void BtnBuyGems(int btnIndex) {
        // A click does nothing until the controller exists, when the index is past the product
        // list, or when the store reports the product unavailable.
        if(mStorecontroller != null && btnIndex < gem_product_ids.Length) {
            if(mStorecontroller.products.WithID(gem_product_ids[btnIndex]).availableToPurchase) {
                OnPurchaseClicked(gem_product_ids[btnIndex]);
            }
        }
    }
    #endregion

    /*
	************************************************** IAP
	*/

    #region IAPWorkFlow
    //Inicializa el editor de compras
    private void IAPInitialize(){
        // Each gem pack is registered as a consumable under its generic ID, which keeps it
        // purchasable repeatedly, together with its Google Play and App Store IDs.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for(int i = 0; i < gem_product_ids.Length; i++) {
            builder.AddProduct(gem_product_ids[i], ProductType.Consumable, new IDs {
                { google_play_gem_product_ids[i], GooglePlay.Name },
                { ios_gem_product_ids[i],         MacAppStore.Name }
            });
        }
        // Initialization is asynchronous and ends in either OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this,builder);
    }
    
    //Un metodo de IStoreListener que busca el resultado de la conexion con el store de Google Play o iOS
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        this.mStorecontroller = controller;

        // let's set the prices in google play
        for (int i = 0; i < gGems.Length; i++) {
            // Slots beyond the number of store products, or whose product is unavailable, get the
            // disabled sprite and NOT_AVAILABLE. The others get the active sprite.
            if(i >= mStorecontroller.products.all.Length || !controller.products.all[i].availableToPurchase) {
                gGems[i].GetComponent<Image>().sprite = tBtnDisabled;
                foreach (Transform child in gGems[i].transform) {
                    if(child.name == "Cost") {
                        child.GetComponent<Text>().text = LangManager.GetTranslation("NOT_AVAILABLE");
                    }
                }
            }
            else {
                gGems[i].GetComponent<Image>().sprite = tBtnActive;
                foreach (Transform child in gGems[i].transform) {
                    if(child.name == "Cost") {
                        // The price string is already localized by the store, e.g. in the player's
                        // currency.
                        child.GetComponent<Text>().text = controller.products.all[i].metadata.localizedPriceString;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Failure is ignored, so gem slots keep the disabled sprite and connecting text, and
    /// BtnBuyGems stays inert because the controller is null.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error){}

    /// <summary>
    /// There is no null check here, so a caller must make sure initialization has finished first,
    /// as BtnBuyGems does.
    /// </summary>
    public void OnPurchaseClicked(string productId){ mStorecontroller.InitiatePurchase(productId); }
    
    /// <summary>
    /// Finds the bought product by generic ID, credits the matching pack, saves progress at once,
    /// and refreshes colours.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        
        // give him a prize!
        for(int i = 0; i < gem_product_ids.Length; i++) {
            if(gem_product_ids[i] == e.purchasedProduct.definition.id) {
                GameProgress.self.gems += gems_pack_quantity[i];
                GameProgress.self.Save();
                SoundManager.PlayFX(SoundManager.SFX.BuySlot);
                // Revenue is sent in hundredths with the fraction truncated, e.g. a localized
                // price of 4.99 becomes 499.
                GameAnalytics.NewBusinessEvent(e.purchasedProduct.metadata.isoCurrencyCode,
                                               (int)(e.purchasedProduct.metadata.localizedPrice * 100),
                                               "Gems",
                                               e.purchasedProduct.definition.storeSpecificId,
                                               "WdwStore");
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Gems", gems_pack_quantity[i], "BuyedOnStore", e.purchasedProduct.definition.storeSpecificId);
                RefreshPriceColors();
                // Complete tells Unity IAP the purchase has been delivered, so it is not reported
                // again.
                return PurchaseProcessingResult.Complete;
            }
        }

        // Error! He didn't get anything!
        Debug.LogError("[WdwStore] El jugador ha comprado un producto y NO se lo hemos dado.");
        // Pending leaves the transaction unfinished, so Unity IAP can deliver it to
        // ProcessPurchase again later.
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Only the PurchasingUnavailable case is singled out, and its branch is empty, so the player
    /// gets no feedback for any failure reason.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
        if (p == PurchaseFailureReason.PurchasingUnavailable) {
            // IAP is disabled in the game configuration.
        }
    }
    #endregion
}
