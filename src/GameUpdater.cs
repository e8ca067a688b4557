/*
 * Works out which game-balance database the game runs on, loads it and starts the main menu.
 * CheckUpdates either loads at once or asks a server for the latest app version while a 20-second
 * Timeout waits as a fallback. WaitForRequest reacts to each reply according to the shared state
 * field: it may show an update window, or save a database and unzip an expansion into persistent
 * storage. GetLatestJson chooses between the bundled JSON and a decrypted downloaded copy.
 * ApplyDatabase copies the chosen tables into static arrays on other game classes, marks the state
 * Completed, and launches the menu after a minimum on-screen time.
 */
using Newtonsoft.Json;
using System.IO;
#pragma warning disable 0618
using System;
using System.Collections;
using UnityEngine;

public class GameUpdater : MonoBehaviour 
{

	/// <summary>
	/// Stage of the update flow. WaitForRequest uses it to decide what a finished download means,
	/// and Timeout uses Completed to know loading already happened.
	/// </summary>
	public enum State
	{
		None = -1,
		CheckNewApp = 0,
		CheckNewJson = 1,
		LoadJson = 2,
		DownloadExpansion = 3,
		Completed = 4
	}

	/// <summary>
	/// Key passed to MyCrypt.Decrypt when reading the downloaded database file. It is serialized,
	/// so the inspector can override it.
	/// </summary>
	[SerializeField] private string cryptkey = "REPLACE_WITH_BASE64_KEY";
	/// <summary>
	/// Set in Awake. The file stored here holds the downloaded bytes exactly as received, and
	/// GetLatestJson decrypts them on every read.
	/// </summary>
	private string DOWNLOADED_DATABASE_PATH;
	/// <summary>
	/// Folder the expansion zip is unpacked into. Its "version" file must exist before any
	/// downloaded database is used.
	/// </summary>
	public static string LUCKYMAN_EXPANSION_PATH;

	/// <summary>
	/// Seconds CheckUpdates waits for the network before Timeout falls back to the best database
	/// already on disk.
	/// </summary>
	private static float TIME_OUT_SECONDS = 20.0f;
	/// <summary>
	/// Minimum seconds between CheckUpdates and LaunchGame, so the checking screen does not flash
	/// past.
	/// </summary>
	private static float MIN_SHOW_TIME = 6.0f;

	public static GameUpdater self;
	/// <summary>
	/// In the editor, the network path runs only when this is true. Otherwise the editor loads the
	/// database straight away.
	/// </summary>
	public bool eTestServer;
	public GameObject uiCheckingForUpdatesText;
	public GameObject wdwUpdateApp;

	private string mLocalJson;
	private string mWebJson;
	/// <summary>
	/// WaitForRequest reads this only when it starts. After a timeout, any coroutine started later
	/// skips all its work.
	/// </summary>
	private bool mIsTimedOut = false;
	/// <summary>
	/// Never set before CheckUpdates, so it holds the enum default 0 (CheckNewApp), and the first
	/// reply is treated as the app-version answer.
	/// </summary>
	private State state;
	private DateTime mTimeWhenStarted;

	//JSON FILE STRUCTURE______________________________
	[Serializable]
	public class World
	{
		public string name;
		public string country;
		public string region;
		public string reward;
		public string filename;
		public int godfire;
		public string song;
		/// <summary>
		/// Newtonsoft keeps these initializer values when the JSON leaves the field out, so a
		/// missing entry means locked with tutorial -1.
		/// </summary>
		public bool locked = true;
		public int tutorial = -1;
	}

	[Serializable]
	public class ChestTimes
	{
		public string name;
		public int hours;
		public int minutes;
		public int seconds;
	}

	/// <summary>
	/// One row of a per-region table. ApplyDatabase writes the six region fields to columns 0–5 in
	/// declaration order (Spain … Tutorial). Name is read only for checkpoint_costs.
	/// </summary>
	[Serializable]
	public class ChestQuants
	{
		public string name;
		public int Spain;
		public int Egypt;
		public int Sumer;
		public int Mexico;
		public int Antartica;
		public int Tutorial;
	}

	[Serializable]
	public class CardTypes
	{
		public string name;
		public bool active;
	}

