/*
 * Lets the user pick a waveform and a lower and upper bound, then reshapes the heights of the
 * columns and items selected in the GEditor along that curve. Waveform buttons set the shared
 * waveform field and call UpdateListText, which relabels the dropdown and redraws a fixed
 * six-column preview. Slider and text handlers clamp numberOfColumns, upperPoint and lowerPoint,
 * then push the clamped values back through UpdateSlidersAndTextBoxes. BtnGenerate overwrites
 * numberOfColumns with the span of the current selection, asks GenerateYValue for each object's
 * height, then has the editor reposition everything and record an undo step.
 */
using UnityEngine;
using UnityEngine.UI;

public class GEGenerator : MonoBehaviour
{
    public GameObject editorGameObject;
    public GameObject columnPrefab;
    public GameObject functionListText;
    public GameObject panelDesplegable;
    public GameObject functionVisualizator;
    public GameObject prefabVisualizatorColumn;
    public GameObject uiNumberOfColumnsSlider;
    public GameObject uiNumberOfColumnsBox;
    public GameObject uiUpperPointSlider;
    public GameObject uiLowerPointSlider;
    public GameObject uiUpperRuler;
    public GameObject uiLowerRuler;
    public GameObject uiRandomSprites;
    /// <summary>
    /// The enum order must match WaveformNames, because UpdateListText indexes the names by casting
    /// the enum to int.
    /// </summary>
    public enum Waveforms { Linear, LinearUp, LinearDown, SineUpFast, SineDownSlow, SineUpSlow, SineDownFast, Randomize };
    /// <summary>
    /// Eight labels, one per enum member, in the same order.
    /// </summary>
    public static string[] WaveformNames = { "Linear", "Linear Up", "Linear Down", "Sin Up Fast", "Sin Down Slow", "Sine Up Slow", "Sine Down Fast", "Random" };

    Waveforms waveform = Waveforms.Randomize;
    /// <summary>
    /// Written by the column slider and text box, and replaced in BtnGenerate by the selection's
    /// span; GenerateYValue divides by this value minus one.
    /// </summary>
    int numberOfColumns = 5;
    /// <summary>
    /// Fractions that the slider handlers keep ordered with lowerPoint &lt;= upperPoint, so their
    /// difference is never negative.
    /// </summary>
    float upperPoint = 0.8f, lowerPoint = 0.2f;
    /// <summary>
    /// Six preview columns, fixed in count and independent of numberOfColumns.
    /// </summary>
    GameObject[] visualizatorColumns = new GameObject[6];
    GEditor editor;

