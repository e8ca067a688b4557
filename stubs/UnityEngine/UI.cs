// Stand-in for the engine's UI (UnityEngine.UI: Graphic, Image, Text, Selectable, Button, InputField, Slider,
// ContentSizeFitter) and its canvas helpers. Not the engine: the components keep their values; nothing is drawn.
// Text lays out as fixed-size glyph cells so that text boxes can size themselves.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasRenderer : Component
	{
		internal Color color = Color.white;
		public void SetColor(Color color) { this.color = color; }
	}

	public struct UIVertex
	{
		public Vector3 position;
	}

	/// <summary>Vertices of a Text: a quad per visible character, each glyph cell half the font size wide.</summary>
	public sealed class TextGenerator
	{
		internal UI.Text owner;
		internal const float fontSize = 14;

		public UIVertex[] GetVerticesArray()
		{
			var v = new List<UIVertex>();
			string[] lines = (owner.text ?? "").Split('\n');
			for (int l = 0; l < lines.Length; l++)
				for (int c = 0; c < lines[l].Length; c++)
				{
					if (char.IsWhiteSpace(lines[l][c])) continue;
					float x = c * fontSize / 2, y = -l * fontSize;
					foreach (var p in new[] { new Vector3(x, y, 0), new Vector3(x + fontSize / 2, y, 0), new Vector3(x + fontSize / 2, y - fontSize, 0), new Vector3(x, y - fontSize, 0) })
						v.Add(new UIVertex { position = p * owner.pixelsPerUnit });
				}
			return v.ToArray();
		}
	}

	/// <summary>Screen-space overlay canvases: a RectTransform's position is in screen pixels, its pivot at the centre.</summary>
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			Vector3 c = rect.position, s = rect.lossyScale;
			Vector2 h = new Vector2(Math.Abs(rect.sizeDelta.x * s.x) / 2, Math.Abs(rect.sizeDelta.y * s.y) / 2);
			return Math.Abs(screenPoint.x - c.x) <= h.x && Math.Abs(screenPoint.y - c.y) <= h.y;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			return true;
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint); }
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color mColor = Color.white;
		public virtual Color color { get { return mColor; } set { mColor = value; } }
		public RectTransform rectTransform => transform as RectTransform;
		/// <summary>Sets the canvas renderer's colour at once (no tween).</summary>
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CanvasRenderer cr = GetComponent<CanvasRenderer>();
			if (cr != null) cr.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, cr.color.a));
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float mFill = 1;
		public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
		public void SetNativeSize()
		{
			if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : Graphic
	{
		string mText = "";
		public float pixelsPerUnit = 1;
		[NonSerialized] TextGenerator generator;
		public TextGenerator cachedTextGenerator => generator ?? (generator = new TextGenerator { owner = this });

		/// <summary>A ContentSizeFitter on the object resizes its rect to the text when the text changes.</summary>
		public virtual string text
		{
			get { return mText; }
			set
			{
				if (mText == value) return;
				mText = value ?? "";
				ContentSizeFitter fitter = GetComponent<ContentSizeFitter>();
				if (fitter != null && fitter.enabled && rectTransform != null && go.activeInHierarchy)
				{
					int width = 0;
					string[] lines = mText.Split('\n');
					foreach (string l in lines) width = Math.Max(width, l.Length);
					rectTransform.sizeDelta = new Vector2(width * TextGenerator.fontSize / 2, lines.Length * TextGenerator.fontSize);
				}
			}
		}
	}

	public class ContentSizeFitter : UIBehaviour { }

	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white };
		Image mImage;
		/// <summary>The target graphic; the Image on the same object unless set.</summary>
		public Image image { get { return mImage != null ? mImage : GetComponent<Image>(); } set { mImage = value; } }
		public virtual void Select() { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>A click on an active, enabled, interactable button invokes onClick.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke();
		}
	}

	/// <summary>onValueChanged is raised when the text changes, by a user's edit or by the code.</summary>
	public class InputField : Selectable
	{
		string mText = "";
		public UnityEvent onValueChanged = new UnityEvent();
		public string text { get { return mText; } set { if (mText == value) return; mText = value; onValueChanged.Invoke(); } }
	}

	/// <summary>A 0..1 slider; onValueChanged is raised when the value changes, by a user's drag or by the code.</summary>
	public class Slider : Selectable
	{
		float mValue;
		public UnityEvent onValueChanged = new UnityEvent();
		public float value { get { return mValue; } set { value = Mathf.Clamp01(value); if (mValue == value) return; mValue = value; onValueChanged.Invoke(); } }
	}
}
