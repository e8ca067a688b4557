// The level editor's scene, built in code as the engine would load it (GEditor and its panels).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class EditorScene : SceneBuilder
{
	/// <summary>
	/// Entry point: it turns on the editor flag, then builds the whole scene once on a fresh
	/// builder.
	/// </summary>
	public static void Build()
	{
		// This is set before Make runs, so the flag already holds while every object and component
		// below is created.
		Application.isEditor = true;
		new EditorScene().Make();
	}

	void Make()
	{
		// Everything Make creates lies between BeginScene and the EndScene call at its end. Wiring
		// the undo button to the file manager is the last step before EndScene.
		EngineLoop.BeginScene();
		GameObject editorGo = Obj("GEditor");
		GEditor editor = Add<GEditor>(editorGo);
		editor.backgroundName = "";
		Add<EventSystem>(Obj("EventSystem"));

		GameObject cam = Obj("Main Camera");
		cam.transform.position = CameraRuntime.initialPosition;
		cam.tag = "MainCamera";
		CameraRuntime camRuntime = Add<CameraRuntime>(cam);
		camRuntime.gPlayerCamera = Add<Camera>(cam);
		// The grid is a child of the camera, so its transform follows the camera as it moves. It
		// starts inactive.
		editor.uiGridGO = Obj("Grid", cam.transform);
		Add<Grid>(editor.uiGridGO);
		Add<SpriteRenderer>(editor.uiGridGO);
		editor.uiGridGO.SetActive(false);
		editor.backgroundContainer = Obj("Background");
		Add<Background>(editor.backgroundContainer);

		// The level: containers, the hero for test-play, and the prefabs the editor instantiates
		Transform level = Obj("Level").transform;
		// The three containers are children of Level, and the hero below is placed under Level as
		// well.
		editor.columnsContainer = Obj("Columns", level);
		editor.decorationsContainer = Obj("Decorations", level);
		editor.itemsContainer = Obj("Items", level);
		// Only the items container is moved, to local z -1, so items stand apart in depth from the
		// columns and the decorations.
		editor.itemsContainer.transform.localPosition = new Vector3(0, 0, -1);
		// Each prefab is built once here. Both selection indicators get the same tag,
		// SelectionIndicator.
		editor.prefabColumn = EngineLoop.MakePrefab(ColumnObject<Column>());
		editor.prefabItem = ItemPrefab();
		editor.prefabDecoration = DecorationPrefab();
		editor.prefabSelectionIndicator = Prefab(Ui("SelectionIndicator", null), "SelectionIndicator");
		editor.prefabSelectionIndicatorCircle = Prefab(Ui("SelectionIndicatorCircle", null), "SelectionIndicator");

		// The hero (as the game's) waits out of sight in state Stop (items' trigger messages read HeroScript.self)
		editor.hero = Hero(level, -10, 0);
		// The camera runtime and the editor hold the same hero object.
		camRuntime.hero = editor.hero;

		Transform canvas = Canvas("Canvas");
		editor.hUD = Hud(canvas);
		Transform bar = Ui("MenuBar", canvas, 0, 290).transform;
		editor.uiMenuBar = bar.gameObject;
		// The bar buttons step 90 apart, from -420 for save/load to 480 for the column generator.
		// Each one calls the editor method of the same name.
		Button("OnBtnSaveLoad", bar, editor.OnBtnSaveLoad, -420);
		Button("OnBtnPlay", bar, editor.OnBtnPlay, -330);
		Button("OnBtnUndo", bar, editor.OnBtnUndo, -240);
		Button("OnBtnDuplicate", bar, editor.OnBtnDuplicate, -150);
		Button("OnBtnDelete", bar, editor.OnBtnDelete, -60);
		// The last six bar buttons are kept in editor fields. The first five are reachable only
		// through their handlers.
		editor.UIBtnGroup = Button("OnBtnGroup", bar, editor.OnBtnGroup, 30).gameObject;
		editor.UIBtnSpeed = Button("OnBtnConfigLevel", bar, editor.OnBtnConfigLevel, 120).gameObject;
		editor.UIBtnGrid = Button("OnBtnGrid", bar, editor.OnBtnGrid, 210).gameObject;
		editor.UIBtnMultipleSelection = Button("OnBtnMultipleSelection", bar, editor.OnBtnMultipleSelection, 300).gameObject;
		editor.UIBtnArtSelector = Button("OnBtnArtSelector", bar, editor.OnBtnArtSelector, 390).gameObject;
		editor.UIBtnColumnGenerator = Button("OnBtnColumnsGenerator", bar, editor.OnBtnColumnsGenerator, 480).gameObject;
		// The Stop button is a child of the canvas rather than of the bar, so deactivating the bar
		// leaves it alone. It starts inactive.
		editor.uiStopButton = Button("OnBtnStop", canvas, editor.OnBtnStop, 0, 290).gameObject;
		editor.uiStopButton.SetActive(false);

		// The four panels are built after the bar. BuildFileManager comes last because the undo
		// button below needs its FileManager.
		BuildArtSelector(editor, canvas);
		BuildGenerator(editor, canvas);
		BuildLevelConfig(editor, canvas);
		FileManager files = BuildFileManager(editor, canvas);

		// The undo button, at the screen's left edge: released on itself it undoes, on its redo button (x > 64) it redoes
		uiBtnUndo undo = Add<uiBtnUndo>(Image("uiBtnUndo", bar, -536).gameObject);
		// The undo button and the file manager point at each other. The undo button gets files
		// here, and files gets the undo button just before the scene ends.
		undo.gFileManager = files;
		undo.gUndoText = Text("UndoText", undo.transform, "UNDO");
		// The redo button is a child of the undo button, so it moves and deactivates with it. It
		// starts inactive.
		undo.gRedoBtn = Image("BtnRedo", undo.transform, 90).gameObject;
		undo.gRedoText = Text("RedoText", undo.gRedoBtn.transform, "REDO");
		undo.gRedoBtn.SetActive(false);
		undo.eActiveColor = Color.green;
		files.gUiBtnUndo = undo;
		EngineLoop.EndScene();
	}

	/// <summary>
	/// The tag is set before MakePrefab so that the prefab carries it.
	/// </summary>
	static GameObject Prefab(GameObject go, string tag)
	{
		go.tag = tag;
		return EngineLoop.MakePrefab(go);
	}

	static void BuildArtSelector(GEditor editor, Transform canvas)
	{
		editor.uiArtSelector = Ui("ArtSelector", canvas, -420, 0, false);
		// Both selectors get the editor's GameObject, not the GEditor component. Each one fills
		// its own content panel from its own list-button prefab.
		ItemSelector items = Add<ItemSelector>(Ui("ItemSelector", editor.uiArtSelector.transform, 0, 150));
		items.editorGameObject = editor.gameObject;
		items.contentPanel = Ui("ItemContent", items.transform);
		items.itemUIPrefab = ListButton("ItemButton");
		// Each selector has its own CloseBtn wired to its own handler. The decoration selector
		// also pages with the two buttons placed either side of its centre.
		Button("CloseBtn", items.transform, items.CloseBtn, 100, 0);
		DecorationSelector decorations = Add<DecorationSelector>(Ui("DecorationSelector", editor.uiArtSelector.transform, 0, -150));
		decorations.editorGameObject = editor.gameObject;
		decorations.contentPanel = Ui("DecorationContent", decorations.transform);
		decorations.decorationUIPrefab = ListButton("DecorationButton");
		Button("PrevioudBtn", decorations.transform, decorations.PrevioudBtn, -50, 80);
		Button("NextBtn", decorations.transform, decorations.NextBtn, 50, 80);
		Button("CloseBtn", decorations.transform, decorations.CloseBtn, 100, 0);
	}

	/// <summary>A prefab of a listed button (files, items, decorations): an image the code fills, UIButtonOnX.</summary>
	static GameObject ListButton(string name, params string[] labels)
	{
		GameObject go = Ui(name, null);
		Add<Image>(go);
		// One label is made per given name, each starting with empty text, at offsets 150 apart.
		// For a file button, Name sits at 0 and Date at 150. Item and decoration buttons pass no
		// labels.
		for (int i = 0; i < labels.Length; i++)
		{
			// Labels are created in order, so the first one made here is the child that ShownName
			// reads for a copy's name.
			Text(labels[i], go.transform, "", 150 * i);
		}
		// Both components are added before MakePrefab, so every copy carries the click handling
		// and the naming.
		Add<UIButtonOnX>(go);
		Add<ShownName>(go);
		return EngineLoop.MakePrefab(go);
	}

	static void BuildGenerator(GEditor editor, Transform canvas)
	{
		editor.uiColumnsGenerator = Ui("ColumnsGenerator", canvas, 300, 0, false);
		Transform t = editor.uiColumnsGenerator.transform;
		GEGenerator gen = Add<GEGenerator>(editor.uiColumnsGenerator);
		gen.editorGameObject = editor.gameObject;
		// The dropdown button's first child is kept as the text that shows the chosen function.
		gen.functionListText = Button("BtnListaDesplegable", t, gen.BtnListaDesplegable, 0, 200).transform.GetChild(0).gameObject;
		// The eight waveform buttons below are stacked 30 apart, from 0 down to -210, inside the
		// Waveforms panel.
		gen.panelDesplegable = Ui("Waveforms", t, 0, 150, false);
		Transform list = gen.panelDesplegable.transform;
		Button("BtnLinear", list, gen.BtnLinear, 0, 0);
		Button("BtnLinUp", list, gen.BtnLinUp, 0, -30);
		Button("BtnLinDown", list, gen.BtnLinDown, 0, -60);
		Button("BtnSinUpFa", list, gen.BtnSinUpFa, 0, -90);
		Button("BtnSinDoSlo", list, gen.BtnSinDoSlo, 0, -120);
		Button("BtnSinUpSlo", list, gen.BtnSinUpSlo, 0, -150);
		Button("BtnSinDoFa", list, gen.BtnSinDoFa, 0, -180);
		Button("BtnRandom", list, gen.BtnRandom, 0, -210);
		Button("BtnInvertWaveform", t, gen.BtnInvertWaveform, 120, 200);
		gen.functionVisualizator = Ui("Visualizator", t, -120, 0);
		gen.prefabVisualizatorColumn = EngineLoop.MakePrefab(Image("VisualizatorColumn", null).gameObject);
		// The column count can be set by the slider or by the text box, each with its own handler:
		// SliderColumns and TextBoxColumns.
		gen.uiNumberOfColumnsSlider = SliderControl("NumberOfColumnsSlider", t, 0, -150, gen.SliderColumns);
		gen.uiNumberOfColumnsBox = Add<InputField>(Ui("NumberOfColumnsBox", t, 120, -150)).gameObject;
		// TextBoxColumns runs on every edit of the box's text, not only when editing ends.
		gen.uiNumberOfColumnsBox.GetComponent<InputField>().onValueChanged.AddListener(gen.TextBoxColumns);
		// The upper and lower point sliders sit 30 apart. Each one is paired with a ruler image
		// below.
		gen.uiUpperPointSlider = SliderControl("UpperPointSlider", t, 200, 0, gen.SliderUpper);
		gen.uiLowerPointSlider = SliderControl("LowerPointSlider", t, 230, 0, gen.SliderLower);
		gen.uiUpperRuler = Image("UpperRuler", t).gameObject;
		gen.uiLowerRuler = Image("LowerRuler", t).gameObject;
		Button("BtnGenerate", t, gen.BtnGenerate, 0, -200);
		Button("BtnClose", t, gen.BtnClose, 120, -200);
	}

	/// <summary>A slider whose changes call the handler, as the scene's change event would.</summary>
	static GameObject SliderControl(string name, Transform parent, float x, float y, UnityAction onValueChanged)
	{
		Slider slider = Add<Slider>(Ui(name, parent, x, y));
		// This is a runtime listener, added to a scene object rather than to a prefab.
		slider.onValueChanged.AddListener(onValueChanged);
		return slider.gameObject;
	}

	static void BuildLevelConfig(GEditor editor, Transform canvas)
	{
		editor.uiLevelConfig = Ui("LevelConfig", canvas, 0, 0, false);
		Transform t = editor.uiLevelConfig.transform;
		LevelConfig config = Add<LevelConfig>(editor.uiLevelConfig);
		config.editorGO = editor.gameObject;
		// The speed text starts empty. The minus and plus buttons sit 80 to either side of it.
		config.speedText = Text("SpeedText", t, "", 0, 100).gameObject;
		Button("BtnLessSpeed", t, config.BtnLessSpeed, -80, 100);
		Button("BtnMoreSpeed", t, config.BtnMoreSpeed, 80, 100);
		Button("BtnDropdown", t, config.BtnDropdown, 0, 40);
		config.scrollable = Ui("Scrollable", t, 0, -40, false);
		Button("BtnClose", t, config.BtnClose, 0, -150);
	}

	/// <summary>The file panel, open at start (its FileManager starts the undo history in its Start).</summary>
	static FileManager BuildFileManager(GEditor editor, Transform canvas)
	{
		// The FileManager lives on a child of the panel, and the editor keeps that child, not the
		// panel.
		Transform panel = Ui("FileManagerPanel", canvas).transform;
		editor.uiFileManager = Ui("FileManager", panel);
		Transform t = editor.uiFileManager.transform;
		FileManager files = Add<FileManager>(editor.uiFileManager);
		files.editorGameObject = editor.gameObject;
		files.filesPanel = Ui("Files", t, -200, 150);
		files.gInputLevelName = Add<InputField>(Ui("InputLevelName", t, 200, 200));
		// The file commands stack 40 apart, from New at 140 down to Close at -60, all at 200, on
		// the far side from the files list at -200.
		Button("BtnNew", t, files.BtnNew, 200, 140);
		Button("BtnSave", t, files.BtnSave, 200, 100);
		Button("BtnLoad", t, files.BtnLoad, 200, 60);
		Button("BtnDelete", t, files.BtnDelete, 200, 20);
		Button("BtnPublish", t, files.BtnPublish, 200, -20);
		Button("BtnClose", t, files.BtnClose, 200, -60);
		// The activity indicator starts hidden.
		files.gActivityIndicator = Image("ActivityIndicator", t, 200, -100).gameObject;
		files.gActivityIndicator.SetActive(false);
		files.saveWindow = Ui("SaveWindow", t, active: false);
		files.saveWindowTextBox = Add<InputField>(Ui("SaveWindowTextBox", files.saveWindow.transform)).gameObject;
		// A single question window serves with yes and no answers, both handled by FileManager.
		// Its title and content texts start empty.
		files.questionWindow = Ui("QuestionWindow", t, 0, 0, false);
		files.questionWTitle = Text("QuestionTitle", files.questionWindow.transform, "", 0, 60).gameObject;
		files.questionWContent = Text("QuestionContent", files.questionWindow.transform, "", 0, 20).gameObject;
		Button("QuestionYes", files.questionWindow.transform, files.QuestionYes, -60, -40);
		Button("QuestionNo", files.questionWindow.transform, files.QuestionNo, 60, -40);
		// File buttons carry two labels, Name and Date. ShownName names each copy after its Name
		// text.
		files.fileButtonPrefab = ListButton("FileButton", "Name", "Date");
		return files;
	}
}

