/*
 * Keeps ContentSizeFitter's resizing and, while the game runs, also passes this object's Text and
 * the eMargins pair to MyTools.TextBoxAutoSize whenever the RectTransform's size changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBoxAutoSize : ContentSizeFitter
{
    public Vector2 eMargins = Vector2.zero;

    void Update()
    {
    }

    protected override void OnRectTransformDimensionsChange()
    {
        // Apply base behaviour
        base.OnRectTransformDimensionsChange();

        // Resize the text area
        if (Application.isPlaying)
        {
            MyTools.TextBoxAutoSize(GetComponent<Text>() ,eMargins.x, eMargins.y);
        }
    }
}
