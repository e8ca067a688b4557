/*
 * Models one power-up card: its type, the rarity derived from that type, its collection state,
 * level and collected count, and its in-game cycle of ready, working and cooldown. Sprites,
 * level-based duration and cooldown, and upgrades all come from CardManager.self, which holds one
 * Card per type in the slot indexed by the type value. Card is not a MonoBehaviour, so its Update
 * has to be called every frame by whatever owns it. Activate starts an effect and sets both
 * timers. Update counts the timers down and calls Deactivate when the active time runs out.
 * Deactivate then undoes what Activate applied for the same type.
 */
using UnityEngine;
using System.Collections.Generic;

public class Card
{
    /// <summary>
    /// The values kCommon (0) to kLegendary (3) serve as the column index of CardManager's upgrade
    /// tables, so their order must match those columns.
    /// </summary>
    public enum Rarity
    {
        kNone = -1,
        kCommon,
        kRare,
        kEpic,
        kLegendary,

        kMaxRarity
    }

    /// <summary>
    /// Collection and UI state. The sprite getters react to kHidden, kDisabled, kEnabled and
    /// kInHandbag, and Use moves a card from kEnabled to kInHandbag.
    /// </summary>
    public enum State
    {
        kNone = -1,
        kHidden,
        kDisabled,
        kEnabled,
        kInHandbag,
        kCoolingDown
    }

    /// <summary>
    /// Activate moves a card from kReady to kWorking, and Update moves it on to kCoolDown and back
    /// to kReady.
    /// </summary>
    public enum StateInGame
    {
        kNone = -1,
        kReady,
        kWorking,
        kCoolDown
    }

    /// <summary>
    /// A type's numeric value is its slot in CardManager.cards and its row in the duration table.
    /// Doubled, it is also its sprite position in CardManager.tPowerUps, so inserting or reordering
    /// members shifts all three.
    /// </summary>
    public enum Type
    {
        kNone = -1,

        kJumper,
        kTorch,
        kMegaJumper,
        kWaterShield,
        kUnblocker,
        kLantern,
        kEyeOfGod,
        kVenomShield,
        kAttractor,
        kCooldown,
        kSlowMo,
        kQuickMo,
        kLavaShield,
        kCoin_x2,
        kCoin_x5,
        kLeveller,
        kSlowMoPlus,
        kQuickMoPlus,
        kMagnet,
        kCoin_x10,
        kCoin_x20,

        kMaxType
    }

    /// <summary>
    /// Indexed by type value. The true entries fall on kJumper, kUnblocker, kSlowMo and kLeveller,
    /// the same four types that have duration rows and entries in forceCardOnLevel.
    /// </summary>
    public static bool[] typeAvailable = {true, false, false, false, true, false, false, false, false, false, true, false, false, false, false, true, false, false, false, false, false, false};
    /// <summary>
    /// Each of these three names the first type listed for its rarity in the constructor's switch.
    /// </summary>
    public static Card.Type mTypeFirstRare = Card.Type.kUnblocker;
    public static Card.Type mTypeFirstEpic = Card.Type.kCooldown;
    public static Card.Type mTypeFirstLegendary = Card.Type.kLeveller;
    private Card.State state_ = Card.State.kNone;
    /// <summary>
    /// The constructor never assigns this, so it starts at the enum default 0, which is kReady, and
    /// a new card can be activated at once.
    /// </summary>
    public Card.StateInGame state_in_game_;
    private Card.Rarity rarity_ = Card.Rarity.kNone;
    private Card.Type type_ = Card.Type.kNone;
    private int level_ = -1;
    private int collected_ = -1;
    /// <summary>
    /// Maps the integers 1, 3, 5 and 7 to the four types marked true in typeAvailable.
    /// </summary>
    public static Dictionary<int, Card.Type> forceCardOnLevel = new Dictionary<int, Card.Type>
		{
			{1, Card.Type.kJumper},
			{3, Card.Type.kUnblocker},
			{5, Card.Type.kSlowMo},
			{7, Card.Type.kLeveller}
		};
    /// <summary>
    /// The first SlowMo, Leveller or Unblocker activation of this card adds this source to the main
    /// camera, and later activations reuse it. Deactivate calls Stop on it for those types.
    /// </summary>
    private AudioSource mAudioSource;
    /// <summary>
    /// Both timers count down in seconds. The cooldown starts together with the active time, so it
    /// runs during the effect rather than after it.
    /// </summary>
    private float mTimerCoolDown;
    private float mTimerActive;
    public bool mIsNew;
    /// <summary>
    /// These hold the columns touched by the last Leveller or Unblocker activation, so that
    /// Deactivate ends the effect on exactly those columns. Unused slots stay null, and
    /// deactivation sets each array back to null.
    /// </summary>
    private GameObject[] leveller_columns_;
    private GameObject[] unblocker_columns_;

