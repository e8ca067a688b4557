// What the engine's scene and prefab files would hold, built in code: objects, UI elements and wired fields.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SceneBuilder
{
	public const float ScreenCenterX = 576, ScreenCenterY = 324;

	/// <summary>A world object.</summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>A UI element (RectTransform) at a local position of its parent.</summary>
	public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
		go.SetActive(active);
		return go;
	}

	/// <summary>The screen-space canvas: a RectTransform at the centre of the screen, so UI positions are screen pixels.</summary>
	public static Transform Canvas(string name)
	{
		GameObject go = Ui(name, null);
		go.transform.position = new Vector3(ScreenCenterX, ScreenCenterY, 0);
		return go.transform;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
	{
		Text t = Ui(name, parent, x, y).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Image(string name, Transform parent, float x = 0, float y = 0)
	{
		return Ui(name, parent, x, y).AddComponent<Image>();
	}

	/// <summary>A button named as the handler it calls, with an image and a label child.</summary>
	public static Button Button(string name, Transform parent, UnityAction onClick, float x = 0, float y = 0)
	{
		GameObject go = Ui(name, parent, x, y);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if (onClick != null)
		{
			b.onClick.AddListener(onClick);
		}
		Text(name + "Text", go.transform);
		return b;
	}

	/// <summary>A world object drawn by a SpriteRenderer (its sprite set by the code, or blank).</summary>
	public static GameObject Drawn(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	/// <summary>A level column: pivot at its top-left, the body hanging 7.68 below; moved by velocity, never pushed.</summary>
	public static GameObject ColumnObject<T>() where T : Column
	{
		GameObject go = Obj("Column");
		go.tag = "Column";
		Drawn("Up", go.transform, 0.52f, -0.5f);
		Drawn("Down", go.transform, 0.52f, -4f);
		Add<Rigidbody2D>(go).isKinematic = true;
		BoxCollider2D box = Add<BoxCollider2D>(go);
		box.size = new Vector2(GEditor.gridSize, 7.68f);
		box.offset = new Vector2(0.52f, -3.84f);
		Add<T>(go);
		return go;
	}

	/// <summary>The level item prefab: a trigger the hero collects, with its collect effects.</summary>
	public static GameObject ItemPrefab()
	{
		GameObject item = Drawn("Item");
		item.tag = "Item";
		CircleCollider2D itemCollider = Add<CircleCollider2D>(item);
		itemCollider.isTrigger = true;
		itemCollider.radius = 0.3f;
		Item it = Add<Item>(item);
		it.fxCollectBlue = EngineLoop.MakePrefab(Add<DestroyOnAnimationCompleted>(Drawn("FxCollectBlue")).gameObject);
		it.fxCollectYellow = EngineLoop.MakePrefab(Add<DestroyOnAnimationCompleted>(Drawn("FxCollectYellow")).gameObject);
		return EngineLoop.MakePrefab(item);
	}

	/// <summary>The level decoration prefab.</summary>
	public static GameObject DecorationPrefab() { return EngineLoop.MakePrefab(Add<Decoration>(Drawn("Decoration")).gameObject); }

	/// <summary>The hero: its body's feet at its pivot - 0.81 (it stands at column top + 0.81), clear of its rays' starts
	/// (x - 0.15 and x + 0.5 at the feet), and wider than its ground ray (to x + 0.42), which so sees only columns under
	/// it. It climbs a step up to about 1.6 high; the jump trigger, ahead above its head, sees a higher one.</summary>
	public static GameObject Hero(Transform parent, float x, float y)
	{
		GameObject hero = Drawn("Hero", parent, x, y);
		Add<HeroScript>(hero).jumpImpulseBase = 5;
		Add<Animator>(hero);
		Add<Rigidbody2D>(hero).constraints = RigidbodyConstraints2D.FreezeRotation;
		BoxCollider2D body = Add<BoxCollider2D>(hero);
		body.size = new Vector2(0.9f, 1f);
		body.offset = new Vector2(0, -0.31f);
		GameObject jump = Obj("JumpTrigger", hero.transform, 0.56f, 1.14f);
		BoxCollider2D jumpBox = Add<BoxCollider2D>(jump);
		jumpBox.isTrigger = true;
		jumpBox.size = new Vector2(0.2f, 0.2f);
		TriggerEventLinker2D link = Add<TriggerEventLinker2D>(jump);
		link.onTriggerEnterObject = link.onTriggerExitObject = hero;
		link.onTriggerEnterFunction = "JumpTriggerEnter";
		link.onTriggerExitFunction = "JumpTriggerExit";
		return hero;
	}

	/// <summary>The level's HUD (inactive): coins, fires of god and the progress bar.</summary>
	public static GameObject Hud(Transform canvas)
	{
		GameObject go = Ui("HUD", canvas, active: false);
		HUD hud = Add<HUD>(go);
		hud.coinsCounter = Text("CoinsCounter", go.transform, "0", -450, 280);
		hud.fireOfGodCounter = Text("FireOfGodCounter", go.transform, "0", -350, 280);
		hud.progressBarPoint = Image("ProgressBarPoint", Ui("ProgressBar", go.transform, -250, 280).transform);
		hud.progressBarPointDefaultSprite = Art("ProgressBarPoint");
		return go;
	}

	/// <summary>A blank sprite for an inspector field that holds art.</summary>
	public static Sprite Art(string name)
	{
		Sprite s = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
		s.name = name;
		return s;
	}
}
