/*
 * Checks the story map and starting a level from it. The cases tap level dots and read the level
 * panel, drag the map, and rebuild it from a downloaded layout file into which an extra cloud
 * value is written. They also fill every chest slot before playing and play the first level from
 * the welcome screen. LevelTests supplies the boot and the tap commands, and world progress is
 * changed directly through GameProgress.self before a tap refreshes the panel.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StoryTests
{
	[Fact]
	public void MapHasADotPerLevelAndATapSelectsOnlyAnUnlockedOne()
	{
		using (Play p = LevelTests.Boot(8))
		{
			Assert.Equal(16, MapGenerator.self.mLevelDots.Length);
			Assert.Equal("Basque Country 1", Play.Text("LevelName"));
			// Dot 9 is locked here: the panel keeps the previous name and the denied sound plays.
			p.Do(LevelTests.TapDot(9), "wait 1");
			Assert.Equal("Basque Country 1", Play.Text("LevelName"));
			Assert.Equal("AccessDenied-1", SoundManager.self.gSFXPlayer.lastOneShot.name);
			p.Do(LevelTests.TapDot(8), "wait 1");
			Assert.Equal("Giza 1", Play.Text("LevelName"));
			Assert.Equal("0/9", Play.Text("TextFOG"));
			Assert.False(Play.Active("CheckLevelCompleted") || Play.Active("CheckLevelItem") || Play.Active("Star0"));

			// Marking level 3 completed, with its item and one of its fires, shows both checks,
			// "1/6" and Star2, but not Star1.
			GameProgress.Level l = GameProgress.self.userWorld[3];
			l.completed = l.item = true;
			l.godfire[0] = true;
			p.Do(LevelTests.TapDot(3), "wait 1");
			Assert.Equal("Basque Country 4", Play.Text("LevelName"));
			Assert.Equal("1/6", Play.Text("TextFOG"));
			Assert.True(Play.Active("CheckLevelCompleted") && Play.Active("CheckLevelItem") && Play.Active("Star2"));
			Assert.False(Play.Active("Star1"));

			// A drag scrolls the map
			float x = Camera.main.transform.position.x;
			// A drag of 200 pixels to the left, from x 700 to x 500.
			p.Do("down 700 300", "move 650 300", "move 500 300", "up 500 300");
			// The camera moves right by 200 * 10 / 648, about 3.09, checked to one decimal.
			Assert.Equal(x + 200 * 10 / 648f, Camera.main.transform.position.x, 1);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	/// <summary>A downloaded layout with a cloud-only slot after the first: the map is drawn again, its dots a slot
	/// further on and the path between them, not between the old ones still waiting for the frame's end.</summary>
	[Fact]
	public void MapIsDrawnAgainFromADownloadedLayoutWithACloudOnlySlot()
	{
		using (Play p = LevelTests.Boot(8))
		{
			float x1 = MapGenerator.self.mLevelDots[1].transform.position.x;
			byte[] map = File.ReadAllBytes(Path.Combine(Play.Root, "Assets", "Resources", "MapConfig.bytes"));
			BinaryReader r = new BinaryReader(new MemoryStream(map));
			// Skips 21 bytes, then reads past a count-prefixed list of strings, so end0 is where
			// that list ends.
			r.ReadBytes(21);
			for (int tiles = r.ReadInt32(); tiles > 0; tiles--)
			{
				r.ReadString();
			}
			int end0 = (int)r.BaseStream.Position;
			Directory.CreateDirectory(Path.GetDirectoryName(MapGenerator.SAVE_PATH_DOWNLOADED));
			// Copies the bundled layout with two ints in place of its first 8 bytes and
			// kMAP_CLOUDS inserted right after the string list.
			using (BinaryWriter w = new BinaryWriter(File.Create(MapGenerator.SAVE_PATH_DOWNLOADED)))
			{
				w.Write(2);
				w.Write(4);
				w.Write(map, 8, end0 - 8);
				w.Write(MapGenerator.kMAP_CLOUDS);
				w.Write(map, end0, map.Length - end0);
			}
			// Loads the downloaded file and draws the map again within the same frame.
			MapGenerator.self.Load(true);
			MapGenerator.self.GenerateMapGraphics();
			Vector3 d0 = MapGenerator.self.mLevelDots[0].transform.position, d1 = MapGenerator.self.mLevelDots[1].transform.position;
			Assert.Equal(x1 + 7.92f, d1.x, 2);
			Vector3 piece = MapGenerator.self.gMapPathContainer.transform.GetChild(GameProgress.world.Length).position;
			// The path piece lies on the straight line between the new dots 0 and 1, so the two
			// legs add up to their distance.
			Assert.Equal((d1 - d0).magnitude, (piece - d0).magnitude + (d1 - piece).magnitude, 2);
			// The wait lets the end-of-frame work run and must show no exception.
			p.Do("wait 1");
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void PlayWithEveryChestSlotFullAsksFirst()
	{
		using (Play p = LevelTests.Boot(8))
		{
			// Four wooden chests fill the slots, so Play asks for confirmation first.
			for (int i = 0; i < 4; i++)
			{
				ChestManager.self.WonChest(Chest.Type.Wood);
			}
			p.Do(LevelTests.TapDot(8), "wait 1", "click BtnPlay");
			Assert.True(Play.Active("WdwArkSlotsFull"));
			p.Do("click BtnPlayNo");
			Assert.False(Play.Active("WdwArkSlotsFull"));
			// Declining keeps the menu and starts no level.
			Assert.False(Play.Active("HUD"));
			p.Do("click BtnPlay", "click BtnPlayConfirm");
			Assert.True(Play.Active("HUD"));
			Assert.False(Play.Active("MainMenus"));
			Assert.Equal(8, GameProgress.self.currentLevel);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void WelcomeScreenPlaysTheFirstLevel()
	{
		using (Play p = new Play().Do("wait 7", "click BtnWelcomeScreen"))
		{
			Assert.False(Play.Active("WdwWelcomeGift"));
			Assert.True(Play.Active("HUD"));
			Assert.Equal(0, GameProgress.self.currentLevel);
			// The first level has 34 columns.
			Assert.Equal(34, GameLevelRuntime.self.columnsLength);
			p.Do("wait 2");
			Assert.Equal("VasqueCountry", SoundManager.self.gMusicPlayer.clip.name);
		}
	}
}