	[Serializable]
	public class CardMaxLevel
	{
		public string name;
		public int max;
	}

	[Serializable]
	public class CardTable
	{
		public int level;
		public int kCommon;
		public int kRare;
		public int kEpic;
		public int kLegendary;
	}

	[Serializable]
	public class CardUpgradeTimes
	{
		public string name;
		/// <summary>
		/// One entry per upgrade level. ApplyDatabase writes index j to column j of the row for the
		/// card type given by name.
		/// </summary>
		public float[] duration;
	}

	[Serializable]
	private class LuckymanJsonFile
	{
		/// <summary>
		/// GetLatestJson compares this number to pick the bundled or downloaded database.
		/// zipVersion is compared with the integer in the expansion's version file.
		/// </summary>
		public int version;
		public int zipVersion;
		public World[] world;
		public ChestTimes[] chest_open_times;
		public ChestTimes[] chest_regeneration_times;
		public ChestQuants[] chest_gems_min;
		public ChestQuants[] chest_gems_max;
		public ChestQuants[] chest_gold_min;
		public ChestQuants[] chest_gold_max;
		public ChestQuants[] chest_card_amount;
		public int[] chest_card_rarity_probability;
		public ChestQuants[] chest_type_probability;
		public CardTypes[] typeAvailable;
		public CardMaxLevel[] max_level_table_;
		public CardTable[] upgrade_card_table_;
		public CardTable[] upgrade_gold_table_;
		public CardTable[] upgrade_cooldown_table_;
		public CardUpgradeTimes[] upgrade_duration_table_;
		public ChestQuants[] chest_prices_in_store;
		public int[] gold_pack_cost_in_gems;
		public int[] gold_pack_quantity;
		public int[] gems_pack_quantity;

		public ChestQuants[] checkpoint_costs;
		/// <summary>
		/// Default applies when the JSON omits the field, as described for World above.
		/// </summary>
		public int SKULL_CHEST_REQUIRED_STARS = 10;

	}

	private LuckymanJsonFile currentJsonDB;
	/// <summary>
	/// This file only ever sets this to true, in GetLatestJson. ApplyDatabase then tells the
	/// background and language managers to switch to downloaded content.
	/// </summary>
	public static bool USE_DOWNLOADED_FILES = false;

	/// <summary>
	/// Paths are built here because persistentDataPath is read at runtime. CheckUpdates and
	/// GetLatestJson depend on them, so Awake must run first.
	/// </summary>
	void Awake() 
	{
		self = this;

		DOWNLOADED_DATABASE_PATH = UnityEngine.Application.persistentDataPath + "/luckyman_game_database.json";
		LUCKYMAN_EXPANSION_PATH = UnityEngine.Application.persistentDataPath + "/luckyman_expansion";
	}

	/// <summary>
	/// Entry point of the flow. With no network, or in the editor without eTestServer, the database
	/// loads synchronously. Otherwise the version request starts, and Timeout is scheduled
	/// alongside it so that a slow or failed request still ends in a loaded game.
	/// </summary>
	public void CheckUpdates()
	{
		mTimeWhenStarted = DateTime.Now;
		if ((Application.isEditor && !eTestServer) || Application.internetReachability == NetworkReachability.NotReachable) 
		{
			state = State.LoadJson;
			currentJsonDB = GetLatestJson();
			ApplyDatabase();
		}
		else
		{
			uiCheckingForUpdatesText.SetActive(true);
			WWW www = new WWW("http://updates.example/lastluckymanversion.txt");
			StartCoroutine(WaitForRequest(www));
			Invoke("Timeout",TIME_OUT_SECONDS);
		}
	}

	/// <summary>
	/// Called by Invoke after TIME_OUT_SECONDS. Does nothing once ApplyDatabase has set Completed.
	/// Otherwise it blocks further downloads and loads whatever database is available now.
	/// </summary>
	public void Timeout()
	{
		if(state != State.Completed)
		{
			mIsTimedOut = true;
			state = State.LoadJson;
			currentJsonDB = GetLatestJson();
			ApplyDatabase();
		}
	}

