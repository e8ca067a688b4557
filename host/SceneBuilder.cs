// What the engine's scene and prefab files would hold, built in code: objects, UI elements and wired fields.
using System;
using System.Reflection;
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

	/// <summary>Sets a field by name, private [SerializeField] ones too, as the inspector does.</summary>
	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>A blank sprite for an inspector field that holds art.</summary>
	public static Sprite Art(string name)
	{
		Sprite s = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
		s.name = name;
		return s;
	}
}