    public Card.State state
    {
        set
        {
            this.state_ = value;
        }
        get
        {
            return this.state_;
        }
    }

    public Card.Rarity rarity
    {
        get
        {
            return this.rarity_;
        }
    }

    public Card.Type type
    {
        get
        {
            return this.type_;
        }
    }

    public int level
    {
        set
        {
            this.level_ = value;
        }
        get
        {
            return this.level_;
        }
    }

    public int collected
    {
        set
        {
            this.collected_ = value;
        }
        get
        {
            return this.collected_;
        }
    }

    public bool hidden
    {
        get
        {
            return this.state_ == Card.State.kHidden;
        }
    }

    public bool disabled
    {
        get
        {
            return this.state_ == Card.State.kDisabled;
        }
    }

    /// <summary>
    /// Rarity follows from type alone: four common, five rare, six epic and six legendary types.
    /// kNone, kMaxType and any other value leave rarity at kNone.
    /// </summary>
    public Card(Card.Type type, Card.State state, int level, int collected)
    {
        this.type_ = type;
        this.state_ = state;
        this.level_ = level;
        this.collected_ = collected;

        switch (type)
        {
            case Card.Type.kJumper:
            case Card.Type.kTorch:
            case Card.Type.kMegaJumper:
            case Card.Type.kWaterShield:
                this.rarity_ = Card.Rarity.kCommon;
                break;

            case Card.Type.kUnblocker:
            case Card.Type.kLantern:
            case Card.Type.kEyeOfGod:
            case Card.Type.kVenomShield:
            case Card.Type.kAttractor:
                this.rarity_ = Card.Rarity.kRare;
                break;

            case Card.Type.kCooldown:
            case Card.Type.kSlowMo:
            case Card.Type.kQuickMo:
            case Card.Type.kLavaShield:
            case Card.Type.kCoin_x2:
            case Card.Type.kCoin_x5:
                this.rarity_ = Card.Rarity.kEpic;
                break;

            case Card.Type.kLeveller:
            case Card.Type.kSlowMoPlus:
            case Card.Type.kQuickMoPlus:
            case Card.Type.kMagnet:
            case Card.Type.kCoin_x10:
            case Card.Type.kCoin_x20:
                this.rarity_ = Card.Rarity.kLegendary;
                break;
        }
    }