/// <summary>Names a listed button (a copy the code makes of a prefab) after what it shows, so that commands can tell
/// the copies apart: a file button by its label, an item button by its item type, a decoration by its sprite.</summary>
public class ShownName : MonoBehaviour
{
	void Start()
	{
		// The Image is read first, so every object with this component needs an Image. ListButton
		// always adds one.
		Sprite sprite = GetComponent<Image>().sprite;
		// A label takes priority over the sprite, so a file button is named by its first label
		// even when its image has a sprite. With neither a child nor a sprite, the name stays as
		// it was.
		if (transform.childCount > 0)
		{
			// The first child must carry a Text, as the labels ListButton makes do.
			name = transform.GetChild(0).GetComponent<Text>().text;
		}
		else if (sprite != null)
		{
			// For a sprite whose name starts with items_, the digits after that six-letter prefix
			// are parsed and looked up in Item.spriteIndex, and their position there is the item
			// type. For example, with items_12 and 12 stored at index 3, the name is type 3's
			// name. The digits must parse as an int or Parse throws. Any other sprite's name is
			// used as it stands.
			name = !sprite.name.StartsWith("items_") ? sprite.name : ((Item.Types)Array.IndexOf(Item.spriteIndex, int.Parse(sprite.name.Substring(6)))).ToString();
		}
	}
}
