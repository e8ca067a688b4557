/*
 * A Text that replaces its own text with LangManager.GetTranslation's result each time it is
 * enabled, but only when enableTranslation is set, langKeyword is not empty and LangManager.self
 * is present.
 */
using UnityEngine.UI;
using UnityEngine;

public class Textt : Text
{
    public bool enableTranslation;
    public string langKeyword;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (enableTranslation)
        {
            if (langKeyword != string.Empty)
            {
                if (LangManager.self != null)
                {
                    text = LangManager.GetTranslation(langKeyword);
                }
            }
        }
    }
}
