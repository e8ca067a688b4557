/*
 * Drives the chest screen: a row of pile slots mirrored from ChestManager.self.chestPile, plus a
 * free ark and a skull ark that appear once the player is past a set level. Refresh redraws every
 * slot from each chest's state, and SlowUpdate, repeated once a second while the object is
 * enabled, rewrites only the countdowns and gem costs. Clicking a slot fills the detail window,
 * whose buttons are rebound to BtnConfirmBuyChest for that slot. BtnConfirmBuyChest either starts
 * an unlock or charges gems, hands the chest to the open window and clears the slot. A short star
 * animation moves pending skull-chest progress onto the skull bar before the real state is
 * redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Screen controller for the chest pile and the free and skull arks; it keeps one live instance in
/// self.
/// </summary>
public class WdwChest : MonoBehaviour
{
    /// <summary>
    /// The free and skull arks are shown only when the last unlocked level is strictly greater than
    /// this, so from level 8 on.
    /// </summary>
    public const int UNLOCK_FREE_SKULL_ARK_LEVEL = 7;

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static WdwChest self;

    /// <summary>
    /// Slot widgets indexed in step with chestPile: slot i always shows chestPile[i], so this array
    /// needs at least as many entries as the pile.
    /// </summary>
    public UIPileChest[] gChests;
    public UIPileChest gFreeArk;
    public UIPileChest gSkullArk;
    /// <summary>
    /// Holds the same array ChestManager owns, taken once in Start. Writing a null here empties
    /// that slot for ChestManager as well.
    /// </summary>
    public Chest[] chestPile;

    /// <summary>
    /// These colours tint both a slot's background and, for locked slots, its status text.
    /// </summary>
    public Color32 eBgChestLocked;
    public Color32 eBgChestUnlocking;
    public Color32 eBgChestUnlocked;


    /// <summary>
    /// Guards the one-time setup in Start, which Refresh also calls.
    /// </summary>
    bool mInited;

    public UIChestDetails wdwChestDetail;
    public WdwChestOpen wdwChestOpen;

    /// <summary>
    /// Index of the last clicked slot. SlowUpdate uses it to keep the detail window's countdown
    /// current while that window is open.
    /// </summary>
    int mSelectedChest;

    /// <summary>
    /// Count of stars still to be animated into the skull bar. While above zero, Refresh plays the
    /// star animation instead of drawing the final bar, and each SkullTextShake lowers it by one.
    /// </summary>
    public int mStarsToSkullChest;
    /// <summary>
    /// Index into MapGenerator.self.mLevelDots; the stars start from the screen position of that
    /// level dot.
    /// </summary>
    public int mStarsToSkullChestLevel = -1;
    public GameObject pSkullChestStarAnim;
    public GameObject pSkullChestStarRays;
    /// <summary>
    /// Holds the spawned star and ray objects in pairs: star at even indexes, its ray at the next
    /// odd one.
    /// </summary>
    GameObject[] mSkullChestAnimationObjects;
    /// <summary>
    /// Next free index in mSkullChestAnimationObjects. Each spawned star advances it by two.
    /// </summary>
    int mSkullChestAnimationObjectsIndex;

    //TEST PURPOSE
    public bool eEditorTestAnimation;


    void Awake()
    {
        self = this;
    }

    /// <summary>
    /// Refresh also calls Start, because Unity runs OnEnable before Start on first activation. The
    /// mInited flag keeps the wiring below to a single run.
    /// </summary>
    void Start()
    {
        if (!mInited)
        {
            // Binds the screen to ChestManager's pile array by reference, so later changes made
            // here are seen by the manager.
            chestPile = ChestManager.self.chestPile;

            for (int i = 0; i < gChests.Length; i++)
            {
                // Each slot's click sends its own index to BtnClickPileChest.
                gChests[i].GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, gameObject, "BtnClickPileChest", i);
            }

            gFreeArk.GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, gameObject, "BtnClickFreeArk", 0);
            gSkullArk.GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, gameObject, "BtnClickSkullArk", 0);

            mInited = true;
        }
    }

    /// <summary>
    /// Updates only the time and cost texts that change as time passes. Called every second by
    /// InvokeRepeating and once at the end of Refresh, so timers show at once rather than after the
    /// first tick.
    /// </summary>
    void SlowUpdate()
    {
        for (int i = 0; i < chestPile.Length; i++)
        {
            // Only slots in the Unlocking state get a live timer and gem cost. Locked and unlocked
            // slots keep what Refresh drew.
            if (chestPile[i] != null && chestPile[i].mState == Chest.State.Unlocking)
            {
                TimeSpan t = chestPile[i].GetOpenTime();

                // When no time is left, nothing is rewritten here, so the texts keep their last
                // values.
                if (t.TotalMinutes > 0)
                {
                    gChests[i].gCost.gameObject.SetActive(true);
                    gChests[i].gCost.text = chestPile[i].GetGemOpenCost().ToString();
                    // The cost turns the not-enough-money colour when it is above the player's
                    // gems. For example, a cost of 12 with 10 gems shows it in that colour.
                    if (chestPile[i].GetGemOpenCost() > GameProgress.self.gems)
                    {
                        gChests[i].gCost.color = GameNewMainMenu.self.eColorNotEnoughMoney;
                    }
                    else
                    {
                        gChests[i].gCost.color = Color.white;
                    }

                    gChests[i].gTimeText.gameObject.SetActive(true);
                    // Picks the format from the largest unit. 90 minutes shows "1H 30M", 125
                    // seconds shows "2M 5S", and 30 seconds (0.5 minutes, still above zero) shows
                    // "30S". The rich-text size tags shrink the unit letters.
                    if (t.TotalMinutes > 59)
                        gChests[i].gTimeText.text = t.Hours + "<size=20>H</size> " + t.Minutes + "<size=20>M</size>";
                    else if (t.TotalSeconds > 59)
                        gChests[i].gTimeText.text = t.Minutes + "<size=20>M</size> " + t.Seconds + "<size=20>S</size>";
                    else
                    {
                        gChests[i].gTimeText.text = t.Seconds + "<size=20>S</size>";
                    }
                }
            }
        }

        // The arks use the same three-way format as the slots, under a translated "NEXT_IN"
        // heading, and only while regenerating.
        Chest freeChest = ChestManager.self.mFreeChest;
        Chest skullChest = ChestManager.self.mSkullChest;
        if (freeChest.mState == Chest.State.Regenerating)
        {
            TimeSpan t = freeChest.GetOpenTime();
            if (t.TotalMinutes > 0)
            {
                if (t.TotalMinutes > 59)
                    gFreeArk.gStatusText.text = "<size=22>" + LangManager.GetTranslation("NEXT_IN") + "</size>\n" + t.Hours + "<size=22>H</size> " + t.Minutes + "<size=22>M</size>";
                else if (t.TotalSeconds > 59)
                    gFreeArk.gStatusText.text = "<size=22>" + LangManager.GetTranslation("NEXT_IN") + "</size>\n" + t.Minutes + "<size=22>M</size> " + t.Seconds + "<size=22>S</size>";
                else
                {
                    gFreeArk.gStatusText.text = "<size=22>" + LangManager.GetTranslation("NEXT_IN") + "</size>\n" + t.Seconds + "<size=22>S</size>";
                }
            }
        }

        if (skullChest.mState == Chest.State.Regenerating)
        {
            TimeSpan t = skullChest.GetOpenTime();
            if (t.TotalMinutes > 0)
            {
                if (t.TotalMinutes > 59)
                    gSkullArk.gStatusText.text = "<size=22>" + LangManager.GetTranslation("NEXT_IN") + "</size>\n" + t.Hours + "<size=22>H</size> " + t.Minutes + "<size=22>M</size>";
                else if (t.TotalSeconds > 59)
                    gSkullArk.gStatusText.text = "<size=22>" + LangManager.GetTranslation("NEXT_IN") + "</size>\n" + t.Minutes + "<size=22>M</size> " + t.Seconds + "<size=22>S</size>";
                else
                {
                    gSkullArk.gStatusText.text = "<size=22>" + LangManager.GetTranslation("NEXT_IN") + "</size>\n" + t.Seconds + "<size=22>S</size>";
                }
            }
        }

        // Keeps the open detail window's countdown live for the selected slot whenever that chest
        // is not Locked.
        if (wdwChestDetail.gameObject.activeSelf && chestPile[mSelectedChest].mState != Chest.State.Locked)
        {
            TimeSpan t = chestPile[mSelectedChest].GetOpenTime();

            if (t.TotalMinutes > 0)
            {
                if (t.TotalMinutes > 59)
                    wdwChestDetail.gRemainingTime.text = t.Hours + "<size=32>H</size> " + t.Minutes + "<size=32>M</size>";
                else if (t.TotalSeconds > 59)
                    wdwChestDetail.gRemainingTime.text = t.Minutes + "<size=32>M</size> " + t.Seconds + "<size=32>S</size>";
                else
                {
                    wdwChestDetail.gRemainingTime.text = t.Seconds + "<size=32>S</size>";
                }
            }
        }
    }

    /// <summary>
    /// Opens the detail window for a slot, or opens the chest at once if it is already Unlocked.
    /// Clicking an empty (null) slot does nothing.
    /// </summary>
    public void BtnClickPileChest(int index)
    {
        mSelectedChest = index;
        if (chestPile[index] != null)
        {
            // Both detail buttons are rebound on every click, so they always act on the slot that
            // was clicked last.
            wdwChestDetail.gBtnBuy.GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, gameObject, "BtnConfirmBuyChest", index);
            wdwChestDetail.gBtnUnlockOpen.GetComponent<UIButtonOnX>().Set(UIButtonOnX.EventTypes.Click, gameObject, "BtnConfirmBuyChest", index);

            switch (chestPile[index].mState)
            {
                // A locked chest can only start unlocking when no other chest is unlocking.
                // Otherwise the window offers to skip straight to opening for gems.
                case Chest.State.Locked:

                    SoundManager.PlayFX(SoundManager.SFX.Click);

                    TimeSpan t;
                    if (ChestManager.IsAnyChestUnlocking())
                    {
                        wdwChestDetail.gBtnBuy.gameObject.SetActive(true);
                        wdwChestDetail.gBtnUnlockOpen.gameObject.SetActive(false);

                        wdwChestDetail.gRemainingTimeTitle.text = LangManager.GetTranslation("CANT_UNLOCK_OTHER_UNLOCKING");
                        wdwChestDetail.gRemainingTime.text = string.Empty;

                        // This is set true and then decided again below by the gem check; the
                        // check is what takes effect.
                        wdwChestDetail.gBtnBuy.interactable = true;

                        // The chained assignment writes the cost into the detail window and into
                        // the slot's own cost text as well.
                        wdwChestDetail.gCost.text = gChests[index].gCost.text = chestPile[index].GetGemOpenCost().ToString();
                        if (GameProgress.self.gems >= chestPile[index].GetGemOpenCost())
                        {
                            wdwChestDetail.gBtnBuy.interactable = true;
                            wdwChestDetail.gCost.color = Color.white;
                        }
                        else
                        {
                            wdwChestDetail.gBtnBuy.interactable = false;
                            wdwChestDetail.gCost.color = GameNewMainMenu.self.eColorNotEnoughMoney;
                        }
                    }
                    else
                    {
                        // No other chest is unlocking, so the window offers a free unlock start
                        // and shows how long the full unlock would take.
                        wdwChestDetail.gBtnBuy.gameObject.SetActive(false);
                        wdwChestDetail.gBtnUnlockOpen.gameObject.SetActive(true);

                        wdwChestDetail.gBtnUnlockText.text = LangManager.GetTranslation("START_UNLOCK");
                        wdwChestDetail.gRemainingTimeTitle.text = LangManager.GetTranslation("REMAINING_TIME");
                        t = chestPile[index].GetOpenTime();
                        if (t.TotalMinutes > 0)
                        {
                            if (t.TotalMinutes > 59)
                                wdwChestDetail.gRemainingTime.text = t.Hours + "<size=32>H</size> " + t.Minutes + "<size=32>M</size>";
                            else if (t.TotalSeconds > 59)
                                wdwChestDetail.gRemainingTime.text = t.Minutes + "<size=32>M</size> " + t.Seconds + "<size=32>S</size>";
                            else
                            {
                                wdwChestDetail.gRemainingTime.text = t.Seconds + "<size=32>S</size>";
                            }
                        }
                    }
                    break;
                // While unlocking, the window offers to finish early for gems. The countdown
                // itself is filled in by SlowUpdate within the next second.
                case Chest.State.Unlocking:

                    SoundManager.PlayFX(SoundManager.SFX.Click);

                    wdwChestDetail.gBtnBuy.gameObject.SetActive(true);
                    wdwChestDetail.gBtnUnlockOpen.gameObject.SetActive(false);

                    wdwChestDetail.gRemainingTimeTitle.text = LangManager.GetTranslation("REMAINING_TIME"); ;
                    wdwChestDetail.gRemainingTime.text = string.Empty;

                    wdwChestDetail.gCost.text = chestPile[index].GetGemOpenCost().ToString();
                    if (chestPile[index].GetGemOpenCost() > GameProgress.self.gems)
                    {
                        wdwChestDetail.gCost.color = GameNewMainMenu.self.eColorNotEnoughMoney;
                    }
                    else
                    {
                        wdwChestDetail.gCost.color = Color.white;
                    }

                    break;
                case Chest.State.Unlocked:
                    // Unlocked chests skip the detail window entirely and open straight away; the
                    // return also skips the reward texts below.
                    BtnConfirmBuyChest(index);
                    return;
            }

            // The lower gold bound uses the country where the chest was obtained, and the upper
            // bound uses the player's last unlocked country.
            wdwChestDetail.gGoldQuantity.text = Chest.chest_gold_min[(int)chestPile[index].mType, (int)chestPile[index].mCountryObtained] + " - " + Chest.chest_gold_max[(int)chestPile[index].mType, GameProgress.GetLastUnlockedCountry()];

            wdwChestDetail.gCardQuantity.text = "X" + Chest.chest_card_amount[(int)chestPile[index].mType, (int)chestPile[index].mCountryObtained];

            // The rare line is shown only when the card count reaches card_rarity_probability[0].
            // The count shown is the card amount divided by that value; for example, 20 cards with
            // a value of 10 show "X2".
            if (Chest.chest_card_amount[(int)chestPile[index].mType, (int)chestPile[index].mCountryObtained] >= CardManager.card_rarity_probability[0])
            {
                wdwChestDetail.gAlMenos.SetActive(true);
                wdwChestDetail.gCardRareQuantity.transform.parent.gameObject.SetActive(true);
                wdwChestDetail.gCardRareQuantity.text = "X" + Chest.chest_card_amount[(int)chestPile[index].mType, (int)chestPile[index].mCountryObtained] / CardManager.card_rarity_probability[0];
            }
            else
            {
                wdwChestDetail.gAlMenos.SetActive(false);
                wdwChestDetail.gCardRareQuantity.transform.parent.gameObject.SetActive(false);
            }

            // The epic line follows the same rule using card_rarity_probability[1].
            if (Chest.chest_card_amount[(int)chestPile[index].mType, (int)chestPile[index].mCountryObtained] >= CardManager.card_rarity_probability[1])
            {
                wdwChestDetail.gCardEpicQuantity.transform.parent.gameObject.SetActive(true);
                wdwChestDetail.gCardEpicQuantity.text = "X" + Chest.chest_card_amount[(int)chestPile[index].mType, (int)chestPile[index].mCountryObtained] / CardManager.card_rarity_probability[1];
            }
            else
            {
                wdwChestDetail.gCardEpicQuantity.transform.parent.gameObject.SetActive(false);
            }

            wdwChestDetail.gChestImage.sprite = ChestManager.self.tChestSpritesClosed[(int)chestPile[index].mType];
            wdwChestDetail.gChestName.text = ChestManager.GetChestName(chestPile[index].mType);

            // The window is activated last, after every field has been filled.
            wdwChestDetail.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The index argument comes from the button binding made in Start. Only an Unlocked free chest
    /// reacts to a click.
    /// </summary>
    public void BtnClickFreeArk(int i)
    {
        Chest c = ChestManager.self.mFreeChest;

        if (c.mState == Chest.State.Unlocked)
        {
            wdwChestOpen.gameObject.SetActive(true);
            wdwChestOpen.Open(c);

            // After opening, the chest goes back to Regenerating with the current time as its new
            // start, and Refresh switches the ark to its grey look.
            c.mState = Chest.State.Regenerating;
            c.mDateObtained = DateTime.Now;
            Refresh();
        }
    }

    /// <summary>
    /// Same flow as the free ark, but for the skull chest.
    /// </summary>
    public void BtnClickSkullArk()
    {
        Chest c = ChestManager.self.mSkullChest;

        if (c.mState == Chest.State.Unlocked)
        {
            wdwChestOpen.gameObject.SetActive(true);
            wdwChestOpen.Open(c);

            c.mState = Chest.State.Regenerating;
            c.mDateObtained = DateTime.Now;
            Refresh();
        }
    }

    /// <summary>
    /// Carries out the detail window's action for a slot, depending on that chest's state.
    /// </summary>
    public void BtnConfirmBuyChest(int index)
    {
        if (chestPile[index] != null)
        {
            switch (chestPile[index].mState)
            {
                case Chest.State.Locked:

                    // While another chest is unlocking, a locked chest can only be opened by
                    // paying its full gem cost. With too few gems nothing happens and the window
                    // stays open.
                    if (ChestManager.IsAnyChestUnlocking())
                    {
                        if (GameProgress.self.gems >= chestPile[index].GetGemOpenCost())
                        {
                            GameProgress.self.gems -= chestPile[index].GetGemOpenCost();
                            // The gem spend is reported to GameAnalytics as a resource sink,
                            // tagged with the chest's state and type.
                            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Gems", chestPile[index].GetGemOpenCost(), "LockedArk", chestPile[index].mType.ToString());

                            wdwChestDetail.gameObject.SetActive(false);
                            wdwChestOpen.gameObject.SetActive(true);
                            wdwChestOpen.Open(chestPile[index]);
                            // The chest is handed to the open window before the slot is cleared.
                            // Setting the slot to null makes Refresh draw it as EMPTY.
                            chestPile[index] = null;
                            Refresh();
                        }
                    }
                    else
                    {
                        // No other chest is unlocking, so this one starts its timer now at no
                        // cost.
                        SoundManager.PlayFX(SoundManager.SFX.Click);

                        chestPile[index].mState = Chest.State.Unlocking;
                        chestPile[index].mDateObtained = DateTime.Now;
                        Refresh();
                        // Progress is saved here because only the chest state changed, with no
                        // window to open.
                        GameProgress.self.Save();
                        wdwChestDetail.gameObject.SetActive(false);
                    }

                    break;
                case Chest.State.Unlocking:

                    // Finishing an unlock early needs enough gems; otherwise nothing changes.
                    if (GameProgress.self.gems >= chestPile[index].GetGemOpenCost())
                    {
                        GameProgress.self.gems -= chestPile[index].GetGemOpenCost();
                        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Gems", chestPile[index].GetGemOpenCost(), "UnlockingArk", chestPile[index].mType.ToString());

                        wdwChestDetail.gameObject.SetActive(false);
                        wdwChestOpen.gameObject.SetActive(true);
                        wdwChestOpen.Open(chestPile[index]);
                        chestPile[index] = null;
                        Refresh();
                    }
                    break;
                // Unlocked chests open for free.
                case Chest.State.Unlocked:
                    wdwChestDetail.gameObject.SetActive(false);
                    wdwChestOpen.gameObject.SetActive(true);
                    wdwChestOpen.Open(chestPile[index]);
                    chestPile[index] = null;
                    Refresh();
                    break;
            }
        }
    }


    /// <summary>
    /// Draws the full screen, then starts the once-a-second timer refresh after a one-second delay.
    /// </summary>
    void OnEnable()
    {
        Refresh();
        InvokeRepeating("SlowUpdate", 1, 1);
    }

    void OnDisable()
    {
        // CancelInvoke stops the SlowUpdate repeat and also any pending star spawns, bar updates
        // or cleanup scheduled by the skull animation.
        CancelInvoke();

        DestroySkullChestStarAnimations();
    }

    /// <summary>
    /// Rebuilds the whole screen from current chest state. It is called after any change to a slot
    /// or ark, and it hides the detail window.
    /// </summary>
    public void Refresh()
    {
        if (wdwChestDetail.gameObject.activeSelf)
        {
            wdwChestDetail.gameObject.SetActive(false);
        }

        // Makes sure chestPile is assigned and buttons are bound, even when called before Unity
        // has run Start.
        Start();

        for (int i = 0; i < chestPile.Length; i++)
        {
            // An empty slot hides its cost, gem, image and timer, shows the translated "EMPTY"
            // label and stops all three animations.
            if (chestPile[i] == null)
            {
                gChests[i].gCost.gameObject.SetActive(false);
                gChests[i].gGem.gameObject.SetActive(false);
                gChests[i].gImage.gameObject.SetActive(false);
                gChests[i].gTimeText.gameObject.SetActive(false);

                gChests[i].gStatusText.gameObject.SetActive(true);
                gChests[i].gStatusText.text = LangManager.GetTranslation("EMPTY");

                gChests[i].GetComponent<Image>().color = Color.white;

                gChests[i].gStatusText.color = Color.white;

                gChests[i].gImage.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.None, 1, UIAnimationEffects2.AnimationsInOut.None, 1);
                gChests[i].gStatusText.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.None, 1, UIAnimationEffects2.AnimationsInOut.None, 1);
                gChests[i].gTimeText.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.None, 1, UIAnimationEffects2.AnimationsInOut.None, 1);
            }
            else
            {

                gChests[i].gImage.gameObject.SetActive(true);
                gChests[i].gImage.sprite = chestPile[i].GetSpriteClosed();
                // Each state sets its own animation, background colour and visible widgets, so a
                // slot changing state is fully redrawn.
                switch (chestPile[i].mState)
                {
                    // A locked slot shows how long an unlock would take, a pulsing "UNLOCK" label
                    // in the locked colour, and no cost.
                    case Chest.State.Locked:
                        gChests[i].gImage.transform.parent.GetComponent<UIAnimationEffects2>().StopAnimation();
                        gChests[i].gStatusText.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.Breathe, 1, UIAnimationEffects2.AnimationsInOut.None, 1);
                        gChests[i].gTimeText.transform.parent.GetComponent<UIAnimationEffects2>().StopAnimation();

                        gChests[i].GetComponent<Image>().color = eBgChestLocked;

                        gChests[i].gCost.gameObject.SetActive(false);
                        gChests[i].gGem.gameObject.SetActive(false);

                        gChests[i].gTimeText.gameObject.SetActive(true);
                        TimeSpan t = chestPile[i].GetOpenTime();
                        if (t.TotalMinutes > 59)
                            gChests[i].gTimeText.text = t.Hours + "<size=20>H</size> " + t.Minutes + "<size=20>M</size>";
                        else if (t.TotalSeconds > 59)
                            gChests[i].gTimeText.text = t.Minutes + "<size=20>M</size> " + t.Seconds + "<size=20>S</size>";
                        else
                        {
                            gChests[i].gTimeText.text = t.Seconds + "<size=20>S</size>";
                        }

                        gChests[i].gStatusText.gameObject.SetActive(true);
                        gChests[i].gStatusText.text = LangManager.GetTranslation("UNLOCK");
                        gChests[i].gStatusText.color = eBgChestLocked;
                        break;
                    // An unlocking slot shows its gem cost and timer only while time remains. With
                    // no time left it keeps its earlier widgets and only has its animations
                    // stopped.
                    case Chest.State.Unlocking:
                        gChests[i].gImage.transform.parent.GetComponent<UIAnimationEffects2>().StopAnimation();
                        gChests[i].gStatusText.transform.parent.GetComponent<UIAnimationEffects2>().StopAnimation();
                        gChests[i].gTimeText.transform.parent.GetComponent<UIAnimationEffects2>().StopAnimation();

                        t = chestPile[i].GetOpenTime();
                        if (t.TotalMinutes > 0)
                        {
                            gChests[i].GetComponent<Image>().color = eBgChestUnlocking;

                            gChests[i].gCost.gameObject.SetActive(true);
                            gChests[i].gCost.text = chestPile[i].GetGemOpenCost().ToString();
                            if (chestPile[i].GetGemOpenCost() > GameProgress.self.gems)
                            {
                                gChests[i].gCost.color = GameNewMainMenu.self.eColorNotEnoughMoney;
                            }
                            else
                            {
                                gChests[i].gCost.color = Color.white;
                            }
                            gChests[i].gGem.gameObject.SetActive(true);

                            gChests[i].gTimeText.gameObject.SetActive(true);
                            t = chestPile[i].GetOpenTime();
                            if (t.TotalMinutes > 59)
                                gChests[i].gTimeText.text = t.Hours + "<size=20>H</size> " + t.Minutes + "<size=20>M</size>";
                            else if (t.TotalSeconds > 59)
                                gChests[i].gTimeText.text = t.Minutes + "<size=20>M</size> " + t.Seconds + "<size=20>S</size>";
                            else
                            {
                                gChests[i].gTimeText.text = t.Seconds + "<size=20>S</size>";
                            }

                            gChests[i].gStatusText.gameObject.SetActive(false);
                        }
                        break;
                    // An unlocked slot bounces its image and shows "OPEN" with no cost or timer.
                    case Chest.State.Unlocked:

                        gChests[i].gImage.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.Jump, 1, UIAnimationEffects2.AnimationsInOut.None, 1);
                        gChests[i].gStatusText.transform.parent.GetComponent<UIAnimationEffects2>().StopAnimation();
                        gChests[i].gTimeText.transform.parent.GetComponent<UIAnimationEffects2>().StopAnimation();

                        gChests[i].GetComponent<Image>().color = eBgChestUnlocked;

                        gChests[i].gCost.gameObject.SetActive(false);
                        gChests[i].gGem.gameObject.SetActive(false);

                        gChests[i].gTimeText.text = string.Empty;

                        gChests[i].gStatusText.gameObject.SetActive(true);
                        gChests[i].gStatusText.text = LangManager.GetTranslation("OPEN");
                        gChests[i].gStatusText.color = Color.white;
                        break;
                }
            }
        }
        // Below the unlock level both arks are hidden. The free ark's Regenerating and Unlocked
        // states are drawn here, and its countdown comes from SlowUpdate.
        if (GameProgress.GetLastUnlockedLevel() > UNLOCK_FREE_SKULL_ARK_LEVEL)
        {
            gFreeArk.gameObject.SetActive(true);
            gSkullArk.gameObject.SetActive(true);

            Chest freeChest = ChestManager.self.mFreeChest;
            Chest skullChest = ChestManager.self.mSkullChest;
            switch (freeChest.mState)
            {
                case Chest.State.Regenerating:
                    gFreeArk.gImage.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.None, 1, UIAnimationEffects2.AnimationsInOut.None, 1);

                    // While regenerating, the ark uses a black-and-white sprite. SetNativeSize is
                    // called because the two sprites may differ in size.
                    gFreeArk.gImage.sprite = ChestManager.self.tChestSpriteFreeBW;
                    gFreeArk.gImage.SetNativeSize();
                    gFreeArk.GetComponent<Image>().color = Color.white;
                    gFreeArk.gStatusText.text = string.Empty;
                    gFreeArk.gTimeText.color = Color.white;

                    break;
                case Chest.State.Unlocked:
                    gFreeArk.gImage.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.Jump, 1, UIAnimationEffects2.AnimationsInOut.None, 1);

                    gFreeArk.gImage.sprite = freeChest.GetSpriteClosed();
                    gFreeArk.gImage.SetNativeSize();
                    gFreeArk.GetComponent<Image>().color = eBgChestUnlocked;
                    gFreeArk.gStatusText.text = LangManager.GetTranslation("OPEN") + "\n" + LangManager.GetTranslation("NOW");
                    gFreeArk.gTimeText.color = eBgChestUnlocked;
                    break;
            }

            switch (skullChest.mState)
            {
                // While regenerating, the skull ark hides its progress bar and shows the status
                // text that SlowUpdate fills with the countdown.
                case Chest.State.Regenerating:
                    gSkullArk.gImage.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.None, 1, UIAnimationEffects2.AnimationsInOut.None, 1);

                    gSkullArk.gSkullBar.gameObject.SetActive(false);
                    gSkullArk.gStatusText.gameObject.SetActive(true);

                    gSkullArk.gImage.sprite = ChestManager.self.tChestSpriteSkullBW;
                    gSkullArk.gImage.SetNativeSize();
                    gSkullArk.GetComponent<Image>().color = Color.white;
                    gSkullArk.gStatusText.text = string.Empty;
                    gSkullArk.gTimeText.color = Color.white;
                    break;
                // A locked skull chest shows its progress toward Chest.SKULL_CHEST_REQUIRED_STARS.
                // Any pending stars are animated in first, and the final bar is drawn when the
                // animation ends.
                case Chest.State.Locked:
                    gSkullArk.gImage.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.None, 1, UIAnimationEffects2.AnimationsInOut.None, 1);

                    gSkullArk.gStatusText.gameObject.SetActive(false);
                    gSkullArk.gSkullBar.gameObject.SetActive(true);

                    gSkullArk.gImage.sprite = skullChest.GetSpriteClosed();
                    gSkullArk.gImage.SetNativeSize();
                    gSkullArk.GetComponent<Image>().color = Color.white;
                    gSkullArk.gTimeText.color = eBgChestUnlocking;

                    if (mStarsToSkullChest > 0)
                        RunSkullStarsAnimation();
                    else
                        gSkullArk.gSkullBar.Set(skullChest.mSkullsCollected, Chest.SKULL_CHEST_REQUIRED_STARS);

                    break;
                // When pending stars exist, the animation runs and the "open now" look is drawn by
                // the Refresh that SkullTextShake calls once the count reaches zero.
                case Chest.State.Unlocked:

                    if (mStarsToSkullChest > 0)
                        RunSkullStarsAnimation();
                    else
                    {
                        gSkullArk.gSkullBar.Set(skullChest.mSkullsCollected, Chest.SKULL_CHEST_REQUIRED_STARS);

                        gSkullArk.gImage.transform.parent.GetComponent<UIAnimationEffects2>().Set(UIAnimationEffects2.AnimationsInOut.None, 1, UIAnimationEffects2.AnimationsLoop.Jump, 1, UIAnimationEffects2.AnimationsInOut.None, 1);

                        gSkullArk.gSkullBar.gameObject.SetActive(false);
                        gSkullArk.gStatusText.gameObject.SetActive(true);

                        gSkullArk.gImage.sprite = skullChest.GetSpriteClosed();
                        gSkullArk.gImage.SetNativeSize();
                        gSkullArk.GetComponent<Image>().color = eBgChestUnlocked;
                        gSkullArk.gStatusText.text = LangManager.GetTranslation("OPEN") + "\n" + LangManager.GetTranslation("NOW");
                        gSkullArk.gTimeText.color = eBgChestUnlocked;
                    }

                    break;
            }
        }
        else
        {
            gFreeArk.gameObject.SetActive(false);
            gSkullArk.gameObject.SetActive(false);
        }

        // Fills the live timers immediately, without waiting for the next repeated tick.
        SlowUpdate();
    }


    /// <summary>
    /// Animates mStarsToSkullChest stars from a level dot into the skull ark. The bar starts short
    /// by that many stars and climbs by one as each star lands.
    /// </summary>
    void RunSkullStarsAnimation()
    {
        gSkullArk.gSkullBar.Set(ChestManager.self.mSkullChest.mSkullsCollected - mStarsToSkullChest, Chest.SKULL_CHEST_REQUIRED_STARS);

        // Removes any star objects left from an earlier run before the array is replaced.
        DestroySkullChestStarAnimations();

        mSkullChestAnimationObjects = new GameObject[mStarsToSkullChest * 2]; //each star has 2 objects to destroy: star anim + ray anim
        mSkullChestAnimationObjectsIndex = 0;

        // All spawns fit in one second, starting half a second in. With 4 stars the interval is
        // 0.25, so spawns happen at 0.5, 0.75, 1.0 and 1.25 seconds.
        float timeInterval = 1.0f / mStarsToSkullChest;
        float timeBegin = 0.5f;
        for (int i = 0; i < mStarsToSkullChest; i++)
        {
            Invoke("SpawnSkullChestStar", timeBegin + (timeInterval * i));
        }

        // Each star lands one second after spawning, so the last landing comes before 2.5 seconds
        // and this cleanup at 3 seconds follows every landing.
        Invoke("DestroySkullChestStarAnimations", 3.0f);
    }

    /// <summary>
    /// Creates one star and its ray. Each call fills two array entries, matching the two-per-star
    /// size set in RunSkullStarsAnimation.
    /// </summary>
    void SpawnSkullChestStar()
    {
        mSkullChestAnimationObjects[mSkullChestAnimationObjectsIndex] = Instantiate(pSkullChestStarAnim, gSkullArk.transform) as GameObject;
        // The star starts at the screen point of the level dot under the main camera.
        mSkullChestAnimationObjects[mSkullChestAnimationObjectsIndex].GetComponent<RectTransform>().position = Camera.main.WorldToScreenPoint(MapGenerator.self.mLevelDots[mStarsToSkullChestLevel].transform.position);

        // Moves the star to the anchored position (-75, 0) inside the skull ark over one second.
        MyTween.MoveToAnchored(mSkullChestAnimationObjects[mSkullChestAnimationObjectsIndex], new Vector3(-75, 0, 0), 1f);

        mSkullChestAnimationObjectsIndex++;

        mSkullChestAnimationObjects[mSkullChestAnimationObjectsIndex] = Instantiate(pSkullChestStarRays, gSkullArk.transform) as GameObject;
        // The ray tracks the star's first child, so it moves along with the star.
        mSkullChestAnimationObjects[mSkullChestAnimationObjectsIndex].GetComponent<Follow>().gGameObjectToFollow = mSkullChestAnimationObjects[mSkullChestAnimationObjectsIndex - 1].transform.GetChild(0).gameObject;
        mSkullChestAnimationObjectsIndex++;

        // Scheduled to match the one-second move, so the bar updates as the star arrives.
        Invoke("SkullTextShake", 1.0f);
    }

    /// <summary>
    /// Counts off one landed star and raises the bar by one.
    /// </summary>
    void SkullTextShake()
    {
        // The clamp keeps the count from going below zero if more shakes run than stars were
        // pending.
        mStarsToSkullChest--;
        if (mStarsToSkullChest < 0)
            mStarsToSkullChest = 0;

        // Shows collected skulls minus stars still in flight. For example, 7 collected with 2
        // pending shows 5, then 6 after this call.
        gSkullArk.gSkullBar.Set(ChestManager.self.mSkullChest.mSkullsCollected - mStarsToSkullChest, Chest.SKULL_CHEST_REQUIRED_STARS);

        gSkullArk.gSkullBar.gBarText.GetComponent<UIAnimationEffects2>().StartAnimation();

        // After the last star lands, Refresh draws the real skull-chest state, and with zero
        // pending stars it does not restart the animation.
        if (mStarsToSkullChest == 0)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Destroys every star and ray still present. Slots already emptied are skipped.
    /// </summary>
    void DestroySkullChestStarAnimations()
    {
        if (mSkullChestAnimationObjects != null)
        {
            for (int i = 0; i < mSkullChestAnimationObjects.Length; i++)
            {
                if (mSkullChestAnimationObjects[i] != null)
                    Destroy(mSkullChestAnimationObjects[i]);
            }
        }
    }
}
