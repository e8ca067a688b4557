/*
 * Runs a one-column tutorial that talks the player through moving a column up and down, with every
 * hint shown in Spanish or English depending on the system language. Set must be called first: it
 * links the UI panel whose text box and exit button the other methods use. Touched handles each
 * click and sets the velocity and state from the state and the height of the previous column.
 * Update then clamps the column at the screen bounds, shows hints while it moves, and shows the
 * ready text and exit button after three reversals. ReseteaColumna is called after a delay to put
 * the column back where Start found it.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Analytics;

public class BetaColumnTutorialSolo : Column
{

    /// <summary>
    /// Text box from the panel passed to Set. Touched, Update and ReseteaColumna all write hints
    /// here, so it must be assigned before any of them runs.
    /// </summary>
    Text tutorialText;
    GameObject tutorialBtnExit;
    GameObject uiColumnTutorial;
    /// <summary>
    /// Counts reversals made in Touched, from Rising to Dropping or back. From Waiting the first
    /// touch does not count. The count is never reset.
    /// </summary>
    int movementCount;
    /// <summary>
    /// Captured in Start and restored by ReseteaColumna after the column hits a bound.
    /// </summary>
    Vector3 initialPosition;
    /// <summary>
    /// Column passed to the last Touched call. It stays null until the first touch, and that keeps
    /// the hint switch in Update from running.
    /// </summary>
    GameObject previousColumn;

    // Use this for initialization
    void Start()
    {
        state = State.Waiting;
        initialPosition = transform.position;
    }

    /// <summary>
    /// Caches the text box and exit button from the panel's UIBetaTutorialColumn and shows the
    /// opening prompt. It also subscribes ExitBtn to the button's click.
    /// </summary>
    public void Set(GameObject uiColumnTutorial)
    {
        this.uiColumnTutorial = uiColumnTutorial;
        tutorialText = uiColumnTutorial.GetComponent<UIBetaTutorialColumn>().textBoxText;
        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            tutorialText.text = "Pulsa en la columna para empezar el tutorial".ToUpper();
        }
        else
        {
            tutorialText.text = "Click on the column to start the tutorial".ToUpper();
        }

        tutorialBtnExit = uiColumnTutorial.GetComponent<UIBetaTutorialColumn>().btnExit;
        tutorialBtnExit.GetComponent<Button>().onClick.AddListener(ExitBtn);
    }

    void ExitBtn()
    {
    }

    void Update()
    {
        // Top bound at 7.2. Clamping the position to exactly 7.2 makes this check false on the
        // next frame, so the reset is scheduled once per crossing, here 4.5 seconds later.
        if (transform.position.y > 7.2f)
        {
            state = State.Anchored;
            transform.position = new Vector3(transform.position.x, 7.2f, transform.position.z);
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                tutorialText.text = "Cuando la columna llega al borde de la pantalla ya no se puede mover.\r Vuelve a probar!".ToUpper();
            }
            else
            {
                tutorialText.text = "The column cannot be moved if it reaches the edge of the screen.\r Try it again!".ToUpper();
            }

            Invoke("ReseteaColumna", 4.5f);
        }
        // Bottom bound at 0.3. It works like the top bound, but the reset comes after 6 seconds.
        if (transform.position.y < 0.3f)
        {
            state = State.Anchored;
            transform.position = new Vector3(transform.position.x, 0.3f, transform.position.z);
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                tutorialText.text = "Cuando la columna llega al borde de la pantalla ya no se puede mover.\r Vuelve a probar!".ToUpper();
            }
            else
            {
                tutorialText.text = "The column cannot be moved if it reaches the edge of the screen.\r Try it again!".ToUpper();
            }

            Invoke("ReseteaColumna", 6);


        }
        // This runs every frame once three reversals are counted, so the ready text and exit
        // button stay set.
        if (movementCount >= 3)
        {
            if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                uiColumnTutorial.GetComponent<UIBetaTutorialColumn>().textReady.text = "LISTO PARA LA ACCION?";
            }
            else
            {
                uiColumnTutorial.GetComponent<UIBetaTutorialColumn>().textReady.text = "ARE YOU READY?";
            }

            tutorialBtnExit.SetActive(true);
        }

        if (previousColumn != null)
        {
            // No hint is given for Waiting or Anchored.
            switch (state)
            {
                case State.Waiting:
                    break;
                case State.Rising:
                    // For example, while Rising at y 5 with the previous column at y 3, the
                    // previous column is lower, so the hint asks for a click to go down.
                    if (previousColumn.transform.position.y < transform.position.y)
                    {
                        if (Application.systemLanguage == SystemLanguage.Spanish)
                        {
                            tutorialText.text = "La columna sigue subiendo. Pulsa para que baje.".ToUpper();
                        }
                        else
                        {
                            tutorialText.text = "The column continues going up. Click to go down.".ToUpper();
                        }
                    }
                    break;
                case State.Dropping:
                    // While Dropping, the hint appears only when the previous column is above this
                    // one.
                    if (previousColumn.transform.position.y > transform.position.y)
                    {
                        if (Application.systemLanguage == SystemLanguage.Spanish)
                        {
                            tutorialText.text = "La columna sigue bajando. Pulsa para que suba.".ToUpper();
                        }
                        else
                        {
                            tutorialText.text = "The column continues going down. Click to go up.".ToUpper();
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke from Update. It returns to Waiting, moves the body back to
    /// initialPosition, stops it and restores the opening prompt. movementCount is left as it is.
    /// </summary>
    void ReseteaColumna()
    {
        state = State.Waiting;
        GetComponent<Rigidbody2D>().MovePosition(initialPosition);
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            tutorialText.text = "Pulsa en la columna para empezar el tutorial".ToUpper();
        }
        else
        {
            tutorialText.text = "Click on the column to start the tutorial".ToUpper();
        }
    }

    /// <summary>
    /// The UI panel is destroyed along with the column.
    /// </summary>
    void OnDestroy()
    {
        Destroy(uiColumnTutorial);
    }

    /// <summary>
    /// Stores the touching context, then picks a direction from the current state and the height of
    /// the previous column. The speed is CameraRuntime.velocity on the main camera. An Anchored
    /// column has no case, so a touch then only updates previousColumn.
    /// </summary>
    public override void Touched(GameObject previousColumn)
    {
        this.previousColumn = previousColumn;

        switch (state)
        {
            // From Waiting the column always starts dropping, whatever the previous column's
            // height.
            case State.Waiting:
                {
                    if (Application.systemLanguage == SystemLanguage.Spanish)
                    {
                            tutorialText.text = "La columna baja porque la de su izquierda esta mas baja.".ToUpper();
                    }
                    else
                    {
                            tutorialText.text = "The column is going down because the one on the left is lower.".ToUpper();
                    }

                    GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, -(Camera.main.GetComponent<CameraRuntime>().velocity));
                    state = State.Dropping;
                }
                break;

            case State.Rising:
                {
                    // The column reverses to dropping only when the previous column is strictly
                    // lower, and that reversal is counted. Otherwise it keeps rising.
                    if (previousColumn.transform.position.y < transform.position.y)
                    {
                        GetComponent<Rigidbody2D>().velocity = Vector2.down * Camera.main.GetComponent<CameraRuntime>().velocity;
                        if (Application.systemLanguage == SystemLanguage.Spanish)
                        {
                            state = State.Dropping;
                            tutorialText.text = "La columna baja porque la de su izquierda esta mas baja.".ToUpper();
                            movementCount ++;
                        }
                        else
                        {
                            state = State.Dropping;
                            tutorialText.text = "The column is going down because the one on the left is lower.".ToUpper();
                            movementCount ++;
                        }
                    }
                    else
                    {
                        GetComponent<Rigidbody2D>().velocity = Vector2.up * Camera.main.GetComponent<CameraRuntime>().velocity;
                        if (Application.systemLanguage == SystemLanguage.Spanish)
                        {
                            state = State.Rising;
                            tutorialText.text = "La columna sigue subiendo porque la de su izquierda esta mas alta.".ToUpper();
                        }
                        else
                        {
                            state = State.Rising;
                            tutorialText.text = "The column continues going up because the one on the left is higher.".ToUpper();
                        }
                    }

                }
                break;

            case State.Dropping:
                {
                    // The column keeps dropping while the previous column is lower. At equal or
                    // greater height it reverses upward and counts. For example, both at y 4 means
                    // not lower, so it goes up.
                    if (previousColumn.transform.position.y < transform.position.y)
                    {
                        GetComponent<Rigidbody2D>().velocity = Vector2.down * Camera.main.GetComponent<CameraRuntime>().velocity;
                        if (Application.systemLanguage == SystemLanguage.Spanish)
                        {
                            state = State.Dropping;
                            tutorialText.text = "La columna sigue bajando porque la de su izquierda esta mas baja.".ToUpper();
                        }
                        else
                        {
                            state = State.Dropping;
                            tutorialText.text = "The column continues going down because the one on the left is lower.".ToUpper();
                        }
                    }
                    else
                    {
                        GetComponent<Rigidbody2D>().velocity = Vector2.up * Camera.main.GetComponent<CameraRuntime>().velocity;
                        if (Application.systemLanguage == SystemLanguage.Spanish)
                        {
                            state = State.Rising;
                            tutorialText.text = "La columna sube porque la de su izquierda esta mas alta.".ToUpper();
                            movementCount ++;
                        }
                        else
                        {
                            state = State.Rising;
                            tutorialText.text = "The column is going up because the one on the left is higher.".ToUpper();
                            movementCount ++;
                        }
                    }
                }
                break;
        }
    }
}
