/*
 * Exercises the level editor in a scratch working directory. Editor copies the game's Resources
 * there without any level folder, writes one level file by hand and opens the editor on it through
 * its file panel. The helpers turn world points and column indices into screen coordinates through
 * the main camera, so they only work once the scene is running. Tests drive selection, dragging,
 * grouping, duplication, the column generator, test play, files and undo by commands, then read
 * the results back from GEditor.self.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level editor through the start's editor scene, in a temporary working directory holding a copy of
/// Assets/Resources and a test level, "flat": 20 columns at y 2 (4..7 groupable, sprite 11; the rest movable, 12),
/// a checkpoint on column 0 and coins on columns 3 and 5.</summary>
public class EditorTests
{
	/// <summary>
	/// Set by each Editor call; Level builds its paths from it.
	/// </summary>
	string dir;

	Play Editor(int columns = 20)
	{
		dir = Play.NewTemp("editor");
		string res = Path.Combine(Play.Root, "Assets", "Resources");
		// Paths containing /levels/ are skipped, so flat is the only level file, as the file
		// test's single-file check needs.
		foreach (string f in Directory.GetFiles(res, "*", SearchOption.AllDirectories).Where(f => !f.Contains("/levels/")))
		{
			string to = Path.Combine(dir, "Assets", "Resources", Path.GetRelativePath(res, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		// An empty file name gives the levels folder itself.
		Directory.CreateDirectory(Level(""));
		// Level layout as written below: version 5, name, column count, then per column x, y, an
		// int, a sprite index and a bool (17 bytes); then item count and per item a bool, column
		// index, y and type; then a background name and two floats.
		using (BinaryWriter w = new BinaryWriter(File.Create(Level("flat.bytes"))))
		{
			w.Write(5);
			w.Write("flat");
			w.Write(columns);
			for (int i = 0; i < columns; i++)
			{
				// Columns sit one grid step apart, so column i is at x = i * gridSize.
				w.Write(i * GEditor.gridSize);
				w.Write(2f);
				w.Write(0);
				w.Write(i >= 4 && i <= 7 ? 11 : 12);
				w.Write(false);
			}
			w.Write(3);
			foreach (int i in new[] { 0, 3, 5 })
			{
				w.Write(false);
				w.Write(i);
				w.Write(2.5f);
				// Column 0 gets the checkpoint; columns 3 and 5 get coins.
				w.Write((int)(i == 0 ? Item.Types.CheckPoint : Item.Types.Coin1));
			}
			w.Write("Altamira");
			w.Write(1f);
			w.Write(4.76f);
		}
		// Loading through the file panel closes it, which the first test checks.
		return new Play(editor: true, workDir: dir).Do("click flat", "click BtnLoad");
	}

	string Level(string file)
	{
		return Path.Combine(dir, "Assets", "Resources", "levels", file);
	}

	/// <summary>The screen point of a world point, "X Y" as the commands take it.</summary>
	static string At(float x, float y)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
		return s.x + " " + s.y;
	}

	/// <summary>A point on column k's body.</summary>
	static string Col(int k)
	{
		// The point is offset 0.52 right of the column's position and at y 1, below the column
		// tops at 2 and the items at 2.5, so the tap hits the column and not an item.
		return At(GEditor.self.columns[k].transform.position.x + 0.52f, 1);
	}

	static GEditor E => GEditor.self;

	static int[] Sprites(int from, int to)
	{
		// Sprite indices for columns from..to inclusive; (4, 7) yields four values.
		return Enumerable.Range(from, to - from + 1).Select(i => E.columns[i].GetComponent<Column>().GetTextureSpriteIndex()).ToArray();
	}

	[Fact]
	public void EditSelectsDragsGroupsDuplicatesDeletesAddsItemsScrollsAndToggles()
	{
		using (Play p = Editor())
		{
			Assert.False(Play.Active("FileManagerPanel"));
			Assert.Equal(20, E.columnsLength);
			GameObject c5 = E.columns[5], c9 = E.columns[9];
			// Tap selects column 5, then a drag ending 0.6 higher leaves it at 3.575.
			p.Do("tap " + Col(5), "down " + Col(5), "move " + At(5.72f, 2), "up " + At(5.72f, 2.6f));
			Assert.Equal(new[] { c5 }, E.currentSelection);
			Assert.Equal(3.575f, c5.transform.position.y, 3);
			// Dragging column 9 right to about x 12.9 moves that same object to index 12; the
			// count stays 20, so the columns are reordered and none are added.
			p.Do("tap " + Col(9), "down " + Col(9), "move " + At(11f, 1));
			p.Do("up " + At(12.9f, 1));
			Assert.Same(c9, E.columns[12]);
			Assert.Equal(12 * GEditor.gridSize, c9.transform.position.x, 3);
			Assert.Equal(20, E.columnsLength);

			// In multiple selection mode, four taps select columns 4..7; grouping turns their
			// sprites into 7, 5, 5, 9 and sets every one to y 2.
			p.Do("click OnBtnMultipleSelection");
			p.Do(Enumerable.Range(4, 4).Select(k => "tap " + Col(k)).ToArray());
			Assert.Equal(4, E.currentSelection.Count);
			p.Do("click OnBtnGroup");
			Assert.Equal(new[] { 7, 5, 5, 9 }, Sprites(4, 7));
			Assert.All(E.currentSelection, c => Assert.Equal(2f, c.transform.position.y));
			// Duplicate inserts copies of the four right after them, giving 24 columns, and moves
			// the selection to the copies from index 8.
			p.Do("click OnBtnDuplicate");
			Assert.Equal(24, E.columnsLength);
			Assert.Equal(new[] { 7, 5, 5, 9, 7, 5, 5, 9 }, Sprites(4, 11));
			Assert.Same(E.columns[8], E.currentSelection[0]);
			// Delete removes the selected copies, back to 20, and leaves nothing selected.
			p.Do("click OnBtnDelete");
			Assert.Equal(20, E.columnsLength);
			Assert.Empty(E.currentSelection);

			float x = Camera.main.transform.position.x;
			p.Do("key RightArrow");
			// One right-arrow key command scrolls the camera by 2 * Shell.FrameTime.
			Assert.Equal(x + 2 * Shell.FrameTime, Camera.main.transform.position.x, 3);

			// Dragging Star from the art selector to x 12.22 adds a fourth item, placed on column
			// 11 and not between columns.
			p.Do("click OnBtnArtSelector", "down Star", "move " + At(10, 3), "move " + At(12.22f, 3.5f), "up " + At(12.22f, 3.5f));
			Assert.Equal(4, E.itemsLength);
			Item star = E.items[3].GetComponent<Item>();
			Assert.Equal(Item.Types.Star, star.type);
			Assert.Equal(11, star.positionInColumns);
			Assert.False(star.isBetweenColumns);

			Assert.False(Play.Active("Grid") || Play.Active("LevelConfig") || Play.Active("ColumnsGenerator"));
			// Opening the grid, generator and config panels closes the art selector and leaves the
			// editor inactive.
			p.Do("click OnBtnArtSelector", "click OnBtnGrid", "click OnBtnColumnsGenerator", "click OnBtnConfigLevel");
			Assert.False(Play.Active("ArtSelector"));
			Assert.True(Play.Active("Grid") && Play.Active("LevelConfig") && Play.Active("ColumnsGenerator"));
			Assert.Equal(GEditor.State.inactive, E.state);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void DuplicateKeepsEveryItemOnce()
	{
		using (Play p = Editor())
		{
			// Columns 3..5 without their coins: the coins stay on the originals
			p.Do("click OnBtnMultipleSelection");
			p.Do(Enumerable.Range(3, 3).Select(k => "tap " + Col(k)).ToArray());
			p.Do("click OnBtnDuplicate");
			Assert.Equal(23, E.columnsLength);
			// Item positions sorted: copying columns 3..5 adds no items.
			Assert.Equal(new[] { 0, 3, 5 }, E.items.Take(E.itemsLength).Select(i => i.GetComponent<Item>().positionInColumns).OrderBy(k => k));

			// The coin on column 3 alone: its copy goes on column 4
			p.Do("click OnBtnMultipleSelection", "tap " + At(3.64f, 2.5f), "click OnBtnDuplicate");
			Assert.Equal(new[] { 0, 3, 4, 5 }, E.items.Take(E.itemsLength).Select(i => i.GetComponent<Item>().positionInColumns).OrderBy(k => k));
			// Four distinct objects, so the copied coin is a new item and not the same one listed
			// twice.
			Assert.Equal(4, E.items.Take(E.itemsLength).Distinct().Count());
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void GeneratorSetsTheSelectedColumnsHeightsAlongTheWaveform()
	{
		using (Play p = Editor())
		{
			p.Do("click OnBtnMultipleSelection");
			p.Do(Enumerable.Range(8, 4).Select(k => "tap " + Col(k)).ToArray());
			// Linear Up over the four selected columns gives evenly rising heights in steps of
			// about 1.43: 1.43, 2.86, 4.29, 5.72.
			p.Do("click OnBtnColumnsGenerator", "click BtnListaDesplegable", "click BtnLinUp", "click BtnGenerate");
			Assert.Equal("Linear Up", Play.Text("BtnListaDesplegableText"));
			float[] y = Enumerable.Range(8, 4).Select(k => E.columns[k].transform.position.y).ToArray();
			Assert.Equal(new[] { 1.43f, 2.86f, 4.29f, 5.72f }, y.Select(v => (float)Math.Round(v, 2)));

			// The sliders bound the heights; a count typed in the box moves the count slider
			p.Do("type UpperPointSlider 0.5", "type LowerPointSlider 0.1", "type NumberOfColumnsBox 3", "click BtnGenerate");
			y = Enumerable.Range(8, 4).Select(k => E.columns[k].transform.position.y).ToArray();
			Assert.Equal(new[] { 0.71f, 1.62f, 2.6f, 3.57f }, y.Select(v => (float)Math.Round(v, 2)));
			// A count of 3 typed in the box puts the count slider at 2/39.
			Assert.Equal(2 / 39f, Play.Find("NumberOfColumnsSlider").GetComponent<UnityEngine.UI.Slider>().value);

			// A column and its coin share one index: there is no span to lay the curve over, so they keep their heights
			p.Do("click OnBtnMultipleSelection", "click OnBtnMultipleSelection", "tap " + Col(5), "tap " + At(5.72f, 2.5f), "click BtnGenerate");
			Assert.Equal(2, E.currentSelection.Count);
			Assert.Equal(2f, E.columns[5].transform.position.y);
			Assert.Equal(2.5f, E.items[2].transform.position.y);
		}
	}

	[Fact]
	public void LevelSpeedChangesWithinItsBoundsAndShows()
	{
		using (Play p = Editor())
		{
			// A button click and a keypad plus give 1.02; many more clicks stop at 2, and extra
			// decrements stop at 0.1.
			p.Do("click OnBtnConfigLevel", "click BtnMoreSpeed", "key KeypadPlus");
			Assert.Equal("1.02", Play.Text("SpeedText"));
			p.Do(Enumerable.Repeat("click BtnMoreSpeed", 110).ToArray());
			Assert.Equal("2", Play.Text("SpeedText"));
			p.Do(Enumerable.Repeat("click BtnLessSpeed", 200).Append("key KeypadMinus").ToArray());
			Assert.Equal("0.1", Play.Text("SpeedText"));
			Assert.Equal(0.1f, E.levelSpeed);
		}
	}

	[Fact]
	public void TestPlayRunsTheHeroThroughTheLevelAndStopBringsTheLevelBack()
	{
		// A 16-column level is refused with a log line, and the editor stays in normal state.
		using (Play p = Editor(16))
		{
			p.Do("click OnBtnPlay");
			Assert.Equal(GEditor.State.normal, E.state);
			Assert.Contains("can't be played", p.Log.ToString());
		}
		using (Play p = Editor())
		{
			p.Do("click OnBtnPlay", "wait 4");
			Assert.True(Play.Active("OnBtnStop") && Play.Active("HUD"));
			Assert.False(Play.Active("MenuBar"));
			// Column 2 tapped during play rises above 2.5.
			p.Do("tap " + Col(2), "wait 14");
			Assert.True(E.columns[2].transform.position.y > 2.5f);
			Assert.Equal(HeroScript.State.Sleepy, HeroScript.self.state);
			// The hero ends asleep 4.72 left of the last column's x.
			Assert.Equal(19 * GEditor.gridSize - 4.72f, E.hero.transform.position.x, 2);
			Assert.Equal("2", Play.Text("CoinsCounter"));
			// Two coins were taken, and only the checkpoint stays active.
			Assert.Equal(1, E.items.Count(i => i != null && i.activeSelf));
			// Stop puts column 2 back at 2 and shows all three items again.
			p.Do("click OnBtnStop");
			Assert.Equal(GEditor.State.normal, E.state);
			Assert.True(Play.Active("MenuBar"));
			Assert.False(Play.Active("Hero") || Play.Active("HUD"));
			Assert.Equal(2f, E.columns[2].transform.position.y);
			Assert.Equal(3, E.items.Count(i => i != null && i.activeSelf));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void FilesAreListedSavedOverwrittenLoadedAndDeleted()
	{
		using (Play p = Editor())
		{
			p.Do("click OnBtnSaveLoad");
			Assert.True(Play.Active("Files/flat"));
			// An empty name is refused with a log line and no file is written.
			p.Do("type InputLevelName", "click BtnSave");
			Assert.Contains("Save empty", p.Log.ToString());
			Assert.Single(Directory.GetFiles(Level("")));
			p.Do("type InputLevelName mine", "click BtnSave");
			Assert.True(File.Exists(Level("mine.bytes")) && Play.Active("Files/mine"));
			// After column 0 is deleted, saving again as mine asks before overwriting.
			p.Do("click BtnClose", "tap " + Col(0), "click OnBtnDelete", "click OnBtnSaveLoad", "type InputLevelName mine", "click BtnSave");
			Assert.Equal("Overwrite mine ?", Play.Text("QuestionContent"));
			p.Do("click QuestionYes", "click flat", "click BtnLoad");
			Assert.False(Play.Active("FileManagerPanel"));
			Assert.Equal(20, E.columnsLength);
			p.Do("click OnBtnSaveLoad", "click mine", "click BtnLoad");
			// mine now holds the 19-column version.
			Assert.Equal(19, E.columnsLength);
			p.Do("click OnBtnSaveLoad", "click mine", "click BtnDelete");
			Assert.Equal("Delete mine?", Play.Text("QuestionContent"));
			p.Do("click QuestionYes");
			Assert.False(File.Exists(Level("mine.bytes")) || Play.Active("Files/mine"));
			// New, once confirmed, clears the level to zero columns.
			p.Do("click BtnNew", "click QuestionYes");
			Assert.False(Play.Active("QuestionWindow"));
			Assert.Equal(0, E.columnsLength);
			p.Do("click BtnClose");
			Assert.False(Play.Active("FileManagerPanel"));
			Assert.Equal(GEditor.State.normal, E.state);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void EditsAreUndoneAndRedoneUpToTheRingsSize()
	{
		using (Play p = Editor(25))
		{
			// Undo restores the deleted column.
			p.Do("tap " + Col(0), "click OnBtnDelete", "click uiBtnUndo");
			Assert.Equal(25, E.columnsLength);
			// Pressing on undo and releasing on redo replays the delete.
			p.Do("down uiBtnUndo", "up BtnRedo");
			Assert.Equal(24, E.columnsLength);
			p.Do("click OnBtnUndo");
			Assert.Equal(25, E.columnsLength);

			// A new edit after two undos leaves nothing to redo
			p.Do(Enumerable.Repeat(new[] { "tap " + Col(0), "click OnBtnDelete" }, 4).SelectMany(c => c).ToArray());
			p.Do("click uiBtnUndo", "click uiBtnUndo", "tap " + Col(0), "click OnBtnDelete", "down uiBtnUndo", "up BtnRedo");
			Assert.Equal(22, E.columnsLength);
			// Eighteen more deletes leave 4; 25 undos stop after 19 steps at 23, and canUndo turns
			// false.
			for (int i = 0; i < 18; i++)
			{
				p.Do("tap " + Col(0), "click OnBtnDelete");
			}
			Assert.Equal(4, E.columnsLength);
			p.Do(Enumerable.Repeat("click uiBtnUndo", 25).ToArray());
			Assert.Equal(23, E.columnsLength);
			Assert.False(Play.Find("uiBtnUndo").GetComponent<uiBtnUndo>().canUndo);
		}
	}

	[Fact]
	public void AnItemTypeClickedInTheSelectorChangesTheSelectedItemOnly()
	{
		using (Play p = Editor())
		{
			// Selects the item at index 1 (the coin on column 3), then clicks Star, which retypes
			// only that item.
			p.Do("tap " + At(E.items[1].transform.position.x, E.items[1].transform.position.y), "click OnBtnArtSelector", "click Star");
			Assert.Equal(new[] { Item.Types.CheckPoint, Item.Types.Star, Item.Types.Coin1 }, E.items.Take(E.itemsLength).Select(i => i.GetComponent<Item>().type));
			Assert.All(E.items.Take(E.itemsLength), i => Assert.True(i.activeSelf));
			// Undo then redo brings back the same three types.
			p.Do("click OnBtnUndo", "down uiBtnUndo", "up BtnRedo");
			Assert.Equal(new[] { Item.Types.CheckPoint, Item.Types.Star, Item.Types.Coin1 }, E.items.Take(E.itemsLength).Select(i => i.GetComponent<Item>().type));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void ALevelSavedThenLoadedIsTheSameLevel()
	{
		using (Play p = Editor())
		{
			p.Do("tap " + Col(5), "down " + Col(5), "move " + At(5.72f, 2), "up " + At(5.72f, 2.6f));
			p.Do("click OnBtnSaveLoad", "type InputLevelName mine", "click BtnSave");
			byte[] saved = File.ReadAllBytes(Level("mine.bytes"));
			p.Do("click flat", "click BtnLoad", "click OnBtnSaveLoad", "click mine", "click BtnLoad");
			Assert.Equal(3.575f, E.columns[5].transform.position.y, 3);
			p.Do("click OnBtnSaveLoad", "click mine", "click BtnSave", "click QuestionYes");
			// Resaving the reloaded level writes byte for byte what was saved first.
			Assert.Equal(saved, File.ReadAllBytes(Level("mine.bytes")));
		}
	}

	[Fact]
	public void UndoAfterLoadKeepsTheLoadedLevel()
	{
		using (Play p = Editor())
		{
			// Undo after a load does not bring back the edit made before it: 20 columns remain and
			// no undo is left.
			p.Do("tap " + Col(0), "click OnBtnDelete", "click OnBtnSaveLoad", "click flat", "click BtnLoad", "click OnBtnUndo", "down uiBtnUndo", "up BtnRedo");
			Assert.Equal(20, E.columnsLength);
			Assert.Equal(0, EngineLoop.ExceptionCount);
			Assert.False(Play.Find("uiBtnUndo").GetComponent<uiBtnUndo>().canUndo);
		}
	}

	[Fact]
	public void AnItemDroppedOnAColumnBoundaryStaysOnIt()
	{
		using (Play p = Editor())
		{
			// A drag across empty space at y 6 before the star is placed.
			p.Do("down " + At(12, 6), "move " + At(8, 6), "move " + At(3, 6), "up " + At(3, 6), "wait 1");
			p.Do("click OnBtnArtSelector", "down Star", "move " + At(17, 3.5f), "move " + At(17.9f, 3.5f), "up " + At(17.9f, 3.5f));
			Item star = E.items[3].GetComponent<Item>();
			Assert.Equal(Item.Types.Star, star.type);
			Assert.Equal(17, star.positionInColumns);
			// Dropped at x 17.9, the star is recorded as column 17 with isBetweenColumns set.
			Assert.True(star.isBetweenColumns);
		}
	}

	[Fact]
	public void ItemsAreSavedLeftToRight()
	{
		using (Play p = Editor())
		{
			// A skull goes on column 11 and a coin on column 1, both added after the file's own
			// items.
			p.Do("click OnBtnArtSelector", "down Skull", "move " + At(12, 3), "move " + At(12.22f, 3), "up " + At(12.22f, 3));
			p.Do("down Coin1", "move " + At(1, 3), "move " + At(1.6f, 3), "up " + At(1.6f, 3));
			p.Do("click OnBtnSaveLoad", "type InputLevelName mine", "click BtnSave");
			using (BinaryReader r = new BinaryReader(File.OpenRead(Level("mine.bytes"))))
			{
				Assert.Equal(5, r.ReadInt32());
				r.ReadString();
				// Skips the name and the columns at 17 bytes each.
				r.ReadBytes(17 * r.ReadInt32());
				int[] order = new int[r.ReadInt32()];
				for (int i = 0; i < order.Length; i++)
				{
					r.ReadBoolean();
					order[i] = r.ReadInt32();
					// Skips each item's y and type, 4 bytes each.
					r.ReadBytes(8);
				}
				// Sorted by column: the new coin at 1 and the skull at 11 take their places among
				// the existing 0, 3 and 5.
				Assert.Equal(new[] { 0, 1, 3, 5, 11 }, order);
			}
		}
	}

	/// <summary>A column 1.9 above the rest, too high to step on, is the first the hero meets: its jump trigger's jump
	/// lifts it.</summary>
	[Fact]
	public void AWallTooHighToStepOnIsJumpedAt()
	{
		using (Play p = Editor())
		{
			// A drag ending at 2.9 leaves column 5 at 3.9, which is 1.9 above the others at 2.
			p.Do("tap " + Col(5), "down " + Col(5), "move " + At(5.72f, 2), "up " + At(5.72f, 2.9f));
			Assert.Equal(3.9f, E.columns[5].transform.position.y, 2);
			p.Do("click OnBtnPlay", "wait 5");
			// Five seconds into play the hero is mid-jump and above 3.5.
			Assert.Equal(HeroScript.State.Jumping, HeroScript.self.state);
			Assert.True(HeroScript.self.transform.position.y > 3.5f);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
