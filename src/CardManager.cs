/*
 * Holds one Card per type, plus static tables that turn a card's level and rarity into upgrade
 * cost in cards and gold, cooldown and effect duration. The card, gold and cooldown tables are
 * indexed [level, rarity], and the duration table [type, level]. Awake publishes the instance as
 * self and loads the power-up sprites that Card indexes into. ResetAllProgress fills every card
 * slot; until the slots are filled they hold null, so the per-type lookups need it first. Card
 * calls back through self for sprites, durations, cooldowns and upgrades.
 */
using UnityEngine;

public class CardManager : MonoBehaviour
{
    public const int kNotAv = -1;
    public static CardManager self;
	/// <summary>
	/// Slot i holds the card of type i. The per-type lookups below index this array by type value
	/// and read level and rarity from the card found there.
	/// </summary>
	public Card[] cards = new Card[(int)Card.Type.kMaxType];
    private const int kMaxLevel = 12;
    public Sprite tBgGrey;
	public Sprite tBgBlue;
	public Sprite tBgOrange;
	public Sprite tBgGreen;
	public Sprite tBgYellow;
	public Sprite tBgPink;
	public static object[] tPowerUps;

    static CardManager()
    {
        // Number of levels per rarity column: common 12, rare 10, epic 8, legendary 6. Valid
        // levels run from 0 to one less than this number.
        max_level_table_ = new int[] { kMaxLevel, 10, 8, 6 };

        // Cards needed to reach the row's level, per rarity column. Row 0 is -1 because no upgrade
        // leads to level 0. -1 also fills the rows at or past a rarity's maximum.
        upgrade_card_table_ = new int[,]
                                         {
                                             { -1 , -1 , -1 , -1 }, 
                                             {  2 ,  2 ,  2,  2 },
                                             {  4 ,  4 ,  4 , 4 },
                                             { 10 , 10 , 10 , 10 }, 
                                             { 20 , 20 , 20 , 20 }, 
                                             { 50 , 50 , 50 , 50 },
                                             { 100 , 100 , 100 , -1}, 
                                             { 200, 200, 300, - 1 }, 
                                             { 400, 500, -1, -1}, 
                                             { 800, 1000, -1, -1}, 
                                             {2000, -1 , -1 , -1},
                                             {5000, -1, -1, -1}
                                         };

        // Gold per level and rarity, in the same layout. For example, an epic card at level 3
        // reads 2000.
        upgrade_gold_table_ = new int[,]
                                         {
                                             {   -1,   -1,   -1,    -1 }, 
                                             {    5,   50,  400,  5000 }, 
                                             {   20,  150, 1000, 20000 }, 
                                             {   50,  400, 2000, 50000 },
                                             {  150, 1000, 4000, 100000 },
                                             {  400, 2000, 8000, 250000 },
                                             {  1000, 4000, 20000, -1}, 
                                             {2000, 8000, 50000, -1 }, 
                                             {4000, 20000, -1, -1}, 
                                             {8000, 50000, -1, -1}, 
                                             {20000, -1, -1, -1}, 
                                             {50000, -1, -1, -1}
                                         };

        // Cooldown in seconds per level and rarity, valid from level 0. A legendary card starts at
        // 180 s and reaches 30 s at level 5.
        upgrade_cooldown_table_ = new int[,]
                                         {
                                             { 60, 90 , 120, 180 }, 
                                             { 50, 75, 100, 150 }, 
                                             { 40, 60, 80, 120 }, 
                                             { 35, 45, 60, 90 }, 
                                             { 30, 35, 40, 60 }, 
                                             { 25, 25, 30, 30 },
                                             { 20, 20, 25, -1}, 
                                             { 15, 15, 20, -1},
                                             { 10, 10, -1, -1}, 
                                             { 5, 5, -1, -1}, 
                                             { 2, -1, -1, -1},
                                             { 1, -1, -1, -1}
                                         };

        // Rows are card types and columns are levels. Only the four types set below have values;
        // every other row stays 0. Each row's -1 tail begins at that type's maximum level;
        // kSlowMo, an epic type, has eight values.
        float[,] upgrade_duration_table = new float[(int)Card.Type.kMaxType, kMaxLevel];
        SetDurationRow(upgrade_duration_table, Card.Type.kJumper, new float[] { 2,3,4,5,6,7,8,9,10,15,30,60 });
        SetDurationRow(upgrade_duration_table, Card.Type.kUnblocker, new float[] { 10,9,8,7,6,5,4,3,2,1,-1,-1 });
        SetDurationRow(upgrade_duration_table, Card.Type.kSlowMo, new float[] { 3,3.5f,4,4.5f,5,5.5f,6,7,-1,-1,-1,-1 });
        SetDurationRow(upgrade_duration_table, Card.Type.kLeveller, new float[] { 5,4,3,2,1,0.5f,-1,-1,-1,-1,-1,-1 });

        upgrade_duration_table_ = upgrade_duration_table;

        card_rarity_probability = new int[3] { 50, 250, 1250 };
    }

