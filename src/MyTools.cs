/*
 * Static helpers for sprites, array resizing, UI activation, text box sizing and mapping positions
 * between UI and world space, plus one InputField handler. GetSpriteAtlasIndex and
 * LoadSpriteAtAtlas count indices in the same cleaned list, so for one path an index from the
 * first loads the same sprite through the second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MyTools : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }    

    /// <summary>
    /// Returns the first sprite whose name matches, or null.
    /// </summary>
    public static Sprite FindSpriteByName(Sprite[] spriteAray, string name)
    {
        foreach(Sprite s in spriteAray)
        {
            if(s.name == name)
            {
                return s;
            }
        }
        return null;
    }

	/// <summary>
	/// Only the first element is checked. If it is not a Sprite it is dropped, so indices count
	/// sprites from zero.
	/// </summary>
	public static object[] CleanSpriteArray(object[] array)
	{
		if (array.Length > 0 && (array[0] as Sprite) == null)
		{
			object[] aux = new object[array.Length - 1];
			for (int i = 0; i < aux.Length; i++)
			{
				aux[i] = array[i + 1];
			}
			return aux;
		}
		return array;
	}

	public static int GetSpriteAtlasIndex(string path, Sprite sprite)
	{
		object[] sprites = Resources.LoadAll(path);
		sprites = CleanSpriteArray(sprites);

		for (int i = 0; i < sprites.Length; i++)
		{
			if ((sprites[i] as Sprite) == sprite)
			{
				return i;
			}
		}

		// Returns -1 when the sprite is not found.
		return -1;
	}

	public static Sprite LoadSpriteAtAtlas(string path, int index)
	{
		object[] sprites = Resources.LoadAll(path);
		sprites = CleanSpriteArray(sprites);

		// An index outside the cleaned list throws.
		return (sprites[index] as Sprite);
	}

	/// <summary>
	/// Copies the first min(size, length) elements. Resizing 3 to 5 leaves two null slots, and 5 to
	/// 3 keeps the first three.
	/// </summary>
	public static Sprite[] ArrayResize(Sprite[] array, int size)
	{
		Sprite[] aux = new Sprite[size];
		if (size >= array.Length)
		{
			for (int i = 0; i < array.Length; i++)
			{
				aux[i] = array[i];
			}
		}
		else
		{
			for (int i = 0; i < aux.Length; i++)
			{
				aux[i] = array[i];
			}
		}

		return aux;
	}

    /// <summary>
    /// Extra slots here are zero vectors.
    /// </summary>
    public static Vector2[] ArrayResize(Vector2[] array, int size)
    {
        Vector2[] aux = new Vector2[size];
        if (size >= array.Length)
        {
            for (int i = 0; i < array.Length; i++)
            {
                aux[i] = array[i];
            }
        }
        else
        {
            for (int i = 0; i < aux.Length; i++)
            {
                aux[i] = array[i];
            }
        }

        return aux;
    }

    /// <summary>
    /// Calls Deactivate on UIAnimationEffects if present, else on UIAnimationEffects2, else
    /// deactivates the object directly.
    /// </summary>
    public static void Deactivate(GameObject go)
    {
        if (go.GetComponent<UIAnimationEffects>() != null)
        {
            go.GetComponent<UIAnimationEffects>().Deactivate();
        }
        else if (go.GetComponent<UIAnimationEffects2>() != null)
        {
            go.GetComponent<UIAnimationEffects2>().Deactivate();
        }
		else
		{
			go.SetActive(false);
		}
    }
    
	public static void Activate(GameObject go)
    {
		if (go.GetComponent<UIAnimationEffects>() != null)
		{
			go.GetComponent<UIAnimationEffects>().Activate();
		}
		else if (go.GetComponent<UIAnimationEffects2>() != null)
		{
            go.GetComponent<UIAnimationEffects2>().Activate();
        }
        else
        {
            go.SetActive(true);
        }
    }

	/// <summary>
	/// Unlike Activate, only UIAnimationEffects is checked.
	/// </summary>
	public static void ForceActivate(GameObject go)
	{
		if (go.GetComponent<UIAnimationEffects>() != null)
		{
			go.GetComponent<UIAnimationEffects>().ForceActivate();
		}
		else
		{
			go.SetActive(true);
		}
	}

    public static void TextBoxAutoSize(Text gText, float xMargin, float yMargin)
    {
        // Forcing a canvas update first brings the text generator's vertices in line with the
        // current text.
        Canvas.ForceUpdateCanvases();

        UIVertex[] verts = gText.cachedTextGenerator.GetVerticesArray();

        if (verts.Length > 0)
        {
            float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;

            foreach (UIVertex vert in verts)
            {
                if (vert.position.x < minX)
                {
                    minX = vert.position.x;
                }

                if (vert.position.x > maxX)
                {
                    maxX = vert.position.x;
                }

                if (vert.position.y < minY)
                {
                    minY = vert.position.y;
                }

                if (vert.position.y > maxY)
                {
                    maxY = vert.position.y;
                }
            }

            RectTransform rectTrans = gText.transform.parent.GetComponent<RectTransform>();
            // The parent's size becomes the glyph bounds plus margins, divided by pixelsPerUnit.
            // For example, x from -50 to 70 with xMargin 20 and pixelsPerUnit 1 gives width 140.
            rectTrans.sizeDelta = new Vector2((-minX + maxX + xMargin) / gText.pixelsPerUnit, (-minY + maxY + yMargin) / gText.pixelsPerUnit);
        }
    }

	/// <summary>
	/// Returns where objectToMove should go to match originalObject when either may be UI. Mixed
	/// kinds convert through Camera.main, and matching kinds reuse the position.
	/// </summary>
	public static Vector3 TransformPosition(GameObject originalObject, GameObject objectToMove)
	{
		Vector3 position;
		bool bIsTheGoUIElement = originalObject.GetComponent<RectTransform>() != null;
		bool bAmIUIElement = objectToMove.GetComponent<RectTransform>() != null;
		if (bIsTheGoUIElement)
		{
			if (bAmIUIElement) //the go is UI element and i'm an UI element
			{
				position = originalObject.transform.position;
			}
			else //the go is UI element and i'm not an UI element
			{
				// The UI element's world position is read as a screen point and projected onto its
				// own rectangle's plane.
				RectTransformUtility.ScreenPointToWorldPointInRectangle(originalObject.GetComponent<RectTransform>(), originalObject.transform.position, Camera.main, out position);
			}
		}
		else
		{
			if (bAmIUIElement) //the go is not UI element and i'm an UI element
			{
				// The Vector2 screen point becomes a Vector3 with z 0.
				position = RectTransformUtility.WorldToScreenPoint(Camera.main, originalObject.transform.position);
			}
			else //the go is not UI element and i'm not an UI element
			{
				position = originalObject.transform.position;
			}
		}
		return position;
	}

	/// <summary>
	/// Takes the new text as a string, so it can be bound to an InputField event. It replaces the
	/// text of the InputField on this object with its upper-case form.
	/// </summary>
	public void InputFieldToUpper(string str)
	{
		GetComponent<InputField>().text = str.ToUpper();
	}
}