    // Start is called before the first frame update
    void Start()
    {
        // Places the preview columns 46 units apart from x 0, flat at y -100, the same layout the
        // Linear preview uses; SetParent with false keeps the given local coordinates.
        for (int i = 0; i < visualizatorColumns.Length; i++)
        {
            visualizatorColumns[i] = Instantiate(prefabVisualizatorColumn);
            visualizatorColumns[i].transform.SetParent(functionVisualizator.transform, false);
            visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), -100, 0);
        }
        // BtnGenerate and the column handlers read editor, so Start must run before any of them.
        editor = editorGameObject.GetComponent<GEditor>();
        UpdateListText();
        UpdateSlidersAndTextBoxes();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void BtnGenerate()
    {
        // A single selection is skipped. The index span would be 1 and the linear and sine curves
        // divide by numberOfColumns - 1. A selection whose objects share one index (a column and
        // its item) is skipped for those curves too.
        if (editor.currentSelection.Count > 1)
        {
            editor.currentSelectionSelected = 0;
            editor.SortCurrentSelection();
            // After sorting, only the first and last entries set the span. An object with neither
            // tag leaves firstIndex at 0, and the last one leaves lastIndex at its list position
            // Count - 1.
            int firstIndex = 0, lastIndex = 0;
            switch (editor.currentSelection[0].tag)
            {
                case "Column":
                    firstIndex = editor.FindColumnIndex(editor.currentSelection[0]);
                    break;
                case "Item":
                    firstIndex = editor.currentSelection[0].GetComponent<Item>().positionInColumns;
                    break;
            }
            lastIndex = editor.currentSelection.Count - 1;
            switch (editor.currentSelection[lastIndex].tag)
            {
                case "Column":
                    lastIndex = editor.FindColumnIndex(editor.currentSelection[lastIndex]);
                    break;
                case "Item":
                    lastIndex = editor.currentSelection[lastIndex].GetComponent<Item>().positionInColumns;
                    break;
            }
            // Example: the first selected column has index 3 and the last has index 7, so
            // numberOfColumns becomes 5.
            numberOfColumns = lastIndex - firstIndex + 1;
            // Linear and Randomize never divide by numberOfColumns - 1, so they still run on a
            // span of one.
            if (numberOfColumns < 2 && waveform != Waveforms.Linear && waveform != Waveforms.Randomize)
            {
                return;
            }
            // Each object's height comes from its offset from firstIndex, so the first index gets
            // curve position 0. x and z are kept, the editor snaps the new position, and objects
            // with other tags are not moved.
            foreach (GameObject go in editor.currentSelection)
            {
                switch (go.tag)
                {
                    case "Column":
                        go.transform.localPosition = editor.GridSnapColumn(new Vector3(go.transform.localPosition.x, GenerateYValue(editor.FindColumnIndex(go) - firstIndex), go.transform.localPosition.z));
                        break;
                    case "Item":
                        go.transform.localPosition = editor.GridSnapItem(new Vector3(go.transform.localPosition.x, GenerateYValue(go.GetComponent<Item>().positionInColumns - firstIndex), go.transform.localPosition.z));
                        break;
                }
            }
            // Called once after every object has moved, so the editor relayout and the undo record
            // see the whole batch.
            editor.RepositionColumnsAndItems();
            editor.uiFileManager.GetComponent<FileManager>().NewUndo();
        }
    }

    /// <summary>
    /// Builds a value in 0..difference from the waveform, lifts it by lowerPoint and scales by 7.2.
    /// Example: LinearUp with bounds 0.2 and 0.8, 5 columns, index 2: 0.6 / 4 * 2 = 0.3, plus 0.2
    /// gives 0.5, times 7.2 gives 3.6.
    /// </summary>
    private float GenerateYValue(int index)
    {
        // Linear has no case below, so value stays 0 and every object gets lowerPoint * 7.2, which
        // is 1.44 with the default 0.2.
        float value = 0;
        float difference = upperPoint - lowerPoint;
        switch (waveform)
        {
            case Waveforms.Randomize:
                // Random.value is drawn anew for each object, in 0..1 inclusive.
                value = Random.value * difference;
                break;
            case Waveforms.LinearUp:
                // numberOfColumns - 1 is zero when the selection spans one index. For a nonzero
                // difference this divides a float by zero and gives infinity (or NaN at index 0).
                // BtnGenerate only calls this when the selection spans more than one index.
                value = (difference / (numberOfColumns - 1)) * index;
                break;
            case Waveforms.LinearDown:
                // The mirror of LinearUp: index 0 gets the full difference and the last index gets
                // 0.
                value = (difference / (numberOfColumns - 1)) * (numberOfColumns - index - 1);
                break;
            case Waveforms.SineDownFast:
                // SinZeroToOne maps 0..1 to a quarter sine, so the drop is steep at the end and
                // flat at the start. Example: 5 columns, index 2, gives sin(pi/4) ≈ 0.707, so
                // value ≈ 0.293 * difference.
                value = difference - (difference * (SinZeroToOne((float)index / (numberOfColumns - 1))));
                break;
            case Waveforms.SineDownSlow:
                // The same curve as SineUpFast read from the other end. Example: 5 columns, index
                // 1, gives 3/4, so sin(3π/8) ≈ 0.924 times difference.
                value = difference * (SinZeroToOne((float)(numberOfColumns - index - 1) / (numberOfColumns - 1)));
                break;
            case Waveforms.SineUpFast:
                // Rises steeply at first, then flattens. Example: 5 columns, index 1, gives
                // sin(π/8) ≈ 0.383 times difference.
                value = difference * (SinZeroToOne((float)index / (numberOfColumns - 1)));
                break;
            case Waveforms.SineUpSlow:
                // Gives 0 at index 0 and the full difference at the last index, the mirror of
                // SineDownFast.
                value = difference - (difference * (SinZeroToOne((float)(numberOfColumns - index - 1) / (numberOfColumns - 1))));
                break;
        }
        return (value + lowerPoint) * 7.2f;
    }

    /// <summary>
    /// Toggles the waveform dropdown panel.
    /// </summary>
    public void BtnListaDesplegable()
    {
        if (panelDesplegable.activeSelf)
        {
            panelDesplegable.SetActive(false);
        }
        else
        {
            panelDesplegable.SetActive(true);
        }
    }

    /// <summary>
    /// Swaps each waveform for its mirror in index order, so a curve that rose now falls over the
    /// same selection. Linear and Randomize have no mirror and swap with each other.
    /// </summary>
    public void BtnInvertWaveform()
    {
        switch (waveform)
        {
            case Waveforms.LinearUp:
                waveform = Waveforms.LinearDown;
                break;
            case Waveforms.LinearDown:
                waveform = Waveforms.LinearUp;
                break;
            case Waveforms.SineUpFast:
                waveform = Waveforms.SineDownSlow;
                break;
            case Waveforms.SineDownSlow:
                waveform = Waveforms.SineUpFast;
                break;
            case Waveforms.SineUpSlow:
                waveform = Waveforms.SineDownFast;
                break;
            case Waveforms.SineDownFast:
                waveform = Waveforms.SineUpSlow;
                break;
            case Waveforms.Linear:
                waveform = Waveforms.Randomize;
                break;
            case Waveforms.Randomize:
                waveform = Waveforms.Linear;
                break;
        }
        UpdateListText();
    }

    public void UpdateListText()
    {
        functionListText.GetComponent<Text>().text = WaveformNames[(int)waveform];
        GenerateVisualizator();
        // Choosing any waveform also closes the dropdown.
        if (panelDesplegable.activeSelf)
        {
            panelDesplegable.SetActive(false);
        }
    }

    /// <summary>
    /// Each of the eight waveform buttons sets one waveform and refreshes the label and preview.
    /// </summary>
    public void BtnLinear()
    {
        waveform = Waveforms.Linear;
        UpdateListText();
    }

    public void BtnLinUp()
    {
        waveform = Waveforms.LinearUp;
        UpdateListText();
    }
    public void BtnLinDown()
    {
        waveform = Waveforms.LinearDown;
        UpdateListText();
    }
    public void BtnSinUpFa()
    {
        waveform = Waveforms.SineUpFast;
        UpdateListText();
    }
    public void BtnSinDoSlo()
    {
        waveform = Waveforms.SineDownSlow;
        UpdateListText();
    }
    public void BtnSinUpSlo()
    {
        waveform = Waveforms.SineUpSlow;
        UpdateListText();
    }
    public void BtnSinDoFa()
    {
        waveform = Waveforms.SineDownFast;
        UpdateListText();
    }
    public void BtnRandom()
    {
        waveform = Waveforms.Randomize;
        UpdateListText();
    }

    /// <summary>
    /// Hides only this generator's GameObject; its fields keep their values for the next time it is
    /// shown.
    /// </summary>
    public void BtnClose()
    {
        gameObject.SetActive(false);
    }

    public void SliderColumns()
    {
        float value = uiNumberOfColumnsSlider.GetComponent<Slider>().value;
        // Maps the slider to 1..40. Example: 0.5 gives (int)19.5 + 1 = 20. The comparison makes a
        // repeat call with an unchanged count do nothing.
        if (numberOfColumns != (int)(value * 39) + 1)
        {
            numberOfColumns = (int)(value * 39) + 1;
            // Caps the count at the editor's free columns, the array length minus columnsLength.
            // The cap is skipped while editor.columns is null.
            if (editor.columns != null && (editor.columns.Length - editor.columnsLength) < numberOfColumns)
            {
                numberOfColumns = editor.columns.Length - editor.columnsLength;
                Debug.Log("no deberia");
            }
            // Writing the count back snaps the slider to a step of 1/39.
            UpdateSlidersAndTextBoxes();
        }
    }

    public void TextBoxColumns()
    {
        string value = uiNumberOfColumnsBox.GetComponent<InputField>().text;
        int count;
        // Text that is not a number, such as a lone "-", and an empty box are ignored, so they
        // keep the old value.
        if (value != string.Empty && int.TryParse(value, out count) && numberOfColumns != count)
        {
            numberOfColumns = count;
            // The box enforces a minimum of 1, but not the slider's ceiling of 40.
            if (numberOfColumns < 1)
            {
                numberOfColumns = 1;
            }

            // Applies the same free-column cap as the slider.
            if ((editor.columns.Length - editor.columnsLength) < numberOfColumns)
            {
                numberOfColumns = editor.columns.Length - editor.columnsLength;
                Debug.Log("no deberia");
            }
            UpdateSlidersAndTextBoxes();
        }
    }

    public void SliderUpper()
    {
        float value = uiUpperPointSlider.GetComponent<Slider>().value;
        if (value != upperPoint)
        {
            // The upper bound cannot drop below the lower one; it stops at lowerPoint, and the
            // write-back moves the handle there.
            if (value < lowerPoint)
            {
                upperPoint = lowerPoint;
            }
            else
            {
                upperPoint = value;
            }
            UpdateSlidersAndTextBoxes();
        }
    }

    public void SliderLower()
    {
        float value = uiLowerPointSlider.GetComponent<Slider>().value;
        if (value != lowerPoint)
        {
            // The lower bound cannot rise above the upper one and stops at upperPoint.
            if (value > upperPoint)
            {
                lowerPoint = upperPoint;
            }
            else
            {
                lowerPoint = value;
            }
            UpdateSlidersAndTextBoxes();
        }
    }
    private void UpdateSlidersAndTextBoxes()
    {
        // The inverse of the mapping in SliderColumns: 20 columns gives 19/39 ≈ 0.487.
        uiNumberOfColumnsSlider.GetComponent<Slider>().value = (numberOfColumns - 1) / 39f;
        uiNumberOfColumnsBox.GetComponent<InputField>().text = numberOfColumns.ToString();

        uiUpperPointSlider.GetComponent<Slider>().value = upperPoint;
        uiLowerPointSlider.GetComponent<Slider>().value = lowerPoint;
        // Rounds p * 720 down to a multiple of 0.13 and shifts it by -720, so 1 maps near 0 and 0
        // maps to -720. Example: 0.8 gives 576, which rounds down to about 575.9, so about -144.1.
        uiUpperRuler.transform.localPosition = new Vector3(uiUpperRuler.transform.localPosition.x, (upperPoint * 720) - ((upperPoint * 720) % 0.13f) - 720, uiUpperRuler.transform.localPosition.z);
        uiLowerRuler.transform.localPosition = new Vector3(uiLowerRuler.transform.localPosition.x, (lowerPoint * 720) - ((lowerPoint * 720) % 0.13f) - 720, uiLowerRuler.transform.localPosition.z);
    }

    /// <summary>
    /// Draws a fixed sketch of the curve over the six preview columns, ignoring the bounds and
    /// numberOfColumns; heights stay between about -28 and -172.
    /// </summary>
    private void GenerateVisualizator()
    {
        switch (waveform)
        {
            case Waveforms.Linear:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), -100, 0);
                }
                break;
            case Waveforms.Randomize:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    // A new random shape is drawn on every call, so reselecting Random reshuffles
                    // the preview.
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), Random.value * -142.85f - 28, 0);
                }
                break;
            case Waveforms.LinearUp:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    // Climbs from -172 to -32 in steps of 28.
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), -172 + (28 * i), 0);
                }
                break;
            case Waveforms.LinearDown:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), -28 * (i + 1), 0);
                }
                break;
            case Waveforms.SineDownFast:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    // The sine previews divide by 5 so the six columns cover sine inputs 0 to 1.
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), (-142.85f * SinZeroToOne(i / 5f)) - 28, 0);
                }
                break;
            case Waveforms.SineDownSlow:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), -172 + (142.85f * SinZeroToOne((5 - i) / 5f)), 0);
                }
                break;
            case Waveforms.SineUpFast:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), -172 + (142.85f * SinZeroToOne(i / 5f)), 0);
                }
                break;
            case Waveforms.SineUpSlow:
                for (int i = 0; i < visualizatorColumns.Length; i++)
                {
                    visualizatorColumns[i].transform.localPosition = new Vector3((46 * i), (-142.85f * SinZeroToOne((5 - i) / 5f)) - 28, 0);
                }
                break;
        }
    }

    /// <summary>
    /// Maps 0..1 onto a quarter sine wave: 0 gives 0, 0.5 gives about 0.707 and 1 gives 1, steep at
    /// the start and flat at the end.
    /// </summary>
    private float SinZeroToOne(float value)
    {
        return Mathf.Sin(value * Mathf.PI * 0.5f);
    }
}
