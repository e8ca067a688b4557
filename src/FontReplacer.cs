using UnityEngine;

/// <summary>
/// Only stores two fonts set in the Inspector. The shown methods do nothing with them.
/// </summary>
public class FontReplacer : MonoBehaviour
{
    public Font eOldFont;
    public Font eNewFont;

    public void Start()
    {
        
    }

    // Update is called once per frame
    void Update ()
    {

    }
}
