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
			p.Do(LevelTests.TapDot(9), "wait 1");
			Assert.Equal("Basque Country 1", Play.Text("LevelName"));
			Assert.Equal("AccessDenied-1", SoundManager.self.gSFXPlayer.lastOneShot.name);
			p.Do(LevelTests.TapDot(8), "wait 1");
			Assert.Equal("Giza 1", Play.Text("LevelName"));
			Assert.Equal("0/9", Play.Text("TextFOG"));
			Assert.False(Play.Active("CheckLevelCompleted") || Play.Active("CheckLevelItem") || Play.Active("Star0"));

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
			p.Do("down 700 300", "move 650 300", "move 500 300", "up 500 300");
			Assert.Equal(x + 200 * 10 / 648f, Camera.main.transform.position.x, 1);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void PlayWithEveryChestSlotFullAsksFirst()
	{
		using (Play p = LevelTests.Boot(8))
		{
			for (int i = 0; i < 4; i++)
			{
				ChestManager.self.WonChest(Chest.Type.Wood);
			}
			p.Do(LevelTests.TapDot(8), "wait 1", "click BtnPlay");
			Assert.True(Play.Active("WdwArkSlotsFull"));
			p.Do("click BtnPlayNo");
			Assert.False(Play.Active("WdwArkSlotsFull"));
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
			Assert.Equal(34, GameLevelRuntime.self.columnsLength);
			p.Do("wait 2");
			Assert.Equal("VasqueCountry", SoundManager.self.gMusicPlayer.clip.name);
		}
	}
}
