/*
 * Keeps the player's campaign progress and currencies, and stores them in one binary file under
 * Application.persistentDataPath together with card, handbag, chest, sound and language state held
 * by other managers. A static table of level definitions is the template: ResetAllProgress
 * deep-copies it into the per-player userWorld, which every query and update then works on. Awake
 * must publish the instance in self before the static Init runs. Init clears the template's
 * progress, numbers each entry, then loads the save or creates a new one. LevelCompleted merges a
 * finished run into userWorld, awards stars, gold and chests, and saves at once; Load rebuilds
 * state from any of the layouts numbered 1 to 11 after resetting everything, while Save always
 * writes layout 11.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System;
using System.IO;

public class GameProgress : MonoBehaviour {
    /// <summary>
    /// Single instance set in Awake. Init, CurrentLevelData and GetLastUnlockedCountry check it for
    /// null, while GetLevelData and GetLastUnlockedLevel assume it is set.
    /// </summary>
    public static GameProgress self;



    /// <summary>
    /// Set only when no save file was found at start-up; nothing in this class clears it
    /// afterwards.
    /// </summary>
    public bool isItsFirstTime;
    private int maxLevel;
    /// <summary>
    /// Checked by Save together with Application.isEditor: it can suppress writing only inside the
    /// editor, and a player build always writes the file.
    /// </summary>
    public bool eDisableSave;

    /// <summary>
    /// Index into both userWorld and the static world table, whose entries line up one to one. It
    /// is never range-checked, so callers must keep it between 0 and userWorld.Length - 1, since
    /// every lookup indexes the arrays directly.
    /// </summary>
    private int mCurrentLevel;
    /// <summary>
    /// Assignment routes through SetCurrentLevel(int); reads return the backing field.
    /// </summary>
    public int currentLevel {
        get { return mCurrentLevel; }
        set { SetCurrentLevel(value); }
    }

    public int worldPercentageCompleted;
    /// <summary>
    /// Per-player copy of world, rebuilt by ResetAllProgress and then overwritten by Load. It holds
    /// the locked, completed, item and fog flags, but not the reward chest, because the Level copy
    /// constructor does not copy reward.
    /// </summary>
    public Level[] userWorld;
    /// <summary>
    /// Template shared by every instance. Array order fixes each level's index, so inserting or
    /// reordering entries shifts what currentLevel points at, while saved progress is matched back
    /// by country, region and name rather than by position. Only the first entry starts unlocked.
    /// The godfire sizes set how many fog flags each level has, all starting false. Init writes
    /// progress resets into these same objects.
    /// </summary>
    public static Level[] world = new Level[] {
        #region New WORLD
        new Level() {
            // The first eight entries carry tutorial indices 0 to 7; the later ones keep the Level
            // default of -1.
            name = "BasqueCountry_01",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            locked = false,
            filename = "LevTutorial01",
            tutorial = 0,
            godfire = new bool[7]
        },
        new Level() {
            name = "BasqueCountry_02",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            filename = "LevTutorial02",
            tutorial = 1,
            godfire = new bool[5]
        },
        new Level() {
            name = "BasqueCountry_03",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            filename = "LevTutorial03",
            tutorial = 2,
            godfire = new bool[5]
        },
        new Level() {
            name = "BasqueCountry_04",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            filename = "LevTutorial04",
            tutorial = 3,
            godfire = new bool[6]
        },
        new Level() {
            name = "BasqueCountry_05",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            filename = "LevTutorial05",
            tutorial = 4,
            godfire = new bool[6]
        },
        new Level() {
            name = "BasqueCountry_06",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            filename = "LevTutorial06",
            tutorial = 5,
            godfire = new bool[8]
        },
        new Level() {
            name = "BasqueCountry_07",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            filename = "LevTutorial07",
            tutorial = 6,
            godfire = new bool[8]
        },
        new Level() {
            name = "BasqueCountry_08",
            country = Countrys.Spain,
            region = Regions.BasqueCountry,
            reward = Chest.Type.Wood,
            filename = "LevTutorial08",
            tutorial = 7,
            godfire = new bool[7]
        },
        new Level() {
            name = "Gizeh_01",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh01",
            godfire = new bool[9]
        },
        new Level() {
            name = "Gizeh_02",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh02",
            godfire = new bool[9]
        },
        new Level() {
            name = "Gizeh_03",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh03",
            godfire = new bool[7]
        },
        new Level() {
            name = "Gizeh_04",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh04",
            godfire = new bool[8]
        },
        new Level() {
            name = "Gizeh_05",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh05",
            godfire = new bool[8]
        },
        new Level() {
            name = "Gizeh_06",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh06",
            godfire = new bool[8]
        },
        new Level() {
            name = "Gizeh_07",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh07",
            godfire = new bool[10]
        },
        new Level() {
            name = "Gizeh_08",
            country = Countrys.Egypt,
            region = Regions.Gizeh,
            reward = Chest.Type.Wood,
            filename = "LevEgGizeh08",
            godfire = new bool[7]
        }
        #endregion
    };

    [HideInInspector]
    private int _Gold;        // Only in -> <<public int gold>> ??!!
    /// <summary>
    /// Setting gold also writes the value into gStatusGold, so that Text must be assigned before
    /// anything sets gold, ResetAllProgress and Load included.
    /// </summary>
    public int gold { get { return _Gold; } set { _Gold = value; gStatusGold.text = value.ToString(); } }
    [HideInInspector]
    public int _Gems;        // Only in -> <<public int gems>> ??!!
    /// <summary>
    /// Same pattern as gold: the setter refreshes gStatusGems, which must be assigned first.
    /// </summary>
    public int gems { get { return _Gems; } set { _Gems = value; gStatusGems.text = value.ToString(); } }
    public Text gStatusGold;
    public Text gStatusGems;

    /// <summary>
    /// None is -1 and the other members count up from 0, so LastIndex's integer equals the number
    /// of members before it. Save and Load store these as ints, also for chest origins, so
    /// reordering members changes the meaning of existing files.
    /// </summary>
    public enum Countrys { None = -1, Spain, Egypt, Sumer, Mexico, Antartica, Tutorial, LastIndex }
    /// <summary>
    /// Also stored as int and compared by SetLevelData when matching saved records, so member order
    /// must stay fixed for existing saves to reload.
    /// </summary>
    public enum Regions { None = -1, BasqueCountry, Gizeh, WhiteNile, AbuSimbel, JungleClear, Jumgle, Panlenque, Altamira, Tutoralia, LastIndex }

    /// <summary>
    /// Definition plus progress for one level. The static table and userWorld both hold instances,
    /// and the copy constructor is how template entries become player entries.
    /// </summary>
    public class Level {
        public string name;
        public Countrys country = Countrys.None;
        public Regions region = Regions.None;
        public string filename;
        /// <summary>
        /// Defaults to locked, so a template entry without an explicit locked = false starts
        /// closed.
        /// </summary>
        public bool locked = true;
        public bool completed;
        public bool item;
        public int tutorial = -1;
        /// <summary>
        /// -1 until Init numbers the entry by its position in world; copies carry it, and
        /// SetCurrentLevel(LevelData) relies on it.
        /// </summary>
        public int indexInArray = -1;
        public Chest.Type reward = Chest.Type.None;
        /// <summary>
        /// One flag per fog in the level. The length comes from the template, and the save file
        /// stores the length followed by one bool per flag.
        /// </summary>
        public bool[] godfire;
        public SoundManager.Songs song;

        /// <summary>
        /// Gives godfire an empty array so that hasAllFogs and the star helpers can loop without a
        /// null check; the other assignments repeat the field initializers.
        /// </summary>
        public Level() {
            godfire = new bool[0];
            country = Countrys.None;
            region = Regions.None;
            tutorial = -1;
        }
        /// <summary>
        /// Deep copy used to build userWorld entries: godfire gets a fresh array, so changes to a
        /// copy never reach the template. reward is not among the copied fields, so a copy keeps
        /// Chest.Type.None. This constructor does not chain to Level(), so a source with a null
        /// godfire leaves the copy's godfire null.
        /// </summary>
        public Level(Level level) {
            name = level.name;
            country = level.country;
            region = level.region;
            filename = level.filename;
            locked = level.locked;
            completed = level.completed;
            item = level.item;
            tutorial = level.tutorial;
            indexInArray = level.indexInArray;
            song = level.song;
            if(level.godfire != null) {
                godfire = new bool[level.godfire.Length];
                for(int i = 0; i < level.godfire.Length; i++) {
                    godfire[i] = level.godfire[i];
                }
            }
        }
        /// <summary>
        /// True when every fog flag is set. An empty array yields true, so a level with no fogs
        /// counts as already having all of them.
        /// </summary>
        public bool hasAllFogs {
            get {
                bool result = true;
                foreach(bool b in godfire) {
                    if(!b) { result = false; }
                }
                return result;
            }
        }
        /// <summary>
        /// True only when the level is completed, its item was taken and every fog flag is set;
        /// with an empty godfire only the first two matter.
        /// </summary>
        public bool HasTreeStars() {
            if(completed && item) {
                bool fireOfGod = true;
                for(int i = 0; i < this.godfire.Length; i++) {
                    if(!godfire[i]) {
                        fireOfGod = false;
                    }
                }
                if(fireOfGod) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Counts the set flags; for example [true, false, true] gives 2.
        /// </summary>
        public int GetGotFireOfGod() {
            int gotFireOfGod = 0;
            for(int i = 0; i < godfire.Length; i++) {
                if(godfire[i]) { gotFireOfGod++; }
            }
            return gotFireOfGod;
        }
    }

    /// <summary>
    /// Same field copy as Level(Level), but this constructor implicitly runs Level() first, so a
    /// source with a null godfire yields an empty array rather than null. The lookup methods return
    /// it so that callers get a detached snapshot of a userWorld entry.
    /// </summary>
    public class LevelData : Level {
        public LevelData() { }
        public LevelData(Level level) {
            name = level.name;
            country = level.country;
            region = level.region;
            filename = level.filename;
            locked = level.locked;
            completed = level.completed;
            item = level.item;
            tutorial = level.tutorial;
            indexInArray = level.indexInArray;
            song = level.song;
            if(level.godfire != null) {
                godfire = new bool[level.godfire.Length];
                for(int i = 0; i < level.godfire.Length; i++) {
                    godfire[i] = level.godfire[i];
                }
            }
        }
    }

    /// <summary>
    /// Must run before Init, which returns false while self is still null.
    /// </summary>
    void Awake() {
        self = this;
    }

    /// <summary>
    /// Clears completed, item and fog flags in the shared static table and numbers each entry by
    /// position before loading, so the copies that ResetAllProgress makes start blank and carry the
    /// right indexInArray. Locked flags in the table are left as they are. Returns false and does
    /// nothing when no instance has woken yet.
    /// </summary>
    public static bool Init() {
        if(self != null) {
            for(int i = 0; i < world.Length; i++) {
                world[i].completed = false;
                world[i].item = false;
                world[i].indexInArray = i;
                for(int j = 0; j < world[i].godfire.Length; j++) {
                    world[i].godfire[j] = false;
                }
            }

            self.LoadOrCreateSavedata();

            return true;
        }
        return false;
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
    }

    #region Get Level
    /// <summary>
    /// Returns a detached copy of userWorld[index]; neither self nor the index is checked.
    /// </summary>
    public static LevelData GetLevelData(int index) { return new LevelData(self.userWorld[index]); }
    /// <summary>
    /// Null when no instance exists; otherwise a copy of the current level's player entry.
    /// </summary>
    public static LevelData CurrentLevelData() {
        if(self == null) { return null; }
        return new LevelData(self.userWorld[self.currentLevel]);
    }
    /// <summary>
    /// Scans from the last level backwards and returns, as an int, the country of the first
    /// unlocked level found, which is the last one in table order. 0 comes back when self is null
    /// or every level is locked, and 0 is also the value of Spain.
    /// </summary>
    public static int GetLastUnlockedCountry() {
        if(self != null) {
            for(int i = self.userWorld.Length - 1; i > -1; i--) {
                if(!self.userWorld[i].locked) {
                    return (int)self.userWorld[i].country;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Star count from 0 to 3: one for all fog flags set, one for completion and one for the item.
    /// The fog star starts at 1 and drops to 0 on any unset flag, so an empty godfire earns it.
    /// Example: flags [true, false], completed and no item give 0 + 1 + 0 = 1.
    /// </summary>
    public int GetStars(int index) {
        int result = 1;
        foreach(bool b in userWorld[index].godfire) {
            if(!b) { result = 0; }
        }
        if(userWorld[index].completed) {
            result += 1;
        }
        if(userWorld[index].item) {
            result += 1;
        }
        return result;
    }

    /// <summary>
    /// Returns the index just before the first locked level after index 0, on the assumption that
    /// levels open in order. Example: levels 0 to 2 open and 3 locked give 2. Index 0 itself is
    /// never tested, so a locked level 0 followed by a locked level 1 still gives 0. Requires self
    /// to be set.
    /// </summary>
    public static int GetLastUnlockedLevel() {
        for(int i = 0; i < self.userWorld.Length; i++) {
            if(self.userWorld[i].locked && i > 0) return i - 1;
        }
        // Reached only when no level past index 0 is locked; the last index is returned if that
        // level is open.
        if(!self.userWorld[self.userWorld.Length - 1].locked) return self.userWorld.Length - 1;
        return 0;
    }
    /// <summary>
    /// Returns the live array from userWorld, not a copy, so writes by the caller change progress
    /// and are stored by the next Save.
    /// </summary>
    public bool[] GetCurrentFOG() { return userWorld[currentLevel].godfire; }
    #endregion


    #region Set Level
    /// <summary>
    /// maxLevel only tracks the highest level reached while isItsFirstTime is set.
    /// </summary>
    public void SetCurrentLevel(int currentLevel) {
        mCurrentLevel = currentLevel;
        if(isItsFirstTime && maxLevel < currentLevel) {
            maxLevel = currentLevel;
        }
    }
    /// <summary>
    /// Unlike the int overload, this sets the field directly and does not update maxLevel.
    /// </summary>
    public void SetCurrentLevel(LevelData ld) { mCurrentLevel = ld.indexInArray; }
    /// <summary>
    /// Merges one finished run into the current level and saves. Stars count only new achievements:
    /// the first completion, the fog set becoming complete during this call, and the first item
    /// pickup. Example: a first clear that gathers the last missing fogs and the item adds 3, while
    /// replaying a fully done level adds 0. Flags are only ever set, never cleared, so a weaker run
    /// cannot lose progress.
    /// </summary>
    public void LevelCompleted(bool[] fireOfGod) {
        int stars = 0;
        if(!userWorld[mCurrentLevel].completed) {
            stars++;
            userWorld[mCurrentLevel].completed = true;
            // The chest reward and the tutorial notice happen only on the first completion. The
            // reward comes from the static world table because userWorld copies do not carry it.
            ChestManager.self.WonChest(world[mCurrentLevel].reward);
            TutorialManager.self.LevelCompleted(mCurrentLevel);
        }
        // Opens the next level on every completion, first or not; the bound check skips this for
        // the last level.
        if(userWorld.Length > (mCurrentLevel + 1)) userWorld[mCurrentLevel + 1].locked = false;
        // Captured before the merge so that the fog star is granted only when this run fills the
        // last gap.
        bool hadAllFogs = this.userWorld[this.currentLevel].hasAllFogs;
        for(int i = 0; i < userWorld[mCurrentLevel].godfire.Length; i++) {
            // Fog flags are OR-ed in. A shorter fireOfGod array leaves the remaining flags as they
            // were, and a longer one has its extra entries ignored.
            if((i < fireOfGod.Length) && (fireOfGod[i]))
                userWorld[mCurrentLevel].godfire[i] = true;
        }
        // A level with no fogs already counts as complete before the merge, so it never earns this
        // star.
        if(!hadAllFogs && userWorld[mCurrentLevel].hasAllFogs) stars++;

        // Any non-null levelItem on the hero counts as having the item on this run.
        if(HeroScript.self.levelItem != null) {
            if(!userWorld[mCurrentLevel].item) {
                stars++;
                userWorld[mCurrentLevel].item = true;
            }
        }

        // Stars can be 0 here and are passed on all the same.
        ChestManager.self.AddStarsToSkullChest(stars, mCurrentLevel);
        // The gold setter also refreshes the on-screen gold text.
        gold += HeroScript.self.collectedCoins;
        // Runs after all flags, chests and gold are updated, so the file holds the whole result of
        // the run.
        Save();
        // Analytics run only outside the editor and read a fresh copy, so they report the state
        // after the merge.
        if(!Application.isEditor) {
            LevelData ld = GetLevelData(currentLevel);
            int godfireCount = ld.godfire.Length;
            for(int i = 0; i < ld.godfire.Length; i++) {
                if(ld.godfire[i]) { godfireCount--; }
            }
            // Reports the level name, the item and all-fogs flags as text, and this run's
            // collected coins as the score.
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete,
                                                                ld.name,
                                                                ld.item.ToString(),
                                                                ld.hasAllFogs.ToString(),
                                                                HeroScript.self.collectedCoins);
        }
    }
    #endregion

    /// <summary>
    /// True when every level of the country in userWorld is completed; a country with no levels
    /// also gives true.
    /// </summary>
    private bool IsCountryCompleted(Countrys country) {
        bool completed = true;
        foreach(Level l in userWorld) {
            if(l.country == country) {
                if(l.completed == false) {
                    completed = false;
                }
            }
        }
        return completed;
    }

    /// <summary>
    /// Reads the name from the static table, which matches userWorld because its entries are copied
    /// from there.
    /// </summary>
    public string GetCurrentLevelName() {
        return LangManager.GetTranslation(world[currentLevel].name);
    }
    public bool GetHasLevelItem() {
        if(userWorld[currentLevel].item) return true;
        return false;
    }
    /// <summary>
    /// Counts unset fog flags of the current level; for example [true, false, false] gives 2.
    /// </summary>
    public int GetRemainingFireOfGod() {
        int remainingFOG = 0;
        foreach(bool b in userWorld[currentLevel].godfire) {
            if(!b) {
                remainingFOG++;
            }
        }
        return remainingFOG;
    }


    /// <summary>
    /// Searches the static template, not userWorld, and requires all three keys to match.
    /// </summary>
    private bool LevelExists(Countrys country, Regions region, string name) {
        foreach(Level l in world) {
            if(l.country == country && l.region == region && l.name == name) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Changes the locked flag on the shared template entries, so userWorld entries copied before
    /// the call keep their own flag. Every matching entry is unlocked, and an error is logged when
    /// none matches.
    /// </summary>
    private bool UnlockLevelByName(Countrys country, Regions region, string name) {
        bool result = false;
        foreach(Level l in world) {
            if(l.country == country && l.region == region && l.name == name) {
                l.locked = false;
                result = true;
            }
        }
        if(!result) Debug.LogError("Can't unlock level because don't exists.");
        return result;
    }

    /// <summary>
    /// Replaces player progress with new template copies and resets the card, handbag and chest
    /// managers. It then sets the starting gold of 5 and gems of 1 through the setters, which also
    /// refresh the status texts.
    /// </summary>
    public void ResetAllProgress() {
        userWorld = GetZeroWorldProgress();
        CardManager.self.ResetAllProgress();
        HandBagManager.self.ResetAllProgress();
        ChestManager.self.ResetAllProgress();
        gold = 5;
        gems = 1;
    }

    /// <summary>
    /// Chooses between loading an existing file and starting a new game; isItsFirstTime is set only
    /// on the new-game branch.
    /// </summary>
    public void LoadOrCreateSavedata() {
        // A file whose name was joined to persistentDataPath without a path separator is moved
        // inside that folder before the check below, so it is the one that gets loaded.
        if(File.Exists(Application.persistentDataPath + "luckyman.sav")) {
            File.Move(Application.persistentDataPath + "luckyman.sav",
                      Application.persistentDataPath + "/luckyman.sav");
        }
        if(File.Exists(Application.persistentDataPath + "/luckyman.sav")) {
            Load();
        } else { // If file doesn't exists, make as new game file.
            ResetAllProgress();

            isItsFirstTime = true;

            // Writes the new state so that the following Load reads it back in the current layout.
            Save();
            // Save writes nothing in the editor with eDisableSave set; the reset progress stands.
            if(File.Exists(Application.persistentDataPath + "/luckyman.sav")) {
                Load();
            }
        }
    }

    /// <summary>
    /// Resets everything, then reads the file in the layout named by its leading int, so any state
    /// a layout lacks stays at the reset defaults. Each case must read fields in exactly the order
    /// that layout stores them, because one misplaced read shifts every later value. An unknown
    /// number, or 1 or 2, reads nothing further.
    /// </summary>
    public void Load() {
        ResetAllProgress();
        using BinaryReader reader = new BinaryReader(File.Open(Application.persistentDataPath + "/luckyman.sav", FileMode.Open));
        int version = reader.ReadInt32();
        Debug.Log("[GameProgress] Load v" + version);
        switch(version) {
            case 1: // v1 ---------------------------------------------------
                break;
            case 2: // v2 ---------------------------------------------------
                break;
            case 3: // v3 ---------------------------------------------------
                // Layout 3 stores a level count, then for each level its country, region, name,
                // completed, item, fog count and fog flags, and nothing for currencies or other
                // managers.
                int pc_3 = reader.ReadInt32();
                // Versions 3 to 5 store no lock flag: the first level and a completed one or the
                // one after it are open, as LevelCompleted leaves them.
                bool open_3 = true;
                for(int i = 0; i < pc_3; i++) {
                    Level level_3 = new Level();
                    level_3.country = (Countrys)reader.ReadInt32();
                    level_3.region = (Regions)reader.ReadInt32();
                    level_3.name = reader.ReadString();
                    level_3.completed = reader.ReadBoolean();
                    level_3.item = reader.ReadBoolean();
                    level_3.godfire = new bool[reader.ReadInt32()];
                    for(int g_3 = 0; g_3 < level_3.godfire.Length; g_3++) {
                        level_3.godfire[g_3] = reader.ReadBoolean();
                    }
                    // Example: records that are completed, completed, not completed and not
                    // completed give locked false, false, false and true. The first incomplete
                    // level stays open and the one after it is locked.
                    level_3.locked = !open_3 && !level_3.completed;
                    open_3 = level_3.completed;
                    // Matched into userWorld by country, region and name, so the file's order need
                    // not follow the table.
                    SetLevelData(level_3);
                }
                break;
            case 4: // v4 ---------------------------------------------------
                // Layout 4 stores levels as in layout 3, then cards, handbag slots and, last,
                // gold.
                int pc_4 = reader.ReadInt32();
                bool open_4 = true;
                for(int i = 0; i < pc_4; i++) {
                    Level level_4 = new Level();
                    level_4.country = (Countrys)reader.ReadInt32();
                    level_4.region = (Regions)reader.ReadInt32();
                    level_4.name = reader.ReadString();
                    level_4.completed = reader.ReadBoolean();
                    level_4.item = reader.ReadBoolean();
                    level_4.godfire = new bool[reader.ReadInt32()];
                    for(int g_4 = 0; g_4 < level_4.godfire.Length; g_4++) {
                        level_4.godfire[g_4] = reader.ReadBoolean();
                    }
                    level_4.locked = !open_4 && !level_4.completed;
                    open_4 = level_4.completed;
                    SetLevelData(level_4);
                }
                Card[] cards_4 = CardManager.self.cards;
                pc_4 = reader.ReadInt32();
                for(int i = 0; i < pc_4; i++) {
                    // Each record replaces the entry at its position in CardManager's array;
                    // records at or beyond Card.Type.kMaxType are not read.
                    if(i < (int)Card.Type.kMaxType) {
                        cards_4[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                // The slot count comes from the file and indexes HandBagManager's array directly,
                // so it must not exceed that array's length.
                HandBagManager.HandbagSlot[] hSlots_4 = HandBagManager.self.slots;
                pc_4 = reader.ReadInt32();
                for(int i = 0; i < pc_4; i++) {
                    hSlots_4[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                gold = reader.ReadInt32();
                break;
            case 5: // v5 ---------------------------------------------------
                // Layout 5 moves gold to the front and adds gems; levels, cards and slots follow
                // as in layout 4.
                gold = reader.ReadInt32();
                gems = reader.ReadInt32();
                int pc_5 = reader.ReadInt32();
                bool open_5 = true;
                for(int i = 0; i < pc_5; i++) {
                    Level level_5 = new Level();
                    level_5.country = (Countrys)reader.ReadInt32();
                    level_5.region = (Regions)reader.ReadInt32();
                    level_5.name = reader.ReadString();
                    level_5.completed = reader.ReadBoolean();
                    level_5.item = reader.ReadBoolean();
                    level_5.godfire = new bool[reader.ReadInt32()];
                    for(int g_5 = 0; g_5 < level_5.godfire.Length; g_5++) {
                        level_5.godfire[g_5] = reader.ReadBoolean();
                    }
                    level_5.locked = !open_5 && !level_5.completed;
                    open_5 = level_5.completed;
                    SetLevelData(level_5);
                }
                Card[] cards_5 = CardManager.self.cards;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    if(i < (int)Card.Type.kMaxType) {
                        cards_5[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                HandBagManager.HandbagSlot[] hSlots_5 = HandBagManager.self.slots;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    hSlots_5[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                break;
            case 6: // v6 ---------------------------------------------------
                // Layout 6 reorders the data to gold, gems, cards, slots and levels, and each
                // level record now carries its own locked flag, so the derived unlocking of
                // layouts 3 to 5 no longer applies.
                gold = reader.ReadInt32();
                gems = reader.ReadInt32();
                Card[] cards_6 = CardManager.self.cards;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    if(i < (int)Card.Type.kMaxType) {
                        cards_6[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                HandBagManager.HandbagSlot[] hSlots_6 = HandBagManager.self.slots;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    hSlots_6[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    Level level_6 = new Level();
                    level_6.country = (Countrys)reader.ReadInt32();
                    level_6.region = (Regions)reader.ReadInt32();
                    level_6.name = reader.ReadString();
                    // Read between name and completed, which is where Save writes it.
                    level_6.locked = reader.ReadBoolean();
                    level_6.completed = reader.ReadBoolean();
                    level_6.item = reader.ReadBoolean();
                    level_6.godfire = new bool[reader.ReadInt32()];
                    for(int g_6 = 0; g_6 < level_6.godfire.Length; g_6++) {
                        level_6.godfire[g_6] = reader.ReadBoolean();
                    }
                    SetLevelData(level_6);

                }
                break;
            // Layout 7 adds the chest pile after the levels.
            case 7: // v7 ---------------------------------------------------
                gold = reader.ReadInt32();
                gems = reader.ReadInt32();
                Card[] cards_7 = CardManager.self.cards;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    if(i < (int)Card.Type.kMaxType) {
                        cards_7[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                HandBagManager.HandbagSlot[] hSlots_7 = HandBagManager.self.slots;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    hSlots_7[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    Level level_7 = new Level();
                    level_7.country = (Countrys)reader.ReadInt32();
                    level_7.region = (Regions)reader.ReadInt32();
                    level_7.name = reader.ReadString();
                    level_7.locked = reader.ReadBoolean();
                    level_7.completed = reader.ReadBoolean();
                    level_7.item = reader.ReadBoolean();
                    level_7.godfire = new bool[reader.ReadInt32()];
                    for(int g_7 = 0; g_7 < level_7.godfire.Length; g_7++) {
                        level_7.godfire[g_7] = reader.ReadBoolean();
                    }
                    SetLevelData(level_7);

                }
                // The count from the file indexes chestPile directly. A slot whose stored type
                // equals Chest.Type.None is emptied and nothing more is read for it. Save writes
                // -1 for an empty slot, so the two line up when None has the value -1. A filled
                // slot carries its state and a DateTime stored with ToBinary.
                int chestPilePC_7 = reader.ReadInt32();
                for(int i = 0; i < chestPilePC_7; i++) {
                    ChestManager.self.chestPile[i] = new Chest((Chest.Type)reader.ReadInt32());
                    if(ChestManager.self.chestPile[i].mType == Chest.Type.None) {
                        ChestManager.self.chestPile[i] = null;
                    } else {
                        ChestManager.self.chestPile[i].mState = (Chest.State)reader.ReadInt32();
                        ChestManager.self.chestPile[i].mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                    }

                }
                break;
            // Layout 8 adds, at the end, the state and date of the free chest and the skull chest
            // plus the skull count.
            case 8: // v8 ---------------------------------------------------
                gold = reader.ReadInt32();
                gems = reader.ReadInt32();
                Card[] cards_8 = CardManager.self.cards;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    if(i < (int)Card.Type.kMaxType) {
                        cards_8[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                HandBagManager.HandbagSlot[] hSlots_8 = HandBagManager.self.slots;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    hSlots_8[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    Level level_8 = new Level();
                    level_8.country = (Countrys)reader.ReadInt32();
                    level_8.region = (Regions)reader.ReadInt32();
                    level_8.name = reader.ReadString();
                    level_8.locked = reader.ReadBoolean();
                    level_8.completed = reader.ReadBoolean();
                    level_8.item = reader.ReadBoolean();
                    level_8.godfire = new bool[reader.ReadInt32()];
                    for(int g_8 = 0; g_8 < level_8.godfire.Length; g_8++) {
                        level_8.godfire[g_8] = reader.ReadBoolean();
                    }
                    SetLevelData(level_8);

                }
                chestPilePC_7 = reader.ReadInt32();
                for(int i = 0; i < chestPilePC_7; i++) {
                    ChestManager.self.chestPile[i] = new Chest((Chest.Type)reader.ReadInt32());
                    if(ChestManager.self.chestPile[i].mType == Chest.Type.None) {
                        ChestManager.self.chestPile[i] = null;
                    } else {
                        ChestManager.self.chestPile[i].mState = (Chest.State)reader.ReadInt32();
                        ChestManager.self.chestPile[i].mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                    }
                }
                ChestManager.self.mFreeChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mFreeChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mSkullChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mSkullsCollected = reader.ReadInt32();
                break;
            // Layout 9 adds, after each piled chest's date, the country it was obtained in.
            case 9: // v9 ---------------------------------------------------
                gold = reader.ReadInt32();
                gems = reader.ReadInt32();
                Card[] cards_9 = CardManager.self.cards;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    if(i < (int)Card.Type.kMaxType) {
                        cards_9[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                HandBagManager.HandbagSlot[] hSlots_9 = HandBagManager.self.slots;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    hSlots_9[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    Level level_9 = new Level();
                    level_9.country = (Countrys)reader.ReadInt32();
                    level_9.region = (Regions)reader.ReadInt32();
                    level_9.name = reader.ReadString();
                    level_9.locked = reader.ReadBoolean();
                    level_9.completed = reader.ReadBoolean();
                    level_9.item = reader.ReadBoolean();
                    level_9.godfire = new bool[reader.ReadInt32()];
                    for(int g_9 = 0; g_9 < level_9.godfire.Length; g_9++) {
                        level_9.godfire[g_9] = reader.ReadBoolean();
                    }
                    SetLevelData(level_9);

                }
                chestPilePC_7 = reader.ReadInt32();
                for(int i = 0; i < chestPilePC_7; i++) {
                    ChestManager.self.chestPile[i] = new Chest((Chest.Type)reader.ReadInt32());
                    if(ChestManager.self.chestPile[i].mType == Chest.Type.None) {
                        ChestManager.self.chestPile[i] = null;
                    } else {
                        ChestManager.self.chestPile[i].mState = (Chest.State)reader.ReadInt32();
                        ChestManager.self.chestPile[i].mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                        ChestManager.self.chestPile[i].mCountryObtained = (Countrys)reader.ReadInt32();
                    }
                }
                ChestManager.self.mFreeChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mFreeChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mSkullChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mSkullsCollected = reader.ReadInt32();
                break;
            // Layout 10 stores CardManager's obtained-card count right after gems.
            case 10: // v10 ---------------------------------------------------
                gold = reader.ReadInt32();
                gems = reader.ReadInt32();
                CardManager.self.mObtainedCards = reader.ReadInt32();
                Card[] cards_10 = CardManager.self.cards;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    if(i < (int)Card.Type.kMaxType) {
                        cards_10[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                HandBagManager.HandbagSlot[] hSlots_10 = HandBagManager.self.slots;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    hSlots_10[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    Level level_10 = new Level();
                    level_10.country = (Countrys)reader.ReadInt32();
                    level_10.region = (Regions)reader.ReadInt32();
                    level_10.name = reader.ReadString();
                    level_10.locked = reader.ReadBoolean();
                    level_10.completed = reader.ReadBoolean();
                    level_10.item = reader.ReadBoolean();
                    level_10.godfire = new bool[reader.ReadInt32()];
                    for(int g_10 = 0; g_10 < level_10.godfire.Length; g_10++) {
                        level_10.godfire[g_10] = reader.ReadBoolean();
                    }
                    SetLevelData(level_10);

                }
                chestPilePC_7 = reader.ReadInt32();
                for(int i = 0; i < chestPilePC_7; i++) {
                    ChestManager.self.chestPile[i] = new Chest((Chest.Type)reader.ReadInt32());
                    if(ChestManager.self.chestPile[i].mType == Chest.Type.None) {
                        ChestManager.self.chestPile[i] = null;
                    } else {
                        ChestManager.self.chestPile[i].mState = (Chest.State)reader.ReadInt32();
                        ChestManager.self.chestPile[i].mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                        ChestManager.self.chestPile[i].mCountryObtained = (Countrys)reader.ReadInt32();
                    }
                }
                ChestManager.self.mFreeChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mFreeChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mSkullChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mSkullsCollected = reader.ReadInt32();
                break;
            // Layout 11 is the one Save writes: layout 10 followed by music volume, effects volume
            // and language.
            case 11: // v11 ---------------------------------------------------
                gold = reader.ReadInt32();
                gems = reader.ReadInt32();
                CardManager.self.mObtainedCards = reader.ReadInt32();
                Card[] cards_11 = CardManager.self.cards;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    if(i < (int)Card.Type.kMaxType) {
                        cards_11[i] = new Card((Card.Type)reader.ReadInt32(),
                                (Card.State)reader.ReadInt32(),
                                reader.ReadInt32(),
                                reader.ReadInt32());
                    }
                }
                HandBagManager.HandbagSlot[] hSlots_11 = HandBagManager.self.slots;
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    hSlots_11[i] = new HandBagManager.HandbagSlot((HandBagManager.HandbagSlot.State)reader.ReadInt32(), (Card.Type)reader.ReadInt32());
                }
                pc_5 = reader.ReadInt32();
                for(int i = 0; i < pc_5; i++) {
                    Level level_11 = new Level();
                    level_11.country = (Countrys)reader.ReadInt32();
                    level_11.region = (Regions)reader.ReadInt32();
                    level_11.name = reader.ReadString();
                    level_11.locked = reader.ReadBoolean();
                    level_11.completed = reader.ReadBoolean();
                    level_11.item = reader.ReadBoolean();
                    level_11.godfire = new bool[reader.ReadInt32()];
                    for(int g_11 = 0; g_11 < level_11.godfire.Length; g_11++) {
                        level_11.godfire[g_11] = reader.ReadBoolean();
                    }
                    SetLevelData(level_11);
                }
                chestPilePC_7 = reader.ReadInt32();
                for(int i = 0; i < chestPilePC_7; i++) {
                    ChestManager.self.chestPile[i] = new Chest((Chest.Type)reader.ReadInt32());
                    if(ChestManager.self.chestPile[i].mType == Chest.Type.None) {
                        ChestManager.self.chestPile[i] = null;
                    } else {
                        ChestManager.self.chestPile[i].mState = (Chest.State)reader.ReadInt32();
                        ChestManager.self.chestPile[i].mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                        ChestManager.self.chestPile[i].mCountryObtained = (Countrys)reader.ReadInt32();
                    }
                }
                ChestManager.self.mFreeChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mFreeChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mState = (Chest.State)reader.ReadInt32();
                ChestManager.self.mSkullChest.mDateObtained = DateTime.FromBinary(reader.ReadInt64());
                ChestManager.self.mSkullChest.mSkullsCollected = reader.ReadInt32();
                SoundManager.self.eMusicVolume = reader.ReadSingle();
                SoundManager.self.eFXVolume = reader.ReadSingle();
                // The language is stored as the int value of SystemLanguage.
                LangManager.currentLanguage = (SystemLanguage)reader.ReadInt32();
                break;
        }
        // Releases the file; the using declaration would also dispose the reader when the method
        // ends.
        reader.Close();
    }
    /// <summary>
    /// Copies one loaded record into the first userWorld entry with the same country, region and
    /// name, and drops a record with no match. Fog flags are copied only up to the shorter length,
    /// so a level whose fog count changed keeps the overlap: a saved array of 5 into a table array
    /// of 7 fills the first 5 and leaves the last 2 as reset.
    /// </summary>
    private void SetLevelData(Level le) {
        for(int i = 0; i < userWorld.Length; i++) {
            if(userWorld[i].country == le.country &&
               userWorld[i].region == le.region &&
               userWorld[i].name == le.name) {
                // Layouts 3 to 5 pass the lock flag that Load derived; later layouts pass the
                // stored one.
                userWorld[i].locked = le.locked;
                userWorld[i].completed = le.completed;
                userWorld[i].item = le.item;
                for(int g = 0; g < userWorld[i].godfire.Length; g++) {
                    if(g < le.godfire.Length) {
                        userWorld[i].godfire[g] = le.godfire[g];
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Writes layout 11 in full and replaces any existing file through FileMode.Create. The field
    /// order here must match case 11 of Load exactly, so changing it needs a new layout number and
    /// a matching Load case. In the editor nothing is written while eDisableSave is set.
    /// </summary>
    public void Save() {
        if((!Application.isEditor) || (!eDisableSave)) {
            BinaryWriter writer = new BinaryWriter(File.Open(Application.persistentDataPath + "/luckyman.sav", FileMode.Create));
            // Load switches on this number.
            writer.Write(11);// Version Number
            Debug.Log("[GameProgress] Save v" + 9);
            writer.Write(gold);
            writer.Write(gems);

            writer.Write(CardManager.self.mObtainedCards);
            Card[] cards = CardManager.self.cards;
            // Every card is written, while Load fills only indices below Card.Type.kMaxType.
            writer.Write(cards.Length);

            for(int i = 0; i < cards.Length; i++) {
                writer.Write((int)cards[i].type);
                writer.Write((int)cards[i].state);
                writer.Write(cards[i].level);
                writer.Write(cards[i].collected);
            }

            HandBagManager.HandbagSlot[] slots = HandBagManager.self.slots;
            writer.Write(slots.Length);
            for(int i = 0; i < slots.Length; i++) {
                writer.Write((int)slots[i].state);
                // An empty slot stores -1 as its card type, and Load passes that value straight to
                // the HandbagSlot constructor.
                if(slots[i].card == null) { writer.Write(-1); } else {
                    writer.Write((int)slots[i].card.type);
                }
            }

            writer.Write(userWorld.Length);
            for(int i = 0; i < userWorld.Length; i++) {
                writer.Write((int)userWorld[i].country);
                writer.Write((int)userWorld[i].region);
                // BinaryWriter stores strings with a length prefix, which is what ReadString
                // expects.
                writer.Write(userWorld[i].name);
                writer.Write(userWorld[i].locked);
                writer.Write(userWorld[i].completed);
                writer.Write(userWorld[i].item);
                writer.Write(userWorld[i].godfire.Length);
                foreach(bool g in userWorld[i].godfire) {
                    writer.Write(g);
                }
            }

            // Empty pile slots store only -1; filled ones store type, state, date as
            // DateTime.ToBinary and country.
            writer.Write(ChestManager.self.chestPile.Length);
            for(int i = 0; i < ChestManager.self.chestPile.Length; i++) {
                if(ChestManager.self.chestPile[i] == null) { writer.Write(-1); } else {
                    writer.Write((int)ChestManager.self.chestPile[i].mType);
                    writer.Write((int)ChestManager.self.chestPile[i].mState);
                    writer.Write(ChestManager.self.chestPile[i].mDateObtained.ToBinary());
                    writer.Write((int)ChestManager.self.chestPile[i].mCountryObtained);
                }
            }
            writer.Write((int)ChestManager.self.mFreeChest.mState);
            writer.Write(ChestManager.self.mFreeChest.mDateObtained.ToBinary());
            writer.Write((int)ChestManager.self.mSkullChest.mState);
            writer.Write(ChestManager.self.mSkullChest.mDateObtained.ToBinary());
            writer.Write(ChestManager.self.mSkullChest.mSkullsCollected);
            writer.Write(SoundManager.self.eMusicVolume);
            writer.Write(SoundManager.self.eFXVolume);
            writer.Write((int)LangManager.currentLanguage);
            writer.Close();
        }
    }

    /// <summary>
    /// Builds userWorld from deep copies of the template, so player progress never writes into
    /// world. The copies start with whatever locked flags and indexInArray the template holds at
    /// call time.
    /// </summary>
    private Level[] GetZeroWorldProgress() {
        Level[] zeroWorld = new Level[world.Length];
        for(int i = 0; i < world.Length; i++) {
            zeroWorld[i] = new Level(world[i]);
        }
        return zeroWorld;
    }
}
