// The start's frame loop and typed commands: what the engine and a player's fingers would do, and no more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Shell
{
	public const float FrameTime = 1f / 30f;

	readonly TextWriter output;
	GameObject pressed;

	/// <summary>Starts over and builds a scene (GameScene.Build or EditorScene.Build), then runs its first frame;
	/// settings, when given, runs after the engine's reset and before the build (tests point the paths elsewhere).</summary>
	public Shell(Action build, TextWriter output = null, Action settings = null)
	{
		this.output = output ?? Console.Out;
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EngineLoop.Reset();
		settings?.Invoke();
		build();
		Frame();
	}

	public bool Quit => EngineLoop.QuitRequested;

	public void Run(TextReader input)
	{
		string line;
		while (!Quit && (line = input.ReadLine()) != null)
		{
			if (!Do(line))
			{
				break;
			}
		}
	}

	/// <summary>Carries out one command; false on quit.</summary>
	public bool Do(string line)
	{
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
		{
			return true;
		}
		try
		{
			switch (a[0])
			{
			case "click":
				// Down and up in frames of their own, as a finger's: the frame of the up (the click) sees no down
				GameObject e = Element(a[1]);
				Press(e);
				Frame();
				Release(e);
				break;
			case "tap":
				Input.SetMousePosition(Point(a, 1));
				Input.SetMouseButton(0, true);
				Frame();
				Input.SetMouseButton(0, false);
				break;
			case "down":
				if (a.Length == 2)
				{
					Press(Element(a[1]));
				}
				else
				{
					Input.SetMousePosition(Point(a, 1));
					Input.SetMouseButton(0, true);
				}
				break;
			case "move":
				Input.SetMousePosition(a.Length == 2 ? Element(a[1]).transform.position : Point(a, 1));
				break;
			case "up":
				if (a.Length == 2)
				{
					Release(Element(a[1]));
				}
				else
				{
					Input.SetMousePosition(Point(a, 1));
					Release(null);
				}
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
				break;
			case "type":
				Slider slider = Element(a[1]).GetComponent<Slider>();
				if (slider != null) slider.value = float.Parse(a[2], CultureInfo.InvariantCulture);
				else Element(a[1]).GetComponent<InputField>().text = string.Join(" ", a.Skip(2));
				break;
			case "wait":
				Wait(float.Parse(a[1], CultureInfo.InvariantCulture));
				return !Quit;
			case "show":
				Show(a.Length > 1 ? Element(a[1]) : null);
				return true;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + a[0]);
				return true;
			}
		}
		catch (Exception e) when (e is ShellException || e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			output.WriteLine(e is IndexOutOfRangeException ? "missing argument" : e.Message);
			return true;
		}
		Frame();
		EventSystem.pointerOverUI = false;
		return !Quit;
	}

	public void Wait(float seconds)
	{
		for (float t = 0; t < seconds - 0.0001f && !Quit; t += FrameTime)
		{
			Frame();
		}
	}

	static void Frame()
	{
		EngineLoop.Frame(FrameTime);
	}

	static Vector3 Point(string[] a, int i)
	{
		return new Vector3(float.Parse(a[i], CultureInfo.InvariantCulture), float.Parse(a[i + 1], CultureInfo.InvariantCulture), 0);
	}

	/// <summary>Pointer down on a UI element, as the engine's event system delivers it.</summary>
	void Press(GameObject go)
	{
		pressed = go;
		Input.SetMousePosition(go.transform.position);
		Input.SetMouseButton(0, true);
		EventSystem.pointerOverUI = true;
		Deliver<IPointerDownHandler>(go, h => h.OnPointerDown(Data()));
	}

	/// <summary>Pointer up over a UI element (or over the world when go is null): up to the pressed one, click when the same.</summary>
	void Release(GameObject go)
	{
		Input.SetMouseButton(0, false);
		EventSystem.pointerOverUI = go != null;
		if (go != null)
		{
			Input.SetMousePosition(go.transform.position);
		}
		GameObject target = pressed;
		pressed = null;
		if (target == null)
		{
			return;
		}
		// No exit when released over the pressed element or its child: the pointer never left it
		bool inside = false;
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			inside |= t == target.transform;
		}
		if (!inside)
		{
			Deliver<IPointerExitHandler>(target, h => h.OnPointerExit(Data()));
		}
		Deliver<IPointerUpHandler>(target, h => h.OnPointerUp(Data()));
		if (target == go)
		{
			Deliver<IPointerClickHandler>(target, h => h.OnPointerClick(Data()));
		}
	}

	static PointerEventData Data()
	{
		return new PointerEventData(EventSystem.current) { position = Input.mousePosition };
	}

	/// <summary>The handlers of the element, or of the nearest parent that has one, as the engine bubbles events.</summary>
	static void Deliver<T>(GameObject go, Action<T> call) where T : class
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T[] handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
			if (handlers.Length > 0)
			{
				foreach (T h in handlers)
				{
					try
					{
						call(h);
					}
					catch (Exception e)
					{
						EngineLoop.LogException(e);
					}
				}
				return;
			}
		}
	}

	/// <summary>The active object named NAME, or whose path ends with NAME (Parent/Child).</summary>
	public static GameObject Element(string name)
	{
		// NAME#N: the N-th (from 1, in creation order) of several elements of that name (copies of a prefab)
		int hash = name.LastIndexOf('#'), n = hash > 0 ? int.Parse(name.Substring(hash + 1)) : 0;
		name = hash > 0 ? name.Substring(0, hash) : name;
		List<GameObject> found = EngineLoop.Objects.Where(o => o != null && o.activeInHierarchy && ("/" + PathOf(o)).EndsWith("/" + name)).ToList();
		if (n == 0 ? found.Count == 1 : n <= found.Count)
		{
			return found[Math.Max(n, 1) - 1];
		}
		if (found.Count == 0)
		{
			throw new ShellException("no active element " + name);
		}
		throw new ShellException("several elements " + name + ": " + string.Join(", ", found.Select(PathOf)));
	}

	static string PathOf(GameObject o)
	{
		return o.transform.parent == null ? o.name : PathOf(o.transform.parent.gameObject) + "/" + o.name;
	}

	void Show(GameObject root)
	{
		StringBuilder sb = new StringBuilder();
		if (root != null)
		{
			Describe(root.transform, 0, sb);
		}
		else
		{
			foreach (GameObject o in EngineLoop.Objects.Where(o => o != null && o.transform.parent == null && o.activeInHierarchy))
			{
				Describe(o.transform, 0, sb);
			}
		}
		output.Write(sb.ToString());
	}

	static void Describe(Transform t, int depth, StringBuilder sb)
	{
		sb.Append(' ', depth * 2).Append(t.name);
		Text text = t.GetComponent<Text>();
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
			Color c = text.color;
			sb.Append(c.Equals(Color.white) ? "" : $" color={(int)(c.r * 255):X2}{(int)(c.g * 255):X2}{(int)(c.b * 255):X2}");
		}
		InputField field = t.GetComponent<InputField>();
		if (field != null)
		{
			sb.Append(" [").Append(field.text).Append(']');
		}
		Slider slider = t.GetComponent<Slider>();
		if (slider != null)
		{
			sb.Append(" value=").Append(slider.value.ToString(CultureInfo.InvariantCulture));
		}
		Image image = t.GetComponent<Image>();
		if (image != null && image.sprite != null)
		{
			sb.Append(" sprite=").Append(image.sprite.name);
		}
		Selectable button = t.GetComponent<Selectable>();
		if (button != null && !button.interactable)
		{
			sb.Append(" (off)");
		}
		AudioSource audio = t.GetComponent<AudioSource>();
		if (audio != null && audio.clip != null)
		{
			sb.Append(" audio=").Append(audio.clip.name).Append(audio.isPlaying ? " playing" : " stopped").Append(" vol=").Append(audio.volume.ToString("0.##", CultureInfo.InvariantCulture));
		}
		if (audio != null && audio.lastOneShot != null)
		{
			sb.Append(" oneshot=").Append(audio.lastOneShot.name);
		}
		if (!(t is RectTransform) && t.GetComponent<Camera>() == null && depth > 0 && t.GetComponent<Collider2D>() != null)
		{
			sb.Append(" at (").Append(t.position.x.ToString("0.##", CultureInfo.InvariantCulture)).Append(", ").Append(t.position.y.ToString("0.##", CultureInfo.InvariantCulture)).Append(')');
		}
		sb.Append('\n');
		foreach (Transform c in t)
		{
			if (c.gameObject.activeSelf)
			{
				Describe(c, depth + 1, sb);
			}
		}
	}
}

public class ShellException : Exception
{
	public ShellException(string message) : base(message) { }
}