    private static void SetDurationRow(float[,] table, Card.Type type, float[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            table[(int)type, i] = values[i];
        }
    }

    public static int[] max_level_table_;

    public static int[,] upgrade_card_table_;

    public static int[,] upgrade_gold_table_;

    public static int[,] upgrade_cooldown_table_;

    public static float[,] upgrade_duration_table_;

    public int mObtainedCards = 0;

    public CardManager()
    {
    }

    private void Awake()
    {
        // The most recent Awake wins this assignment. Card and the static helpers reach the
        // manager only through self.
        self = this;

		// The order of the sprites returned here decides which sprite Card picks for each type and
		// state.
		object[] rSprites = Resources.LoadAll("power_ups");
		tPowerUps = MyTools.CleanSpriteArray(rSprites);
	}

    public void Start()
    {

    }


    /// <summary>
    /// Gives every type a new hidden card at level 0 with no collected cards, replacing whatever
    /// was stored before.
    /// </summary>
    public void ResetAllProgress()
    {
        for (int i = 0; i < (int)Card.Type.kMaxType; i++)
        {
            this.cards[i] = new Card((Card.Type)i, Card.State.kHidden, 0, 0);
        }
        this.mObtainedCards = 0;
    }

    /// <summary>
    /// These static wrappers need self and a filled card slot for the type.
    /// </summary>
    public static UnityEngine.Sprite GetPowerUpSprite(Card.Type type)
    {
        return CardManager.self.cards[(int)type].GetPowerUpSprite();
    }

    public static UnityEngine.Sprite GetPowerUpSpriteGrey(Card.Type type)
    {
        return CardManager.self.cards[(int)type].GetPowerUpSpriteGrey();
    }

    /// <summary>
    /// Returns 0 at the last level; otherwise it reads the next row of the card table. For example,
    /// a rare card at level 2 needs 10 cards.
    /// </summary>
    public int GetRequiredUpgradeCards(Card.Type type)
    {
        int rTypeIndex = (int)type;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;
        int rCurrentLevel = this.cards[rTypeIndex].level;

        if (rCurrentLevel + 1 == max_level_table_[rRarityIndex])
        {
            return 0;
        }
        return upgrade_card_table_[rCurrentLevel + 1, rRarityIndex];
    }

    public int GetCurrentUpgradeCards(Card.Type type)
    {
        int typeIndex = (int)type;
        return this.cards[typeIndex].collected;
    }

    /// <summary>
    /// Needs no max check, because the current level is always a valid row. At level 0 the result
    /// is the -1 of row 0.
    /// </summary>
    public int GetGoldCurrentLevel(Card.Type type)
    {
        int rTypeIndex = (int)type;

        int rCurrentLevel = this.cards[rTypeIndex].level;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;

        return upgrade_gold_table_[rCurrentLevel, rRarityIndex];
    }

    public int GetGoldNextLevel(Card.Type type)
    {
        int rTypeIndex = (int)type;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;
        int rCurrentLevel = this.cards[rTypeIndex].level;

        if (rCurrentLevel + 1 == max_level_table_[rRarityIndex])
        {
            return 0;
        }
        return upgrade_gold_table_[rCurrentLevel + 1, rRarityIndex];
    }

    public int GetCooldownCurrentLevel(Card.Type type)
    {
        int rTypeIndex = (int)type;

        int rCurrentLevel = this.cards[rTypeIndex].level;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;

        return upgrade_cooldown_table_[rCurrentLevel, rRarityIndex];
    }

    public int GetCooldownNextLevel(Card.Type type)
    {
        int rTypeIndex = (int)type;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;
        int rCurrentLevel = this.cards[rTypeIndex].level;

        if (rCurrentLevel + 1 == max_level_table_[rRarityIndex])
        {
            return 0;
        }
        return upgrade_cooldown_table_[rCurrentLevel + 1, rRarityIndex];
    }