	/// <summary>
	/// The bundled "game_database" resource is always parsed first. The downloaded file is
	/// considered only when both it and the expansion version file exist. Ties go to the download:
	/// bundled version 5 and downloaded version 5 returns the downloaded copy and sets
	/// USE_DOWNLOADED_FILES.
	/// </summary>
	private LuckymanJsonFile GetLatestJson()
	{
		var localDataBase = Resources.Load("game_database") as TextAsset;
		LuckymanJsonFile localJson = JsonConvert.DeserializeObject<LuckymanJsonFile>(localDataBase.text);


		if (File.Exists(DOWNLOADED_DATABASE_PATH) && File.Exists(LUCKYMAN_EXPANSION_PATH + "/version")) 
		{
			string decriptJson;
			using (FileStream input = new FileStream(DOWNLOADED_DATABASE_PATH, FileMode.Open, FileAccess.Read))
			using (var output = new MemoryStream()) {
				// The file on disk is encrypted, so it is decrypted into memory and never written
				// back in plain form.
				MyCrypt.Decrypt(input, output, cryptkey);
				// Rewind after decryption has written to the stream, so the reader starts at the
				// first byte.
				output.Position = 0;
				decriptJson = new StreamReader(output).ReadToEnd();
			}

			LuckymanJsonFile downloadedJson = JsonConvert.DeserializeObject<LuckymanJsonFile>(decriptJson);

			Debug.Log("[GameUpdater] Localv=" + localJson.version + " downloaded=" + downloadedJson.version);

			if (downloadedJson.version >= localJson.version) 
			{
				USE_DOWNLOADED_FILES = true;
				return downloadedJson;
			}
			else
			{
				return localJson;
			}
		} 
		else 
		{
			Debug.LogWarning("[GameUpdater] No se encuentra el archivo database descargado o el zip.");
			return localJson;
		}
	}

	/// <summary>
	/// Reads the bundled database only and applies it with launchGame false, so the main menu is
	/// not started from here.
	/// </summary>
	public void ForceLoadLocalJson()
	{
		var localDataBase = Resources.Load("game_database") as TextAsset;
		currentJsonDB = JsonConvert.DeserializeObject<LuckymanJsonFile>(localDataBase.text);
		ApplyDatabase(false);
	}

	private void LoadLuckymanJson(LuckymanJsonFile structure, string[] jsonContents)
	{

	}

	/// <summary>
	/// Coroutine shared by every request. The yield waits for the WWW to finish, then the current
	/// state chooses how to handle the reply. On an error it only logs, and the pending Timeout
	/// later loads the fallback database.
	/// </summary>
	IEnumerator WaitForRequest(WWW www)
	{
		if (!mIsTimedOut) 
		{
			yield return www;
			if (www.error == null) 
			{
				switch (state) 
				{
				case State.CheckNewApp:
					// Version parsing compares numerically, field by field: a reply of "1.10"
					// beats an app version of "1.9". Text that is not dotted numbers makes the
					// constructor throw and ends this coroutine, leaving the pending Timeout to
					// load the fallback database.
					if (new Version(www.text) > new Version(Application.version)) 
					{
						// The answer came, so the timeout must not launch the game behind the update window.
						CancelInvoke("Timeout");
						wdwUpdateApp.SetActive(true);
					}
					else
					{
						// Not update app: Then Load json
						state = State.LoadJson;
						currentJsonDB = GetLatestJson();
						ApplyDatabase();
					}

					break;

				case State.CheckNewJson:

					// Saves the reply bytes unchanged, overwriting any earlier download.
					// Decryption happens later, in GetLatestJson.
					using (FileStream fs = new FileStream(DOWNLOADED_DATABASE_PATH, FileMode.Create, FileAccess.Write)) {
						fs.Write (www.bytes, 0, www.bytes.Length);
						fs.Flush();
						fs.Close();
					}
					currentJsonDB = GetLatestJson();

					// Without a version file, GetLatestJson has just ignored the new download, so
					// the expansion must be fetched before the new database can take effect.
					if (!File.Exists(LUCKYMAN_EXPANSION_PATH + "/version")) 
					{
						DownloadExpansion(www);
					}
					else
					{
						int zipVersion = 0;
						using (FileStream fs = new FileStream(LUCKYMAN_EXPANSION_PATH + "/version", FileMode.Open, FileAccess.Read)) 
						{
						using (BinaryReader br = new BinaryReader(fs)) {
								// The version file holds one binary Int32. Example: file holds 3
								// and the database says zipVersion 4, so the expansion is
								// downloaded again. With 4 and 4, the database is applied as is.
								zipVersion = br.ReadInt32();
							}
						}

						if(zipVersion < currentJsonDB.zipVersion) 
						{
							DownloadExpansion(www);
						}
						else
						{
							ApplyDatabase();
						}
					}


					break;

				case State.DownloadExpansion:
					// The zip goes to the temporary cache, then is unpacked into the persistent
					// expansion folder.
					using (FileStream fs = new FileStream(UnityEngine.Application.temporaryCachePath + "/luckyman_expansion.zip",FileMode.Create,FileAccess.Write))
					{
						fs.Write(www.bytes,0,www.bytes.Length);
					}

					MyZip.DirUnzip(UnityEngine.Application.temporaryCachePath + "/luckyman_expansion.zip",null,LUCKYMAN_EXPANSION_PATH);
					// Reloaded after unzipping because the version file may only now exist, which
					// lets GetLatestJson accept the downloaded database.
					currentJsonDB = GetLatestJson();

					ApplyDatabase();

					break;
				}
			}
			else 
			{
				Debug.Log("WWW Error: " + www.error);
			}
		}
	}

