/*
 * Plays the in-level lessons and the menu tutorials that follow them, reading each text box and
 * waiting for the hand pointer before each tap. Until steps time in tenths of a second until a
 * condition holds. Read waits for the box's tap prompt, takes its text and closes the box with a
 * click, and Hand waits for the pointer, while the tap commands come from LevelTests. Each case
 * calls Read and Hand in the order the lesson shows its texts and pointers, so that every tap
 * lands while the pointer is up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
	static GameLevelRuntime Level => GameLevelRuntime.self;
	static Column Col(int k) => Level.columns[k].GetComponent<Column>();

	/// <summary>Typed waits of a tenth of a second until the condition holds (a minute at most).</summary>
	static Play Until(Play p, Func<bool> done)
	{
		// At most 600 steps, or 60 s of game time, and the final assert fails the case if the
		// condition never held.
		for (int i = 0; i < 600 && !done(); i++)
		{
			p.Do("wait 0.1");
		}
		Assert.True(done());
		return p;
	}

	/// <summary>The text of the box once typed out, which a tap then closes.</summary>
	static string Read(Play p)
	{
		Until(p, () => Play.Active("TapToContinue"));
		string text = Play.Text("TextBoxText");
		p.Do("click TextBox");
		// Empty, fully transparent color tags are stripped so the text compares as plain words.
		return text.Replace("<color=#00000000></color>", "");
	}

	static Play Hand(Play p) => Until(p, () => Play.Active("TutorialHand"));

	static string Floating() => Play.Text("FloatingTextMsg");

	[Fact]
	public void FirstLessonIsFollowedToTheLevelsEndThenTheHandLeadsToTheFirstChest()
	{
		using (Play p = new Play().Do("wait 7", "click BtnWelcomeScreen"))
		{
			Assert.Equal("First lesson: the pillars move when you touch them.", Read(p));
			Read(p);
			// Column 6 is the one the pointer awaits, and the tap starts it dropping.
			Hand(p).Do(LevelTests.TapColumn(6));
			Assert.Equal(Column.State.Dropping, Col(6).state);
			Assert.Equal("The pillar on the left is lower. Bring this one down to its height.", Read(p));
			Assert.Equal("Now the explorer can go ahead.", Read(p));
			// After the drop, column 6 stands between 2.3 and 2.5.
			Assert.InRange(Col(6).transform.position.y, 2.3f, 2.5f);
			Read(p);
			Hand(p).Do(LevelTests.TapColumn(9));
			Assert.Equal("The pillar on the left is higher. Raise this one to its height.", Read(p));
			Assert.Equal("Now try with two columns.", Read(p));
			Read(p);
			Hand(p).Do(LevelTests.TapColumn(12));
			Hand(p).Do(LevelTests.TapColumn(13));
			Assert.Equal("Second lesson: coins.", Read(p));
			Read(p);
			Hand(p).Do(LevelTests.TapColumn(16));
			Read(p);
			Hand(p).Do(LevelTests.TapColumn(16));
			Assert.Equal("You found a coin!", Read(p));
			// After a second tap, column 16 stands between 1.3 and 1.4.
			Assert.InRange(Col(16).transform.position.y, 1.3f, 1.4f);
			Hand(p).Do(LevelTests.TapColumn(16));
			Assert.Equal("Collect the fires of god on the way.", Read(p));
			// The ceiling columns are there during the fires lesson.
			Assert.True(Play.Active("CeilColumns(Clone)"));
			Read(p);
			Hand(p).Do(LevelTests.TapColumn(20));
			Hand(p).Do(LevelTests.TapColumn(20));
			// The taps on column 20 end the level with a victory, and the first level is marked
			// completed.
			Until(p, () => Play.Active("WdwEndOfLevelCount"));
			Assert.Equal(HeroScript.State.Victory, HeroScript.self.state);
			Assert.True(GameProgress.self.userWorld[0].completed);
			Assert.Equal("That's all. Now you can play!", Read(p));

			// The first chest's menu tutorial, over the end window and again on the menu
			Assert.True(Play.Active("MenuBlackBackground"));
			// Four seconds pass before continuing, then one more for the menu to come up.
			p.Do("wait 4", "click BtnContinue", "wait 1");
			Assert.True(Play.Active("WdwStory"));
			Assert.True(Play.Active("TutorialHand"));
			p.Do("click BtnHand");
			Assert.False(Play.Active("TutorialHand"));
			Assert.False(Play.Active("MenuBlackBackground"));
			// Tapping the pointer leaves the wooden chest shown.
			Assert.Equal("Wooden chest", Play.Text("ChestName"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void TapsTheLessonDoesNotWaitForMoveNothingAndWrongTouchesAreTold()
	{
		using (Play p = new Play().Do("wait 7", "click BtnWelcomeScreen"))
		{
			Read(p);
			Read(p);
			// Column input is off until the hand shows
			p.Do("wait 2", LevelTests.TapColumn(6), "wait 0.5");
			// The early tap leaves column 6 waiting, unmoved at 5.64, and shows no message.
			Assert.Equal(Column.State.Waiting, Col(6).state);
			Assert.Equal(5.64f, Col(6).transform.position.y, 2);
			Assert.False(Play.Active("FloatingTextMsg"));

			Hand(p).Do(LevelTests.TapColumn(5));
			// Column 5 can't move, and the message says so in magenta.
			Assert.Equal("This pillar can't move", Floating());
			Assert.Equal(Color.magenta, Play.Find("FloatingTextMsg").GetComponent<Text>().color);
			// Only the awaited column moves; a drag is told apart from a tap
			p.Do(LevelTests.TapColumn(9));
			// TapColumn's command is split on spaces, and tokens 1 and 2 give the column's screen
			// point for a drag by hand down to y 250.
			string[] at = LevelTests.TapColumn(9).Split(' ');
			p.Do($"down {at[1]} {at[2]}", $"move {at[1]} 250", $"up {at[1]} 250");
			Assert.Equal("Tap, don't drag", Floating());
			// Neither the tap nor the drag moved column 9, and the pointer still waits for column
			// 6.
			Assert.Equal(Column.State.Waiting, Col(9).state);
			Assert.True(Play.Active("TutorialHand"));
			p.Do(LevelTests.TapColumn(6));
			Assert.False(Play.Active("TutorialHand"));
			Assert.Equal(Column.State.Dropping, Col(6).state);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void AfterTheThirdLevelTheBagHandShowsAgainOnRestartAndItsCardIsDraggedInTheJumperLesson()
	{
		string data;
		using (Play p = LevelTests.Boot(2))
		{
			data = p.DataPath;
			// Lesson 2 is free play: every movable column answers, a touch that changes nothing is told
			p.Do(LevelTests.TapDot(2), "wait 1", "click BtnPlay");
			// Once the hero passes x 4.2, two taps on column 7 end with the yellow message that
			// the left pillar is lower.
			Until(p, () => HeroScript.self.transform.position.x > 4.2f).Do(LevelTests.TapColumn(7), LevelTests.TapColumn(7));
			Assert.Equal("The left pillar is lower", Floating());
			Assert.Equal(Color.yellow, Play.Find("FloatingTextMsg").GetComponent<Text>().color);
			Until(p, () => HeroScript.self.transform.position.x > 9.4f).Do(LevelTests.TapColumn(12));
			Until(p, () => HeroScript.self.transform.position.x > 15.7f).Do(LevelTests.TapColumn(18));
			Until(p, () => Play.Active("WdwEndOfLevelCount"));
			// The end window comes with the dark background of the next menu tutorial.
			Assert.True(Play.Active("MenuBlackBackground"));
			p.Do("wait 4", "click BtnContinue", "wait 1");
			Assert.True(Play.Active("TutorialHand"));
		}
		// On the same data the bag pointer shows again on the new boot.
		using (Play p = new Play(dataPath: data).Do("wait 7"))
		{
			Assert.True(Play.Active("TutorialHand"));
			p.Do("click BtnHand", "wait 1");
			Assert.True(Play.Active("WdwBag"));
			// Slot 2 of the bag shows the power_ups_0 card.
			Assert.Equal("power_ups_0", Play.Find("BagSlot2/ItemImage").GetComponent<Image>().sprite.name);
			Assert.False(Play.Active("TutorialHand"));

			p.Do("click BtnStory", LevelTests.TapDot(3), "wait 1", "click BtnPlay");
			Assert.Equal("Drag a card out of your bag to use its power.", Read(p));
			Hand(p);
			// The hero stands in Stop until the card is used.
			Assert.Equal(HeroScript.State.Stop, HeroScript.self.state);
			// Dragging from the in-game slot to (576, 400) puts the card to work, and the hero
			// walks again.
			p.Do("down IngameSlot2", "move 576 400", "up 576 400");
			Assert.Equal(Card.StateInGame.kWorking, CardManager.self.cards[0].state_in_game_);
			Assert.False(Play.Active("TutorialHand"));
			Assert.Equal(HeroScript.State.Walking, HeroScript.self.state);
			Until(p, () => HeroScript.self.transform.position.x > 5f).Do(LevelTests.TapColumn(8));
			Until(p, () => Play.Active("WdwEndOfLevelCount"));
			Assert.Equal(HeroScript.State.Victory, HeroScript.self.state);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void ARestartWhileTheLessonWaitsStartsItAgainAtItsFirstText()
	{
		using (Play p = new Play().Do("wait 7", "click BtnWelcomeScreen"))
		{
			Read(p);
			Read(p);
			// The tap starts a timed step; the restart comes before its second is up
			Hand(p).Do(LevelTests.TapColumn(6), "click BtnPause", "click BtnRestart");
			// After the restart the lesson starts again from its first text, followed by the touch
			// instruction.
			Assert.Equal("First lesson: the pillars move when you touch them.", Read(p));
			Assert.Equal("Touch the column to move it.", Read(p));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
