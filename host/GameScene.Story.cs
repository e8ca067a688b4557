// The game scene's story part: WdwStory (menu.wdwStory: the level page over the map, the full-chest question) and
// MapGenerator with the map's prefabs (background, tiles, clouds, path, and the dots a tap selects).
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
	partial void BuildStory()
	{
		// menu.wdwStory is set here and then read by BuildChests, so this must run before
		// BuildChests.
		WdwStory story = Add<WdwStory>(Ui("WdwStory", mainMenus, active: false));
		menu.wdwStory = story;
		Transform w = story.transform;
		Transform page = Ui("LevelPage", w, 330, -120).transform;
		story.gLevelName = Text("LevelName", page, "", 0, 110);
		story.gCheckLevelCompleted = Image("CheckLevelCompleted", page, -100, 60).gameObject;
		story.gTextFOG = Text("TextFOG", page, "", 0, 60);
		story.gCheckFOG = Image("CheckFOG", page, 0, 60).gameObject;
		story.gCheckLevelItem = Image("CheckLevelItem", page, 100, 60).gameObject;
		story.gStars = new GameObject[3];
		// Three stars are placed on the level page at -60, 0 and 60.
		for (int i = 0; i < 3; i++)
		{
			story.gStars[i] = Image("Star" + i, page, -60 + 60 * i, 0).gameObject;
		}
		Button("BtnPlay", page, story.BtnPlay, 0, -90);
		story.gLuckyFace = Image("HeroFace", w, -420, -200).gameObject;
		// The slots-full question offers confirm and no answers, both handled by WdwStory.
		story.wdwArkSlotsFull = Ui("WdwArkSlotsFull", w, active: false);
		Text("SlotsFullText", story.wdwArkSlotsFull.transform, "", 0, 60);
		Button("BtnPlayConfirm", story.wdwArkSlotsFull.transform, story.BtnPlayConfirm, -80);
		Button("BtnPlayNo", story.wdwArkSlotsFull.transform, story.BtnPlayNo, 80);
		// Placed on the selected dot by WdwStory.Refresh.
		story.gLevelSelector = Drawn("LevelSelector");
		story.gLevelSelector.SetActive(false);

		// The map containers are separate root objects, not children of MapGenerator's own object.
		MapGenerator map = Add<MapGenerator>(Obj("MapGenerator"));
		map.gMapContainer = Obj("MapContainer");
		map.gMapPathContainer = Obj("MapPathContainer");
		map.pMapBackground = EngineLoop.MakePrefab(Drawn("MapBackground"));
		map.pMapTile = EngineLoop.MakePrefab(Drawn("MapTile"));
		map.pMapPath = EngineLoop.MakePrefab(Drawn("MapPath"));

		GameObject dot = Drawn("MapDot");
		// The collider, with radius 0.5, gives each dot an area that can be hit.
		Add<CircleCollider2D>(dot).radius = 0.5f;
		UIMapDotNew d = Add<UIMapDotNew>(dot);
		d.tStar = Art("MapStar");
		d.tStarGrey = Art("MapStarGrey");
		d.tDotGrey = Art("DotGrey");
		d.tDotOrange = Art("DotOrange");
		d.tDotCompleted = Art("DotCompleted");
		d.gStars = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++)
		{
			// The dot's three stars sit at -0.3, 0 and 0.3, raised by 0.5.
			d.gStars[i] = Drawn("DotStar" + i, dot.transform, -0.3f + 0.3f * i, 0.5f).GetComponent<SpriteRenderer>();
		}
		d.gLevelNumber = Text("LevelNumber", dot.transform);
		map.pMapDot = EngineLoop.MakePrefab(dot);

		GameObject clouds = Drawn("MapClouds");
		UIMapClouds c = Add<UIMapClouds>(clouds);
		// The previous and next labels sit at -2 and 2, on either side of the clouds.
		c.gPrevious = Text("PreviousText", Ui("Previous", clouds.transform, -2).transform);
		c.gNext = Text("NextText", Ui("Next", clouds.transform, 2).transform);
		map.pMapClouds = EngineLoop.MakePrefab(clouds);
	}
}