	/// <summary>
	/// The state must change before the coroutine starts so that its reply is handled as an
	/// expansion zip. The incoming www argument is replaced by the new request.
	/// </summary>
	private void DownloadExpansion(WWW www)
	{
		state = State.DownloadExpansion;
		www = new WWW("http://updates.example/luckyman_expansion.zip");
		StartCoroutine(WaitForRequest(www));
	}

	/// <summary>
	/// Copies every table of currentJsonDB into static arrays owned by other classes. Enum.Parse
	/// throws on any name not in the target enum. Most tables are written row by row into existing
	/// arrays, so the JSON may not hold more rows than those arrays. Sets Completed before
	/// launching, which turns a later Timeout into a no-op.
	/// </summary>
	private void ApplyDatabase(bool launchGame = true)
	{
		GameProgress.world = new GameProgress.Level[currentJsonDB.world.Length];
		for (int i = 0; i<currentJsonDB.world.Length; ++i) 
		{
			GameProgress.world [i] = new GameProgress.Level ();
			GameProgress.world [i].name = currentJsonDB.world [i].name;
			GameProgress.world [i].country = (GameProgress.Countrys)Enum.Parse (typeof(GameProgress.Countrys), currentJsonDB.world [i].country);
			GameProgress.world [i].region = (GameProgress.Regions)Enum.Parse (typeof(GameProgress.Regions), currentJsonDB.world [i].region);
			GameProgress.world [i].reward = (Chest.Type)Enum.Parse (typeof(Chest.Type), currentJsonDB.world [i].reward);
			GameProgress.world [i].filename = currentJsonDB.world [i].filename;
			GameProgress.world [i].tutorial = currentJsonDB.world [i].tutorial;
			// The JSON gives a count, which becomes a bool array of that length with every entry
			// false.
			GameProgress.world [i].godfire = new bool[currentJsonDB.world[i].godfire];
			GameProgress.world [i].locked = currentJsonDB.world[i].locked;
			// A missing song is logged and skipped, so that level keeps the default song value
			// instead of failing the parse.
			if(currentJsonDB.world[i].song == null)
			{
				Debug.LogError("[GameUpdater] Json song of level "+i+" is null");
			}
			else
			{
				GameProgress.world [i].song = (SoundManager.Songs)Enum.Parse( typeof(SoundManager.Songs),currentJsonDB.world[i].song);
			}
		}

		for (int i = 0; i<currentJsonDB.chest_open_times.Length; ++i) 
		{
			Chest.chest_open_times [i] = new TimeSpan (currentJsonDB.chest_open_times [i].hours, currentJsonDB.chest_open_times [i].minutes, currentJsonDB.chest_open_times [i].seconds);
		}
		for (int i = 0; i<currentJsonDB.chest_regeneration_times.Length; ++i) 
		{
			Chest.chest_regeneration_times [i] = new TimeSpan (currentJsonDB.chest_regeneration_times [i].hours, currentJsonDB.chest_regeneration_times [i].minutes, currentJsonDB.chest_regeneration_times [i].seconds);
		}

		Chest.SKULL_CHEST_REQUIRED_STARS = currentJsonDB.SKULL_CHEST_REQUIRED_STARS;

		for (int i = 0; i<currentJsonDB.chest_type_probability.Length; ++i) 
		{
			Chest.chest_type_probability [i,0] = currentJsonDB.chest_type_probability [i].Spain;
			Chest.chest_type_probability [i,1] = currentJsonDB.chest_type_probability [i].Egypt;
			Chest.chest_type_probability [i,2] = currentJsonDB.chest_type_probability [i].Sumer;
			Chest.chest_type_probability [i,3] = currentJsonDB.chest_type_probability [i].Mexico;
			Chest.chest_type_probability [i,4] = currentJsonDB.chest_type_probability [i].Antartica;
			Chest.chest_type_probability [i,5] = currentJsonDB.chest_type_probability [i].Tutorial;
		}
		for (int i = 0; i<currentJsonDB.chest_gems_min.Length; ++i) 
		{
			Chest.chest_gems_min [i,0] = currentJsonDB.chest_gems_min [i].Spain;
			Chest.chest_gems_min [i,1] = currentJsonDB.chest_gems_min [i].Egypt;
			Chest.chest_gems_min [i,2] = currentJsonDB.chest_gems_min [i].Sumer;
			Chest.chest_gems_min [i,3] = currentJsonDB.chest_gems_min [i].Mexico;
			Chest.chest_gems_min [i,4] = currentJsonDB.chest_gems_min [i].Antartica;
			Chest.chest_gems_min [i,5] = currentJsonDB.chest_gems_min [i].Tutorial;
		}
		for (int i = 0; i<currentJsonDB.chest_gems_max.Length; ++i) 
		{
			Chest.chest_gems_max [i,0] = currentJsonDB.chest_gems_max [i].Spain;
			Chest.chest_gems_max [i,1] = currentJsonDB.chest_gems_max [i].Egypt;
			Chest.chest_gems_max [i,2] = currentJsonDB.chest_gems_max [i].Sumer;
			Chest.chest_gems_max [i,3] = currentJsonDB.chest_gems_max [i].Mexico;
			Chest.chest_gems_max [i,4] = currentJsonDB.chest_gems_max [i].Antartica;
			Chest.chest_gems_max [i,5] = currentJsonDB.chest_gems_max [i].Tutorial;
		}
		for (int i = 0; i<currentJsonDB.chest_gold_min.Length; ++i) 
		{
			Chest.chest_gold_min [i,0] = currentJsonDB.chest_gold_min [i].Spain;
			Chest.chest_gold_min [i,1] = currentJsonDB.chest_gold_min [i].Egypt;
			Chest.chest_gold_min [i,2] = currentJsonDB.chest_gold_min [i].Sumer;
			Chest.chest_gold_min [i,3] = currentJsonDB.chest_gold_min [i].Mexico;
			Chest.chest_gold_min [i,4] = currentJsonDB.chest_gold_min [i].Antartica;
			Chest.chest_gold_min [i,5] = currentJsonDB.chest_gold_min [i].Tutorial;
		}
		for (int i = 0; i<currentJsonDB.chest_gold_max.Length; ++i) 
		{
			Chest.chest_gold_max [i,0] = currentJsonDB.chest_gold_max [i].Spain;
			Chest.chest_gold_max [i,1] = currentJsonDB.chest_gold_max [i].Egypt;
			Chest.chest_gold_max [i,2] = currentJsonDB.chest_gold_max [i].Sumer;
			Chest.chest_gold_max [i,3] = currentJsonDB.chest_gold_max [i].Mexico;
			Chest.chest_gold_max [i,4] = currentJsonDB.chest_gold_max [i].Antartica;
			Chest.chest_gold_max [i,5] = currentJsonDB.chest_gold_max [i].Tutorial;
		}
		for (int i = 0; i<currentJsonDB.chest_card_amount.Length; ++i) 
		{
			Chest.chest_card_amount [i, 0] = currentJsonDB.chest_card_amount [i].Spain;
			Chest.chest_card_amount [i, 1] = currentJsonDB.chest_card_amount [i].Egypt;
			Chest.chest_card_amount [i, 2] = currentJsonDB.chest_card_amount [i].Sumer;
			Chest.chest_card_amount [i, 3] = currentJsonDB.chest_card_amount [i].Mexico;
			Chest.chest_card_amount [i, 4] = currentJsonDB.chest_card_amount [i].Antartica;
			Chest.chest_card_amount [i, 5] = currentJsonDB.chest_card_amount [i].Tutorial;
		}
		for (int i = 0; i<currentJsonDB.chest_card_rarity_probability.Length; ++i) 
		{
			CardManager.card_rarity_probability[i] = currentJsonDB.chest_card_rarity_probability [i];
		}
		for (int i = 0; i<currentJsonDB.typeAvailable.Length; ++i) 
		{
			// Indexed by the parsed enum value, so JSON order does not matter. If a name appears
			// twice, the last entry wins.
			Card.typeAvailable[(int)Enum.Parse(typeof(Card.Type),currentJsonDB.typeAvailable[i].name)] = currentJsonDB.typeAvailable[i].active;
		}
		for (int i = 0; i<currentJsonDB.max_level_table_.Length; ++i) 
		{
			CardManager.max_level_table_[(int)Enum.Parse(typeof(Card.Rarity),currentJsonDB.max_level_table_[i].name)] = currentJsonDB.max_level_table_[i].max;
		}
		for (int i = 0; i<currentJsonDB.upgrade_card_table_.Length; ++i) 
		{
			CardManager.upgrade_card_table_ [i, 0] = currentJsonDB.upgrade_card_table_[i].kCommon;
			CardManager.upgrade_card_table_ [i, 1] = currentJsonDB.upgrade_card_table_[i].kRare;
			CardManager.upgrade_card_table_ [i, 2] = currentJsonDB.upgrade_card_table_[i].kEpic;
			CardManager.upgrade_card_table_ [i, 3] = currentJsonDB.upgrade_card_table_[i].kLegendary;
		}
		for (int i = 0; i<currentJsonDB.upgrade_gold_table_.Length; ++i) 
		{
			CardManager.upgrade_gold_table_ [i, 0] = currentJsonDB.upgrade_gold_table_[i].kCommon;
			CardManager.upgrade_gold_table_ [i, 1] = currentJsonDB.upgrade_gold_table_[i].kRare;
			CardManager.upgrade_gold_table_ [i, 2] = currentJsonDB.upgrade_gold_table_[i].kEpic;
			CardManager.upgrade_gold_table_ [i, 3] = currentJsonDB.upgrade_gold_table_[i].kLegendary;
		}
		for (int i = 0; i<currentJsonDB.upgrade_cooldown_table_.Length; ++i) 
		{
			CardManager.upgrade_cooldown_table_ [i, 0] = currentJsonDB.upgrade_cooldown_table_[i].kCommon;
			CardManager.upgrade_cooldown_table_ [i, 1] = currentJsonDB.upgrade_cooldown_table_[i].kRare;
			CardManager.upgrade_cooldown_table_ [i, 2] = currentJsonDB.upgrade_cooldown_table_[i].kEpic;
			CardManager.upgrade_cooldown_table_ [i, 3] = currentJsonDB.upgrade_cooldown_table_[i].kLegendary;
		}
		for (int i = 0; i<currentJsonDB.upgrade_duration_table_.Length; ++i) 
		{
			int cardType = (int)Enum.Parse(typeof(Card.Type),currentJsonDB.upgrade_duration_table_[i].name);
			for (int j = 0; j<currentJsonDB.upgrade_duration_table_[i].duration.Length; ++j)
			{
				CardManager.upgrade_duration_table_[cardType, j] = currentJsonDB.upgrade_duration_table_[i].duration[j];
			}
		}
		for (int i = 0; i<currentJsonDB.chest_prices_in_store.Length; ++i) 
		{
			Chest.chest_prices_in_store [i, 0] = currentJsonDB.chest_prices_in_store [i].Spain;
			Chest.chest_prices_in_store [i, 1] = currentJsonDB.chest_prices_in_store [i].Egypt;
			Chest.chest_prices_in_store [i, 2] = currentJsonDB.chest_prices_in_store [i].Sumer;
			Chest.chest_prices_in_store [i, 3] = currentJsonDB.chest_prices_in_store [i].Mexico;
			Chest.chest_prices_in_store [i, 4] = currentJsonDB.chest_prices_in_store [i].Antartica;
			Chest.chest_prices_in_store [i, 5] = currentJsonDB.chest_prices_in_store [i].Tutorial;
		}
		for (int i = 0; i<currentJsonDB.gold_pack_cost_in_gems.Length; ++i) 
		{
			WdwStore.gold_pack_cost_in_gems[i] = currentJsonDB.gold_pack_cost_in_gems [i];
		}
		for (int i = 0; i<currentJsonDB.gold_pack_quantity.Length; ++i) 
		{
			WdwStore.gold_pack_quantity[i] = currentJsonDB.gold_pack_quantity [i];
		}
		for (int i = 0; i<currentJsonDB.gems_pack_quantity.Length; ++i) 
		{
			WdwStore.gems_pack_quantity[i] = currentJsonDB.gems_pack_quantity [i];
		}

		for (int i = 0; i<currentJsonDB.checkpoint_costs.Length; ++i)
		{
			// Only rows named "Base" and "RetryIncrease" are read. Any other name is ignored.
			switch(currentJsonDB.checkpoint_costs[i].name)
			{
				case "Base":
				WdwStore.checkpont_base_cost[0] = currentJsonDB.checkpoint_costs[i].Spain;
				WdwStore.checkpont_base_cost[1] = currentJsonDB.checkpoint_costs[i].Egypt;
				WdwStore.checkpont_base_cost[2] = currentJsonDB.checkpoint_costs[i].Sumer;
				WdwStore.checkpont_base_cost[3] = currentJsonDB.checkpoint_costs[i].Mexico;
				WdwStore.checkpont_base_cost[4] = currentJsonDB.checkpoint_costs[i].Antartica;
				WdwStore.checkpont_base_cost[5] = currentJsonDB.checkpoint_costs[i].Tutorial;
				break;

				case "RetryIncrease":
				WdwStore.checkpont_retry_increase[0] = currentJsonDB.checkpoint_costs[i].Spain;
				WdwStore.checkpont_retry_increase[1] = currentJsonDB.checkpoint_costs[i].Egypt;
				WdwStore.checkpont_retry_increase[2] = currentJsonDB.checkpoint_costs[i].Sumer;
				WdwStore.checkpont_retry_increase[3] = currentJsonDB.checkpoint_costs[i].Mexico;
				WdwStore.checkpont_retry_increase[4] = currentJsonDB.checkpoint_costs[i].Antartica;
				WdwStore.checkpont_retry_increase[5] = currentJsonDB.checkpoint_costs[i].Tutorial;
				break;
			}
		}

		state = State.Completed;

		if (USE_DOWNLOADED_FILES) 
		{
			// Lets these managers pick up downloaded content only after the database itself is in
			// place.
			Background.self.UseDownloadedBackgrounds ();
			LangManager.self.Start ();
			Debug.Log ("[GameUpdater] Using downloaded files.");
		} 
		else 
		{
			Debug.Log ("[GameUpdater] Using local files.");
		}	

		if (launchGame) 
		{
			// Example: ApplyDatabase finishing 2.5 s after CheckUpdates schedules LaunchGame 3.5 s
			// later. Finishing after 6 s launches at once.
			if(DateTime.Now.Subtract(mTimeWhenStarted).TotalSeconds > MIN_SHOW_TIME)
				LaunchGame();
			else
			{
				Invoke("LaunchGame",MIN_SHOW_TIME - (float)DateTime.Now.Subtract(mTimeWhenStarted).TotalSeconds);
			}
		}
	}

	void LaunchGame()
	{
		GameNewMainMenu.self.StartMainMenu();
	}

	/// <summary>
	/// Button handler for the update window. It opens the store page only on Android and does
	/// nothing on other platforms.
	/// </summary>
	public void BtnUpdate()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.ZenviNix.Luckyman");
		}
	}


	void Update() 
	{
	}
}
