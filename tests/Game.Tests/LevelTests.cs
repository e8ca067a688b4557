/*
 * Plays real levels through the game's start-up and map. Boot unlocks levels and sets gems, and
 * Start taps a level's dot and presses Play. Tap turns a world point into a tap command through
 * the main camera. Tests advance time with wait commands and read the hero, level and progress
 * singletons; the first test also reopens its data path in a fresh Play to check what was saved.
 * ChestTests reuses Boot and TapDot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
	static GameLevelRuntime Level => GameLevelRuntime.self;
	static HeroScript Hero => HeroScript.self;

	/// <summary>Boots with levels 0..last unlocked and the given gems; the store and back redraws the map.</summary>
	internal static Play Boot(int last, int gems = 1, string data = null)
	{
		// Without a data path a fresh one is used; the wait lets start-up finish before the unlock
		// flags and gems are overwritten.
		Play p = new Play(dataPath: data).Do("wait 7");
		for (int i = 0; i <= last; i++)
		{
			GameProgress.self.userWorld[i].locked = false;
		}
		GameProgress.self.gems = gems;
		return p.Do("click BtnStore", "click BtnStory");
	}

	/// <summary>The typed tap on a world point (its screen pixels through the main camera).</summary>
	internal static string Tap(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		// Invariant formatting and whole pixels keep locale decimal commas out of the command
		// text.
		return FormattableString.Invariant($"tap {s.x:0} {s.y:0}");
	}

	internal static string TapDot(int level) => Tap(MapGenerator.self.mLevelDots[level].transform.position);

	/// <summary>A tap on column k's body, below the items and the hero (notes/levels.md).</summary>
	internal static string TapColumn(int k) => Tap(new Vector3(Level.columns[k].transform.position.x + 0.52f, 0.14f, 0));

	/// <summary>Picks the level's dot on the map and, once the map has glided to it, plays it.</summary>
	static Play Start(int level, int gems = 1) => Boot(level, gems).Do(TapDot(level), "wait 1", "click BtnPlay");

	[Fact]
	public void HeroCollectsItemsPassesATappedColumnWinsAndTheResultIsSaved()
	{
		string data;
		using (Play p = Start(9))
		{
			data = p.DataPath;
			Assert.Equal(9, GameProgress.self.currentLevel);
			// By 4.5 s two coins and one fire have been collected, and Egypt music plays.
			p.Do("wait 4.5");
			Assert.Equal("2", Play.Text("CoinsCounter"));
			Assert.Equal("1", Play.Text("FireOfGodCounter"));
			Assert.Equal("Egypt1", SoundManager.self.gMusicPlayer.clip.name);
			p.Do("wait 5");
			// Column 12, tapped as the hero nears it, starts dropping and is 4 to 4.3 high a
			// second later.
			Column wall = Level.columns[12].GetComponent<Column>();
			p.Do(TapColumn(12), "wait 1");
			Assert.Equal(Column.State.Dropping, wall.state);
			Assert.InRange(wall.transform.position.y, 4f, 4.3f);
			p.Do("wait 13");
			Assert.True(Play.Active("WdwEndOfLevelCount"));
			// The win point: the hero just past column N-8
			Assert.Equal(HeroScript.State.Victory, Hero.state);
			Assert.InRange(Hero.transform.position.x - Level.columns[Level.columnsLength - 8].transform.position.x, 0f, 0.05f);
			Assert.Equal("5", Play.Text("EndCoins"));
			Assert.Equal("9", Play.Text("EndFOG"));
			Assert.True(Play.Active("EndLevelItem"));
			Assert.Equal("Amazing!!!", Play.Text("EndTitleText"));
			// The win unlocks level 10, pays 10 gold and puts a Wood chest in slot 0.
			Assert.False(GameProgress.self.userWorld[10].locked);
			Assert.Equal(10, GameProgress.self.gold);
			Assert.Equal(Chest.Type.Wood, ChestManager.self.chestPile[0].mType);

			p.Do("click BtnContinue", "wait 1");
			Assert.False(Play.Active("HUD"));
			Assert.Equal("Giza 3", Play.Text("LevelName"));
			p.Do(TapDot(9), "wait 1");
			Assert.True(Play.Active("CheckLevelCompleted"));
			Assert.True(Play.Active("Star2"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
		// Reloaded from the same data path, level 9 is completed with all its fires.
		using (Play p = new Play(dataPath: data).Do("wait 7"))
		{
			Assert.True(GameProgress.self.userWorld[9].completed);
			Assert.True(GameProgress.self.userWorld[9].hasAllFogs);
		}
	}

	[Fact]
	public void StuckHeroDiesAndACheckpointRetryKeepsSavedFiresAndChargesGemsOnlyWhileTheyLast()
	{
		using (Play p = Boot(9, gems: 250))
		{
			// All its fires saved: they stay taken after a retry too
			Array.Fill(GameProgress.self.userWorld[9].godfire, true);
			// With 250 gems, 22 s into play the hero is dead; the pause menu follows 3 s later,
			// with resume disabled.
			p.Do(TapDot(9), "wait 1", "click BtnPlay", "wait 22");
			Assert.Equal(HeroScript.State.Dead, Hero.state);
			Assert.False(Play.Active("WdwPauseMenu"));
			p.Do("wait 3");
			Assert.True(Play.Active("WdwPauseMenu"));
			Assert.False(Play.Find("BtnResume").GetComponent<Button>().interactable);
			Assert.Equal("Checkpoint 100", Play.Text("BtnCheckPointText"));

			// The first checkpoint retry costs 100: 250 becomes 150.
			p.Do("click BtnCheckPoint");
			Assert.False(Play.Active("WdwPauseMenu"));
			Assert.Equal(150, GameProgress.self.gems);
			// The hero respawns 0.5 to 0.6 right of column 8 and 0.81 above it, walking.
			Vector3 d = Hero.transform.position - Level.columns[8].transform.position;
			Assert.InRange(d.x, 0.5f, 0.6f);
			Assert.Equal(0.81f, d.y, 2);
			Assert.Equal(HeroScript.State.Walking, Hero.state);
			p.Do("wait 1");
			Assert.Equal(28, Level.columnsContainer.transform.childCount);

			// Dies again at the same wall: the next retry costs 200, more than is left
			p.Do("wait 15");
			Assert.True(Play.Active("WdwPauseMenu"));
			Assert.Equal("Checkpoint 200", Play.Text("BtnCheckPointText"));
			Assert.Equal("9/9", Play.Text("PauseFOG"));
			Assert.False(Play.Find("BtnCheckPoint").GetComponent<Button>().interactable);
			p.Do("click BtnCheckPoint", "click BtnMenu");
			// The disabled retry button charges nothing, and Menu returns to the story screen.
			Assert.Equal(150, GameProgress.self.gems);
			Assert.True(Play.Active("WdwStory"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void PauseStopsTimeResumeGoesOnRestartStartsOverMenuLeaves()
	{
		using (Play p = Start(8))
		{
			p.Do("wait 3.5", "click BtnPause");
			// Pause sets timeScale to 0, so a second of waiting leaves the hero where it was.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("2", Play.Text("PauseCoinsGot"));
			float x = Hero.transform.position.x;
			p.Do("wait 1");
			Assert.Equal(x, Hero.transform.position.x);
			p.Do("click BtnResume", "wait 1");
			Assert.True(Hero.transform.position.x > x + 0.9f);
			// Restart restores timeScale and puts the hero back at the start with no coins.
			p.Do("click BtnPause", "click BtnRestart");
			Assert.False(Play.Active("WdwPauseMenu"));
			Assert.Equal(1f, Time.timeScale);
			Assert.InRange(Hero.transform.position.x, 0.5f, 0.6f);
			Assert.Equal("0", Play.Text("CoinsCounter"));
			p.Do("click BtnPause", "click BtnMenu", "wait 1");
			Assert.True(Play.Active("WdwStory"));
			Assert.False(Play.Active("HUD"));
			Assert.False(Play.Active("Hero"));
			// Leaving empties the column container and switches to the menu music.
			Assert.Equal(0, Level.columnsContainer.transform.childCount);
			Assert.Equal("Menu", SoundManager.self.gMusicPlayer.clip.name);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void EveryWorldLevelFileLoadsAsAFinishableLevel()
	{
		using (Play p = Boot(0))
		{
			FileManagerRuntime files = Level.GetComponent<FileManagerRuntime>();
			foreach (GameProgress.Level l in GameProgress.world)
			{
				// Loads each world level straight through the runtime file manager, without the
				// map.
				files.LoadLevelRuntime(l.filename, true);
				int n = Level.columnsLength, fires = 0, stars = 0, coins = 0;
				Assert.True(n >= 17, l.filename);
				Assert.Equal(Item.Types.CheckPoint, Level.items[0].GetComponent<Item>().type);
				Assert.Equal(0, Level.items[0].GetComponent<Item>().positionInColumns);
				for (int i = 0; i < Level.itemsLength; i++)
				{
					Item it = Level.items[i].GetComponent<Item>();
					fires += it.type == Item.Types.FireOfGod ? 1 : 0;
					stars += it.type == Item.Types.Star ? 1 : 0;
					coins += it.type == Item.Types.Coin1 ? 1 : 0;
					// Every item must sit before the last 8 columns, where the win point lies.
					Assert.True(it.positionInColumns < n - 8, l.filename);
					// Item x is column index times 1.04 plus 0.52; for column 4 that is 4.68.
					Assert.Equal(it.positionInColumns * 1.04f + 0.52f, it.transform.position.x, 3);
				}
				Assert.Equal(l.godfire.Length, fires);
				Assert.Equal(1, stars);
				Assert.True(coins > 0);
				Assert.Equal(l.region == GameProgress.Regions.Gizeh ? "Gizeh" : "Altamira", Level.backgroundName);
				// Column 4 sits at 4 × 1.04 = 4.16.
				Assert.Equal(4.16f, Level.columns[4].transform.position.x, 3);
			}
			// These checks apply to the last level loaded: column 14 waits, column 13 is fixed and
			// the speed is 1.2.
			Assert.Equal(Column.State.Waiting, Level.columns[14].GetComponent<Column>().state);
			Assert.Equal(Column.State.Fixed, Level.columns[13].GetComponent<Column>().state);
			Assert.Equal(1.2f, Level.levelSpeed);
			p.Do("wait 0.1");
			// After a frame, every loaded column is in the container.
			Assert.Equal(Level.columnsLength, Level.columnsContainer.transform.childCount);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