    /// <summary>
    /// tPowerUps holds two sprites per type, coloured at type*2 and grey at type*2+1, with the
    /// hidden-card sprite last. For example, kUnblocker (4) uses entries 8 and 9. Hidden cards get
    /// the last sprite, disabled cards the grey one, and enabled or in-handbag cards the coloured
    /// one. Any other state, or a type whose pair lies past the array, gets null.
    /// </summary>
    public UnityEngine.Sprite GetPowerUpSprite()
    {
        if (this.state == Card.State.kHidden)
        {
            return CardManager.tPowerUps[CardManager.tPowerUps.Length - 1] as UnityEngine.Sprite;
        }
        else if ((int)this.type * 2 < CardManager.tPowerUps.Length - 1)
        {
            switch (this.state)
            {
                case Card.State.kDisabled:
                    return CardManager.tPowerUps[(int)this.type * 2 + 1] as UnityEngine.Sprite;
                case Card.State.kEnabled:
                case Card.State.kInHandbag:
                    return CardManager.tPowerUps[(int)this.type * 2] as UnityEngine.Sprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same layout as GetPowerUpSprite, but every state except hidden gets the grey sprite
    /// at type*2+1.
    /// </summary>
    public UnityEngine.Sprite GetPowerUpSpriteGrey()
    {
        if (this.state == Card.State.kHidden)
        {
            return CardManager.tPowerUps[CardManager.tPowerUps.Length - 1] as UnityEngine.Sprite;
        }
        else if ((int)this.type * 2 < CardManager.tPowerUps.Length - 1)
        {
            return CardManager.tPowerUps[(int)this.type * 2 + 1] as UnityEngine.Sprite;
        }
        return null;
    }

    /// <summary>
    /// Disabled and hidden cards share the grey background. Otherwise the colour follows rarity,
    /// and a card whose rarity is kNone gets null.
    /// </summary>
    public UnityEngine.Sprite GetBackGroundSprite()
    {
        if (this.state == Card.State.kDisabled || this.state == Card.State.kHidden)
        {
            return CardManager.self.tBgGrey;
        }
        switch (this.rarity)
        {
            case Card.Rarity.kCommon:
                return CardManager.self.tBgGreen;

            case Card.Rarity.kRare:
                return CardManager.self.tBgBlue;

            case Card.Rarity.kEpic:
                return CardManager.self.tBgOrange;

            case Card.Rarity.kLegendary:
                return CardManager.self.tBgPink;
        }
        return null;
    }

    /// <summary>
    /// Acts on the card stored in CardManager.self.cards for this type, which is this instance when
    /// the manager built it.
    /// </summary>
    public void Upgrade()
    {
        CardManager.self.Upgrade(this.type);
    }

    /// <summary>
    /// Only an enabled card moves into the handbag, and doing so also makes it ready to activate.
    /// Cards in any other state are left unchanged.
    /// </summary>
    public void Use()
    {
        switch (this.state_)
        {
            case Card.State.kEnabled:
                this.state_ = Card.State.kInHandbag;
                this.state_in_game_ = Card.StateInGame.kReady;
                break;
        }
    }

    /// <summary>
    /// The key is built from the enum member name, so kJumper gives PUName_kJumper, and renaming a
    /// member changes the key.
    /// </summary>
    public string GetName()
    {
        return LangManager.GetTranslation("PUName_" + this.type.ToString());
    }

    /// <summary>
    /// Uses the same member-name key with the PUDescription_ prefix, so kSlowMo gives
    /// PUDescription_kSlowMo.
    /// </summary>
    public string GetDescription()
    {
        return LangManager.GetTranslation("PUDescription_" + this.type.ToString());
    }

    public int GetCurrentUpgradeCards()
    {
        return this.collected;
    }

    public int GetRequiredUpgradeCards()
    {
        return CardManager.self.GetRequiredUpgradeCards(this.type);
    }

    /// <summary>
    /// Does nothing for kReady. Example: a 5 s duration and a 60 s cooldown set at activation leave
    /// about 55 s of cooldown when the effect ends.
    /// </summary>
    public void Update()
    {
        switch (this.state_in_game_)
        {
            case Card.StateInGame.kWorking:
                this.mTimerActive -= Time.deltaTime;
                this.mTimerCoolDown -= Time.deltaTime;
                // Deactivate runs once per activation, because the state leaves kWorking in the
                // same frame.
                if (this.mTimerActive <= 0f)
                {
                    this.mTimerActive = 0f;
                    this.state_in_game_ = Card.StateInGame.kCoolDown;
                    this.Deactivate();
                    // If the cooldown was no longer than the duration, the card goes straight back
                    // to ready in the same frame.
                    if (this.mTimerCoolDown <= 0f)
                    {
                        this.mTimerCoolDown = 0f;
                        this.state_in_game_ = Card.StateInGame.kReady;
                    }
                }
                break;

            case Card.StateInGame.kCoolDown:
                this.mTimerCoolDown -= Time.deltaTime;
                if (this.mTimerCoolDown <= 0f)
                {
                    this.mTimerCoolDown = 0f;
                    this.state_in_game_ = Card.StateInGame.kReady;
                }
                break;
        }
    }

    /// <summary>
    /// Only a ready card starts; otherwise nothing happens. Duration and cooldown are read for the
    /// level of this type's card in CardManager.cards. The method returns false on every path, so
    /// whether the card started shows only in state_in_game_ turning to kWorking.
    /// </summary>
    public bool Activate()
    {
        // The Leveller and Unblocker cases share these two variables. Only one case runs per call,
        // so both start at 0 within it.
        int rPivotIndex = 0;
        int rLevellerCounter = 0;

        if (this.state_in_game_ == Card.StateInGame.kReady)
        {
            this.state_in_game_ = Card.StateInGame.kWorking;
            this.mTimerActive = CardManager.self.GetDurationCurrentLevel(this.type_);
            this.mTimerCoolDown = CardManager.self.GetCooldownCurrentLevel(this.type_);

            // The design event is sent only while a level is running. It is built as PUActivate,
            // type name, level and the current level's name, joined by colons.
            if (GameLevelRuntime.self != null)
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("PUActivate:" + this.type.ToString() + ":" + this.level + ":" +
                                                              GameLevelRuntime.self.mCurrentLevelData.name);
                                               
            switch (this.type)
            {
                case Card.Type.kJumper:
                    // The doubling here pairs with the halving in Deactivate. Two activations
                    // without a Deactivate in between would leave the impulse raised.
                    HeroScript.self.jumpImpulseBase *= 2;
                    HeroScript.self.gFeetParticles.SetActive(true);
                    break;

                case Card.Type.kSlowMo:
                    // Music is paused, and a looping clock sound plays on this card's own
                    // AudioSource, routed to the SFX player's mixer group.
                    SoundManager.PauseMusic(true);
                    if (this.mAudioSource == null)
                    {
                        this.mAudioSource = Camera.main.gameObject.AddComponent<AudioSource>();
                        this.mAudioSource.outputAudioMixerGroup = SoundManager.self.gSFXPlayer.outputAudioMixerGroup;
                    }
                    SoundManager.PlayFX(SoundManager.SFX.Clock, true, 1.0f, this.mAudioSource);
                    Camera.main.GetComponent<CameraRuntime>().Freeze();
                    // The camera freeze above applies in both branches. In a running level the
                    // background and every column also freeze, and grayscale and motion blur at
                    // 0.8 are enabled. In the editor only the columns freeze.
                    if (GameLevelRuntime.self != null)
                    {
                        GameLevelRuntime.self.backgroundContainer.GetComponent<Background>().Freeze();
                        for (int i = 0; i < GameLevelRuntime.self.columnsLength; i++)
                        {
                            GameLevelRuntime.self.columns[i].GetComponent<Column>().Freeze();
                        }
                        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = true;
                        CameraRuntime.self.gPlayerCamera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>().enabled = true;
                        CameraRuntime.self.gPlayerCamera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>().blurAmount = 0.8f;
                    }
                    else if (GEditor.self != null)
                    {
                        for (int i = 0; i < GEditor.self.columnsLength; i++)
                        {
                            GEditor.self.columns[i].GetComponent<Column>().Freeze();
                        }
                    }
                    break;

                case Card.Type.kLeveller:
                    if (this.mAudioSource == null)
                    {
                        this.mAudioSource = Camera.main.gameObject.AddComponent<AudioSource>();
                        this.mAudioSource.outputAudioMixerGroup = SoundManager.self.gSFXPlayer.outputAudioMixerGroup;
                    }
                    SoundManager.PlayFX(SoundManager.SFX.LevellerLoop, true, 1.0f, this.mAudioSource);

                    // Twelve slots leave room for the window below, which covers at most eleven
                    // columns.
                    leveller_columns_ = new GameObject[12];

                    if (GameLevelRuntime.self != null)
                    {
                        // The pivot ends as the highest index whose column lies left of the
                        // camera. If no column does, it stays 0.
                        for (int i = 0; i < GameLevelRuntime.self.columnsLength; i++)
                            {
                                if (GameLevelRuntime.self.columns[i].transform.position.x < Camera.main.transform.position.x)
                                    rPivotIndex = i;
                            }

                        // Clamped to 5 so the window never starts below index 0; it ends at the
                        // last column where fewer than five lie past the pivot.
                        if (rPivotIndex < 5)
                            rPivotIndex = 5;

                        // The window runs from pivot-5 to pivot+5 and stops at the last column.
                        // For example, pivot 8 covers columns 3 through 13, and a pivot of 2 is
                        // clamped to 5, covering 0 through 10.
                        for (int i = rPivotIndex - 5; i < rPivotIndex + 6 && i < GameLevelRuntime.self.columnsLength; i++)
                        {
                            leveller_columns_[rLevellerCounter] = GameLevelRuntime.self.columns[i];
                            // Each column levels for the full active duration, and the camera then
                            // shakes for the same length of time.
                            leveller_columns_[rLevellerCounter].GetComponent<Column>().LevelTo(mTimerActive);
                            rLevellerCounter++;
                        }

                        Camera.main.GetComponent<CameraRuntime>().Shake(mTimerActive);
                    }
                    else if (GEditor.self != null)
                    {
                        
                    }
                    break;

                // Uses the same pivot and window as the Leveller, plus a one-shot unlocker sound.
                // The camera shakes only when at least one column's Unblocking call returns true.
                case Card.Type.kUnblocker:
                        if (this.mAudioSource == null)
                        {
                            this.mAudioSource = Camera.main.gameObject.AddComponent<AudioSource>();
                            this.mAudioSource.outputAudioMixerGroup = SoundManager.self.gSFXPlayer.outputAudioMixerGroup;
                        }
                        SoundManager.PlayFX(SoundManager.SFX.LevellerLoop, true, 1.0f, this.mAudioSource);
                        SoundManager.PlayFX(SoundManager.SFX.Unlocker, false, 1.0f);

                        unblocker_columns_ = new GameObject[12];
                        int rUnblockCount = 0;

                        if (GameLevelRuntime.self != null)
                        {
                            for (int i = 0; i < GameLevelRuntime.self.columnsLength; i++)
                            {
                                if (GameLevelRuntime.self.columns[i].transform.position.x < Camera.main.transform.position.x)
                                    rPivotIndex = i;
                            }

                            if (rPivotIndex < 5)
                                rPivotIndex = 5;

                            for (int i = rPivotIndex - 5; i < rPivotIndex + 6 && i < GameLevelRuntime.self.columnsLength; i++)
                            {
                                unblocker_columns_[rLevellerCounter] = GameLevelRuntime.self.columns[i];
                                bool rBlock = unblocker_columns_[rLevellerCounter].GetComponent<Column>().Unblocking(mTimerActive);
                                if (rBlock)
                                    rUnblockCount++;

                                rLevellerCounter++;
                            }

                            if(rUnblockCount > 0)
                                Camera.main.GetComponent<CameraRuntime>().Shake(mTimerActive);
                        }
                        else if (GEditor.self != null)
                        {
                            
                        }
                        break;
            }
        }
        return false;
    }

    /// <summary>
    /// Must follow an Activate of the same type, because the Leveller and Unblocker cases rely on
    /// the AudioSource and column array that Activate created. Types without a case here have
    /// nothing to undo.
    /// </summary>
    public void Deactivate()
    {
        switch (this.type)
        {
            case Card.Type.kJumper:
                HeroScript.self.jumpImpulseBase /= 2;
                HeroScript.self.gFeetParticles.SetActive(false);
                break;

            case Card.Type.kSlowMo:
                SoundManager.UnPauseMusic(true);
                mAudioSource.Stop();
                Camera.main.GetComponent<CameraRuntime>().UnFreeze();
                if (GameLevelRuntime.self != null)
                {
                    GameLevelRuntime.self.backgroundContainer.GetComponent<Background>().Unfreeze();
                    for (int i = 0; i < GameLevelRuntime.self.columnsLength; i++)
                        {
                            GameLevelRuntime.self.columns[i].GetComponent<Column>().UnFreeze();
                        }
                    Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = false;
                    CameraRuntime.self.gPlayerCamera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>().enabled = false;
                }
                else if (GEditor.self != null)
                {
                    for (int i = 0; i < GEditor.self.columnsLength; i++)
                    {
                        GEditor.self.columns[i].GetComponent<Column>().UnFreeze();
                    }
                }
                break;

            case Card.Type.kLeveller:
                this.mAudioSource.Stop();
                // Null slots are skipped because the window can fill fewer than twelve slots.
                for (int i = 0; i < this.leveller_columns_.Length; i++)
                {
                    if (this.leveller_columns_[i] != null)
                        this.leveller_columns_[i].GetComponent<Column>().EndLevelling();
                }
                this.leveller_columns_ = null;
                    break;

            case Card.Type.kUnblocker:
                    this.mAudioSource.Stop();
                    for (int i = 0; i < this.unblocker_columns_.Length; i++)
                    {
                        if (this.unblocker_columns_[i] != null)
                            this.unblocker_columns_[i].GetComponent<Column>().EndUnblocking();
                    }
                    this.unblocker_columns_ = null;
                    break;
        }
    }

    public float GetActiveTimeRemaining()
    {
        return this.mTimerActive;
    }

    /// <summary>
    /// Returns cooldown progress from 0 to 1, taking the current level's cooldown as the full
    /// length. For example, 15 s left of 60 s gives 1 - 15/60 = 0.75, and no cooldown left gives 1.
    /// </summary>
    public float GetCooldownTimeRemainingNormalized()
    {
        if (mTimerCoolDown > 0.0f)
        {
            return 1.0f - mTimerCoolDown / CardManager.self.GetCooldownCurrentLevel(this.type_);
        }
        return 1;
    }

    /// <summary>
    /// Makes the card ready at once without calling Deactivate. If this runs while the card is
    /// working, the effect applied by Activate stays in place.
    /// </summary>
    public void ResetCoolDown()
    {
        this.mTimerActive = 0;
        this.mTimerCoolDown = 0;
        this.state_in_game_ = Card.StateInGame.kReady;
    }


}