    /// <summary>
    /// The difference is negative because cooldowns shrink with level. For example, an epic card
    /// going from level 0 to 1 gives 100 - 120 = -20.
    /// </summary>
    public int GetCooldownForUpgrade(Card.Type type)
    {
        int rTypeIndex = (int)type;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;
        int rCurrentLevel = this.cards[rTypeIndex].level;

        if (rCurrentLevel + 1 == max_level_table_[rRarityIndex])
        {
            return 0;
        }

        int rCooldownUpgrade = upgrade_cooldown_table_[rCurrentLevel + 1, rRarityIndex] - upgrade_cooldown_table_[rCurrentLevel, rRarityIndex];
 
        return rCooldownUpgrade;
    }

    /// <summary>
    /// Indexed by type rather than rarity, so types without a duration row return 0.
    /// </summary>
    public float GetDurationCurrentLevel(Card.Type type)
    {
        int rTypeIndex = (int)type;

        int rCurrentLevel = this.cards[rTypeIndex].level;

        return upgrade_duration_table_[rTypeIndex, rCurrentLevel];
    }

    public float GetDurationNextLevel(Card.Type type)
    {
        int rTypeIndex = (int)type;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;
        int rCurrentLevel = this.cards[rTypeIndex].level;

        if (rCurrentLevel + 1 == max_level_table_[rRarityIndex])
        {
            return 0;
        }

        // For cards built by ResetAllProgress, the stored card's type equals the slot index.
        int rType = (int) this.cards[rTypeIndex].type;
        return upgrade_duration_table_[rType, rCurrentLevel + 1];
    }

    /// <summary>
    /// For example, kJumper at level 9 gains 30 - 15 = 15 seconds.
    /// </summary>
    public float GetDurationForUpgrade(Card.Type type)
    {
        int rTypeIndex = (int)type;
        int rRarityIndex = (int)this.cards[rTypeIndex].rarity;
        int rCurrentLevel = this.cards[rTypeIndex].level;

        if (rCurrentLevel + 1 == max_level_table_[rRarityIndex])
        {
            return 0;
        }

        int rType = (int) this.cards[rTypeIndex].type;
        float rDurationUpgrade = upgrade_duration_table_[rType, rCurrentLevel + 1] - upgrade_duration_table_[rType, rCurrentLevel];
        return rDurationUpgrade;
    }

    /// <summary>
    /// Translation key of the stat a card improves: HEIGHT for kJumper, SPEED for kLeveller and
    /// kSlowMo, and an empty string for any other type.
    /// </summary>
    public string GetPowerName(Card.Type type)
    {
        switch (type)
        {
            case Card.Type.kJumper:
                {
                    return LangManager.GetTranslation("HEIGHT");
                }

            case Card.Type.kLeveller:
            case Card.Type.kSlowMo:
                {
                    return LangManager.GetTranslation("SPEED");
                }
        }
        return string.Empty;
    }

    public string GetPowerCurrentLevel(Card.Type type)
    {
        string rValue = string.Empty;
        return rValue;
    }

    public string GetPowerNextLevelUpgrade(Card.Type type)
    {
        string rValue = string.Empty;
        return rValue;
    }

    public bool CanBeUpgraded(Card.Type type)
    {
        // Levels count from zero, so level max - 1 (shown as max) means the card is fully upgraded.
        if (this.cards[(int)type].level + 1 == max_level_table_[(int)this.cards[(int)type].rarity])
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The cost is read at level+1 before the level is incremented. It is then taken from collected
    /// without comparing it to the balance, so whether enough cards were collected has to be
    /// checked before the call. Example: a common card at level 1 with 5 collected pays 4 and ends
    /// at level 2 with 1 left.
    /// </summary>
    public bool Upgrade(Card.Type type)
    {
        if (this.cards[(int)type].level + 1 == max_level_table_[(int)this.cards[(int)type].rarity])
        {
            return false;
        }
        this.cards[(int)type].collected = this.cards[(int)type].collected - upgrade_card_table_[this.cards[(int)type].level + 1, (int)this.cards[(int)type].rarity];
        this.cards[(int)type].level++;
        return true;
    }

    public static int[] card_rarity_probability;
}
