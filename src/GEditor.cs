/*
 * Runs a 2D level editor in which columns sit on a fixed grid and items sit on a column or between
 * two columns. Columns and items are kept in fixed-size arrays whose first columnsLength and
 * itemsLength slots are filled. An item names its column by array index in positionInColumns, so
 * every reorder rewrites those indices, and RepositionColumnsAndItems then turns indices back into
 * x positions. Update runs a state machine over pointer input: clicks, selection, dragging
 * objects, panning the camera with inertia, placing new columns and items from UI buttons, and a
 * play mode that runs the hero across the level. Finished edits end in ActionCompleted, which
 * checks the array invariant and records an undo step with FileManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class GEditor : MonoBehaviour {
    /// <summary>
    /// Width of one column in world units. Half of it, 0.52, is the item step and the offset from a
    /// column's left edge to its centre, and it is written as a literal throughout.
    /// </summary>
    public const float gridSize = 1.04f;
    /// <summary>
    /// Start reads these capacities to size the arrays, and ExecuteMovement and OnBtnDuplicate use
    /// them for scratch buffers twice that size. ExecuteMovement also reallocates columns from
    /// maxColumns.
    /// </summary>
    public static int maxColumns = 200;
    public static int maxItems = 200;
    public static int maxDecorations = 200;
    public GameObject hero;
    public static GEditor self;
    /// <summary>
    /// Bounds for the camera's x while panning in the editor. The maximum is computed once, when
    /// the component is constructed, from maxColumns: 200 × 1.04 = 208.
    /// </summary>
    float cameraMinPosition = 5.36f;
    float cameraMaxPosition = GEditor.maxColumns * gridSize;
    public GameObject uiMenuBar;
    public GameObject uiLeftMenu;
    public GameObject uiFileManager;
    public GameObject uiLevelConfig;
    public GameObject uiStopButton;
    public GameObject uiColumnsGenerator;
    public GameObject uiArtSelector;
    public GameObject uiColumnsGeneratorButton;
    public GameObject uiGridGO;
    //buttons top menu bar
    public GameObject UIBtnSpeed;
    public GameObject UIBtnGrid;
    public GameObject UIBtnMultipleSelection;
    public GameObject UIBtnArtSelector;
    public GameObject UIBtnColumnGenerator;
    public GameObject UIBtnGroup;

    public GameObject prefabSelectionIndicator;
    public GameObject prefabSelectionIndicatorCircle;
    public GameObject backgroundContainer;

    public GameObject hUD;

    public GameObject columnsContainer;
    public GameObject decorationsContainer;
    public GameObject itemsContainer;

    public GameObject prefabColumn;
    public GameObject prefabDecoration;
    public GameObject prefabItem;

    public GUISkin myGUISkin;

    /// <summary>
    /// The filled slots are exactly [0, columnsLength), and array order is column order. Slot i is
    /// placed at x = i × gridSize and is the index that items store in positionInColumns.
    /// </summary>
    public GameObject[] columns;
    public int columnsLength;
    public GameObject[] decorations;
    public int decorationsLength;

    /// <summary>
    /// The filled slots are [0, itemsLength). Array order says nothing about position, which comes
    /// from each Item's positionInColumns and isBetweenColumns.
    /// </summary>
    public GameObject[] items;
    public int itemsLength;
    /// <summary>
    /// Shown in the statistics box and applied by name when play starts.
    /// </summary>
    public string backgroundName;

    public enum Editing {
        columns, items, decoration
    }
    /// <summary>
    /// Start sets this to columns, and OnBtnColumnsGenerator opens the generator only while it is
    /// columns.
    /// </summary>
    public Editing currentEditing;

    private Camera theMainCamera;
    /// <summary>
    /// Tints for the toggle buttons: off is fully transparent and on is an opaque mid grey.
    /// </summary>
    private Color switchOffColor = new Color(1f, 1f, 1f, 0f);
    private Color switchOnColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// Shared by several states. It holds the camera position when a press starts on empty space or
    /// a pan restarts, or the anchor's position when a drag starts. ExecuteMovement uses the
    /// anchor's position to work out the y shift.
    /// </summary>
    private Vector3 currentSelectedPosition;

    public enum State {
        normal, mousedown, mousedownEmptyArea, dragging, inactive, draggingCamera, draggingCameraInertia, play, addColumnMouseDown, addColumn, addItemMouseDown, addItem
    }
    /// <summary>
    /// Selects which branch of Update's switch runs each frame. UI handlers move the editor into
    /// and out of inactive and play.
    /// </summary>
    public State state;
    /// <summary>
    /// Reused per state. It holds the grab offset from an object's position, the world point of a
    /// press, the camera-minus-press-point offset while panning, or the pan velocity during
    /// inertia.
    /// </summary>
    private Vector3 dragOffset;
    private bool isActiveMultipleSelection;
    public float levelSpeed = 1f;
    /// <summary>
    /// Selected columns and items. Select gives each entry one indicator child, and Unselect or
    /// UnselectAll removes it.
    /// </summary>
    public List<GameObject> currentSelection = new List<GameObject>();
    /// <summary>
    /// Index in currentSelection of the anchor, the object under the pointer when the press began.
    /// It is -1 when that object was not selected. SortCurrentSelection keeps it pointing at the
    /// same object.
    /// </summary>
    public int currentSelectionSelected;
    private Vector3 mouseDownWorldPosition;
    private bool showStatistics;

    /// <summary>
    /// Seconds spent in play. OnBtnPlay resets it and the statistics box shows it.
    /// </summary>
    float chronoMeter;

    /// <summary>
    /// Draws the statistics box, which the S key toggles in the editor. Coins are counted only
    /// outside play, so Money reads 0 while playing.
    /// </summary>
    void OnGUI () {
        if (showStatistics) {
            GUI.skin = myGUISkin;
            int coinsCount = 0;
            if (state != State.play) {
                for (int i = 0; i < itemsLength; i++) {
                    if (items[i].GetComponent<Item>().type == Item.Types.Coin1) {
                        coinsCount++;
                    }
                }
            }
            GUI.Box(new Rect(0, 0, 300, 100), "LevelName: " + uiFileManager.GetComponent<FileManager>().levelName + "\n" +
                "Speed: " + string.Format("{0:F2}", levelSpeed) + " BgName: " + backgroundName + "\n" +
                "ColumnsCount: " + columnsLength + " ItemsCount: " + itemsLength + "\n" +
                "Money: " + coinsCount + " Timer: " + chronoMeter);
        }
    }

    /// <summary>
    /// Unity runs every Awake in a scene before any Start, so other components can use GEditor.self
    /// from their own Start.
    /// </summary>
    void Awake () {
        self = this;
    }

    /// <summary>
    /// The arrays are created here and start empty. Add and the button handlers index them, so they
    /// cannot run before Start.
    /// </summary>
    void Start() {
        theMainCamera = Camera.main;
        state = State.normal;
        currentEditing = Editing.columns;
        columns = new GameObject[GEditor.maxColumns];
        columnsLength = 0;
        decorations = new GameObject[GEditor.maxDecorations];
        decorationsLength = 0;
        items = new GameObject[GEditor.maxItems];
        itemsLength = 0;
        backgroundContainer.GetComponent<Background>().RandomBackground();
    }

    /// <summary>
    /// Finds the column by reference within the filled range and returns its left neighbour. The
    /// first column returns itself, and a column that is not found returns null. Play mode passes
    /// the result to Column.Touched.
    /// </summary>
    GameObject GetPreviousColumn(GameObject column) {
        for (int i = 0; i < columnsLength; i++) {
            if (columns[i] == column) {
                if (i < 1) {
                    return columns[0];
                } else {
                    return columns[i - 1];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Outlines the selection in the scene view. A column gets a gridSize × 7.68 box whose centre
    /// is moved half its width right and half its height down from the column's position, the same
    /// box that Select gives its indicator. An item gets a unit cube.
    /// </summary>
    void OnDrawGizmos() {
        if (Application.isEditor) {
            Gizmos.color = Color.red;
            if (state != State.inactive) {
                foreach (GameObject selected in currentSelection) {
                    switch (selected.tag) {
                        case "Column":
                            Gizmos.DrawWireCube(selected.transform.position + Vector3.right * 0.52f + Vector3.down * 3.84f, new Vector3(GEditor.gridSize, 7.68f, 1));
                            break;
                        case "Item":
                            Gizmos.DrawWireCube(selected.transform.position, Vector3.one);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    #region UI Events

    /// <summary>
    /// Adds a column at the end, selects it and keeps it hidden until the pointer leaves the UI.
    /// columnsLength - 1 is taken to be the new column, so a full array adds nothing.
    /// </summary>
    public void UpdateOnBtnDownColumnSelector(int textureFileIndex, int textureSpriteIndex) {
        if (state == State.normal && columnsLength < columns.Length) {
            Add(Editing.columns);
            Select(columns[columnsLength - 1]);
            currentSelectionSelected = 0;
            columns[columnsLength - 1].transform.localPosition = Vector3.right * (GEditor.gridSize * (columnsLength - 1));
            columns[columnsLength - 1].GetComponent<Column>().SetTexture(textureFileIndex, textureSpriteIndex);
            columns[columnsLength - 1].SetActive(false);
            dragOffset = Vector3.zero;
            // Update takes over from here. Releasing over the UI before the pointer leaves it
            // destroys the column again.
            state = State.addColumnMouseDown;
        }
    }

    /// <summary>
    /// Item counterpart of the column selector, with the same room check. The new item stays hidden
    /// until the pointer leaves the UI.
    /// </summary>
    public void UpdateOnBtnDownItemSelector(Item.Types type) {
        if (state == State.normal && itemsLength < items.Length) {
            Add(Editing.items);
            Select(items[itemsLength - 1]);
            currentSelectionSelected = 0;
            items[itemsLength - 1].SetActive(false);
            items[itemsLength - 1].GetComponent<Item>().SetItemType(type);
            dragOffset = Vector3.zero;
            state = State.addItemMouseDown;
        }
    }

    void IntegrityCheckArraysColumnsItems() {
        for (int i = 0; i < columns.Length; i++) {
            if (columns[i] == null && i < columnsLength) {
                Debug.LogError("Column null " + i);
            }
            if (columns[i] != null && i >= columnsLength) {
                Debug.LogError("Column out of used lenght " + i);
            }
        }
        for (int i = 0; i < items.Length; i++) {
            if (items[i] == null && i < itemsLength) {
                Debug.LogError("Item null " + i);
            }
            if (items[i] != null && i >= itemsLength) {
                Debug.LogError("Item out of used lenght " + i);
            }
        }
    }

    // Update is called once per frame
    void Update () {
        // With touches present it asks about pointer id 0, the first touch; otherwise it checks
        // the mouse pointer. The result decides whether a press belongs to the UI or to the level.
        bool isPointerOverGameObject = false;
        if (Input.touchCount > 0) {
            if (EventSystem.current.IsPointerOverGameObject(0)) {
                isPointerOverGameObject = true;
            } else {
                isPointerOverGameObject = false;
            }
        } else {
            if (EventSystem.current.IsPointerOverGameObject()) {
                isPointerOverGameObject = true;
            } else {
                isPointerOverGameObject = false;
            }
        }

        if (Application.isEditor) {
            if (Input.GetKeyDown(KeyCode.S)) {
                showStatistics = !showStatistics;
            }
            if (Input.GetKeyDown(KeyCode.T)) {
                for (int i = 0; i < columnsLength; i++) {
                    columns[i].GetComponent<Column>().SetTexture(3, columns[i].GetComponent<Column>().GetTextureSpriteIndex());
                }
            }
            if (Input.GetKeyDown(KeyCode.I)) {
                IntegrityCheckArraysColumnsItems();
            }
        }

        switch (state) {
            case State.play:
                // The camera starts moving once the hero passes x 6.76 and switches to End once
                // the hero passes the sixth column from the end. OnBtnPlay enters play only with
                // more than 16 columns, so columnsLength - 6 is at least 11 there.
                if (hero.transform.position.x >= 6.76 && theMainCamera.GetComponent<CameraRuntime>().state == CameraRuntime.State.Start) {
                    theMainCamera.GetComponent<CameraRuntime>().state = CameraRuntime.State.Move;
                }
                if (hero.transform.position.x > columns[columnsLength - 6].transform.position.x) {
                    theMainCamera.GetComponent<CameraRuntime>().state = CameraRuntime.State.End;
                }

                // During play, a click on a column outside the UI calls its Touched with the
                // column to its left.
                if (Input.GetMouseButtonDown(0)) {
                    if (isPointerOverGameObject == false) {
                        Ray ray = theMainCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
                        if (hit.collider != null) {
                            switch (hit.collider.tag) {
                                case "Column":
                                    hit.collider.gameObject.GetComponent<Column>().Touched(GetPreviousColumn(hit.collider.gameObject));
                                    break;
                            }
                        }
                    }
                }

                chronoMeter += Time.deltaTime;

                break;
            case State.normal:
                // The arrow keys pan at 2 units per second, clamped to the camera bounds.
                if (Input.GetKey(KeyCode.RightArrow)) {
                    theMainCamera.transform.Translate(Vector3.right * Time.deltaTime * 2f);
                    if (theMainCamera.transform.position.x > cameraMaxPosition) {
                        theMainCamera.transform.position = new Vector3(cameraMaxPosition, theMainCamera.transform.position.y, theMainCamera.transform.position.z);
                    }
                }
                if (Input.GetKey(KeyCode.LeftArrow)) {
                    theMainCamera.transform.Translate(Vector3.left * Time.deltaTime * 2f);
                    if (theMainCamera.transform.position.x < cameraMinPosition) {
                        theMainCamera.transform.position = new Vector3(cameraMinPosition, theMainCamera.transform.position.y, theMainCamera.transform.position.z);
                    }
                }

                if (Input.GetMouseButtonDown(0)) {
                    if (isPointerOverGameObject && EventSystem.current.tag != null) {
                    } else {
                        // A hit records the world press point and its offset from the object's
                        // position, and remembers which selected object, if any, was hit. A miss
                        // starts a possible camera pan from the current camera position.
                        Ray ray = theMainCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
                        if (hit.collider != null) {
                            mouseDownWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                            dragOffset = mouseDownWorldPosition - hit.collider.transform.position;
                            currentSelectionSelected = currentSelection.IndexOf(hit.collider.gameObject);
                            state = State.mousedown;
                        } else {
                            state = State.mousedownEmptyArea;
                            currentSelectedPosition = theMainCamera.transform.position;
                            // dragOffset holds the world press point for now. Once the pointer
                            // moves, mousedownEmptyArea turns it into a camera offset.
                            dragOffset = theMainCamera.ScreenToWorldPoint(Input.mousePosition);
                        }

                    }
                }
                break;
            case State.mousedown:
                // A release before the pointer has moved counts as a click. With multiple
                // selection on, the click toggles the object; otherwise it replaces the selection.
                // Releasing over empty space leaves the selection as it is.
                if (Input.GetMouseButtonUp(0)) {
                    Ray ray = theMainCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
                    if (hit.collider != null) {
                        if (isActiveMultipleSelection) {
                            if (currentSelection.Contains(hit.collider.gameObject)) {
                                Unselect(hit.collider.gameObject);
                            } else {
                                Select(hit.collider.gameObject);
                            }
                        } else {
                            UnselectAll();
                            Select(hit.collider.gameObject);
                        }
                    }
                    state = State.normal;
                } else {
                    // A drag starts only on an object that was already selected. diff minus
                    // dragOffset is how far the pointer moved since the press, relative to the
                    // object, and more than 0.2 on either axis starts the drag. Column colliders
                    // are switched off for the drag and switched back on when it ends.
                    if (currentSelectionSelected > -1) {
                        Vector3 diff = Camera.main.ScreenToWorldPoint(Input.mousePosition) - currentSelection[currentSelectionSelected].transform.position;
                        if (Mathf.Abs(diff.x - dragOffset.x) > 0.2f || Mathf.Abs(diff.y - dragOffset.y) > 0.2f) {
                            foreach (GameObject go in currentSelection) {
                                if (go.tag == "Column") {
                                    go.GetComponent<BoxCollider2D>().enabled = false;
                                }
                            }
                            currentSelectedPosition = currentSelection[currentSelectionSelected].transform.position;
                            state = State.dragging;
                        }
                    }
                }
                break;
            case State.mousedownEmptyArea:
                Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Moving the pointer more than 0.2 world units from the press starts a pan.
                // dragOffset then becomes camera position minus press point, the form
                // draggingCamera expects. A release without moving clears the selection.
                if (Mathf.Abs(mouseWorldPosition.x - dragOffset.x) > 0.2f || Mathf.Abs(mouseWorldPosition.y - dragOffset.y) > 0.2f) {
                    state = State.draggingCamera;
                    dragOffset = currentSelectedPosition - dragOffset;
                } else {
                    if (Input.GetMouseButtonUp(0)) {
                        UnselectAll();
                        state = State.normal;
                    }
                }
                break;
            case State.dragging:
                // Objects follow the pointer with the grab offset applied only on y, so the
                // grabbed point keeps its height while x snaps to the grid.
                if (currentSelection.Count > 0) {
                    Vector3 screenWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    if (isActiveMultipleSelection) {
                        // Only the anchor follows the pointer; ExecuteMovement moves the others on
                        // release. Every object snaps to the column grid here, and an item that is
                        // not between columns is then pushed half a column right, to its column's
                        // centre.
                        currentSelection[currentSelectionSelected].transform.localPosition = GridSnapColumn(new Vector3(screenWorld.x, screenWorld.y - dragOffset.y, 0));
                        if (currentSelection[currentSelectionSelected].tag == "Item") {
                            if (!currentSelection[currentSelectionSelected].GetComponent<Item>().isBetweenColumns) {
                                //itemo movido a mano
                                currentSelection[currentSelectionSelected].transform.position -= Vector3.left * 0.52f;
                            }
                        }
                        // In multi-selection the release always goes through ExecuteMovement, even
                        // without horizontal movement, since that is where the other selected
                        // objects get the anchor's y shift.
                        if (Input.GetMouseButtonUp(0)) {
                            ExecuteMovement();
                            state = State.normal;
                            foreach (GameObject go in currentSelection) {
                                if (go.tag == "Column") {
                                    go.GetComponent<BoxCollider2D>().enabled = true;
                                }
                            }
                            ActionCompleted();
                        }
                    } else {
                        switch (currentSelection[0].tag) {
                            case "Column":
                                // A single column keeps its array slot unless its x changed, so
                                // moving it only up or down needs no reorder.
                                currentSelection[0].transform.position = GridSnapColumn(new Vector3(screenWorld.x, screenWorld.y - dragOffset.y, 0));
                                if (Input.GetMouseButtonUp(0)) {
                                    if (currentSelectedPosition.x != currentSelection[0].transform.position.x) {
                                        ExecuteMovement();
                                    }
                                    state = State.normal;
                                    foreach (GameObject go in currentSelection) {
                                        if (go.tag == "Column") {
                                            go.GetComponent<BoxCollider2D>().enabled = true;
                                        }
                                    }
                                    ActionCompleted();
                                }
                                break;
                            case "Item":
                                // Items snap in half-column steps of 0.52, so they can land on a
                                // boundary or at a column centre.
                                currentSelection[0].transform.localPosition = GridSnapItem(new Vector3(screenWorld.x, screenWorld.y - dragOffset.y, 0));
                                if (Input.GetMouseButtonUp(0)) {
                                    // x counts in half columns (0.52), rounded so that the float
                                    // error of the snapped x can't drop it a step. Half the count
                                    // gives the column index, and an even count means the item
                                    // sits on a boundary and not at a column centre.
                                    currentSelection[0].GetComponent<Item>().positionInColumns = Mathf.RoundToInt(currentSelection[0].transform.position.x / 0.52f) / 2;
                                    if (Mathf.RoundToInt(currentSelection[0].transform.position.x / 0.52f) % 2 == 0) {
                                        currentSelection[0].GetComponent<Item>().isBetweenColumns = true;
                                    } else {
                                        currentSelection[0].GetComponent<Item>().isBetweenColumns = false;
                                    }
                                    state = State.normal;
                                    ActionCompleted();
                                }
                                break;
                        }
                    }
                    // Holding the pointer in the outer 5% of the screen scrolls the camera toward
                    // that edge at 10 units per second through CameraRuntime.
                    if (Input.mousePosition.x / Screen.width > 0.95f) {
                        theMainCamera.GetComponent<CameraRuntime>().MoveToXPosition(theMainCamera.transform.position.x + 10f * Time.deltaTime);
                    }
                    if (Input.mousePosition.x / Screen.width < 0.05f) {
                        theMainCamera.GetComponent<CameraRuntime>().MoveToXPosition(theMainCamera.transform.position.x - 10f * Time.deltaTime);
                    }
                }
                break;
            case State.draggingCamera:
                if (Input.GetMouseButtonUp(0)) {
                    // On release the same position is computed once more. The distance the camera
                    // moved in this last frame, divided by the frame time, becomes the inertia
                    // velocity in dragOffset.x, with the sign of old position minus new.
                    float oldPos = theMainCamera.transform.position.x;
                    theMainCamera.transform.position = currentSelectedPosition;
                    float newCameraXPos = theMainCamera.transform.position.x - (theMainCamera.ScreenToWorldPoint(Input.mousePosition).x + dragOffset.x) + theMainCamera.transform.position.x;
                    if (newCameraXPos < cameraMinPosition) {
                        newCameraXPos = cameraMinPosition;
                    }
                    if (newCameraXPos > cameraMaxPosition) {
                        newCameraXPos = cameraMaxPosition;
                    }
                    theMainCamera.transform.position = new Vector3(newCameraXPos, theMainCamera.transform.position.y, theMainCamera.transform.position.z);
                    oldPos -= newCameraXPos;
                    dragOffset = new Vector3(oldPos / Time.deltaTime, 0, 0);
                    state = State.draggingCameraInertia;
                } else {
                    // The camera is put back at its position from the press before the pointer is
                    // converted, so earlier frames' moves do not affect the conversion. With
                    // dragOffset = start − press point, the result is start − (pointer − press
                    // point). For example, a camera at 8 with a press at world 10 and the pointer
                    // now at 11 gives camera 7, so the level follows the pointer.
                    theMainCamera.transform.position = currentSelectedPosition;
                    float newCameraXPos = theMainCamera.transform.position.x - (theMainCamera.ScreenToWorldPoint(Input.mousePosition).x + dragOffset.x) + theMainCamera.transform.position.x;
                    if (newCameraXPos < cameraMinPosition) {
                        newCameraXPos = cameraMinPosition;
                    }
                    if (newCameraXPos > cameraMaxPosition) {
                        newCameraXPos = cameraMaxPosition;
                    }
                    theMainCamera.transform.position = new Vector3(newCameraXPos, theMainCamera.transform.position.y, theMainCamera.transform.position.z);
                }
                break;
            case State.draggingCameraInertia:
                // A new press during inertia resumes panning from the current camera position.
                if (Input.GetMouseButtonDown(0)) {
                    state = State.draggingCamera;
                    currentSelectedPosition = theMainCamera.transform.position;
                    dragOffset = currentSelectedPosition - theMainCamera.ScreenToWorldPoint(Input.mousePosition);
                } else {
                    // The velocity loses 50 units/s every second toward zero, and the glide stops
                    // once it is within 0.1 of zero. For example, −10 units/s (camera moving
                    // right) ends after about 0.2 s. Reaching a camera bound also stops the glide.
                    if (dragOffset.x > 0) {
                        dragOffset += Vector3.left * 50f * Time.deltaTime;
                        if (dragOffset.x < 0.1f) {
                            state = State.normal;
                        }
                    } else {
                        dragOffset += Vector3.right * 50f * Time.deltaTime;
                        if (dragOffset.x > -0.1f) {
                            state = State.normal;
                        }
                    }
                    if (state == State.draggingCameraInertia) {
                        theMainCamera.transform.position -= dragOffset * Time.deltaTime;
                        if (theMainCamera.transform.position.x < cameraMinPosition) {
                            state = State.normal;
                            theMainCamera.transform.position = new Vector3(cameraMinPosition, theMainCamera.transform.position.y, theMainCamera.transform.position.z);
                        }
                        if (theMainCamera.transform.position.x > cameraMaxPosition) {
                            state = State.normal;
                            theMainCamera.transform.position = new Vector3(cameraMaxPosition, theMainCamera.transform.position.y, theMainCamera.transform.position.z);
                        }
                    }

                }
                break;
            case State.inactive:
                break;
            case State.addColumnMouseDown:
                // While the pointer is still over the UI, a release cancels the add by destroying
                // the hidden column. Once the pointer leaves the UI, the new column becomes the
                // only selection and follows the pointer in addColumn with its collider off.
                if (isPointerOverGameObject) {
                    if (Input.GetMouseButtonUp(0)) {
                        Unselect(columns[columnsLength - 1]);
                        state = State.normal;
                        Destroy(columns[columnsLength - 1]);
                        columnsLength--;
                    }
                } else {
                    UnselectAll();
                    Select(columns[columnsLength - 1]);
                    state = State.addColumn;
                    columns[columnsLength - 1].GetComponent<BoxCollider2D>().enabled = false;
                }
                break;
            case State.addColumn:
                // The column is hidden while over the UI and tracks the snapped pointer. A release
                // over the UI deletes it through OnBtnDelete, since it is the only selection; a
                // release elsewhere inserts it into the row.
                if (isPointerOverGameObject) {
                    columns[columnsLength - 1].SetActive(false);
                } else {
                    columns[columnsLength - 1].SetActive(true);
                }
                columns[columnsLength - 1].transform.localPosition = GridSnapColumn(theMainCamera.ScreenToWorldPoint(Input.mousePosition));
                if (Input.GetMouseButtonUp(0)) {
                    if (isPointerOverGameObject) {
                        OnBtnDelete();
                        state = State.normal;
                    } else {
                        columns[columnsLength - 1].GetComponent<BoxCollider2D>().enabled = true;
                        // ExecuteMovement treats the new last column as moved from its slot. For
                        // example, with 10 existing columns the new one is slot 10, and a drop at
                        // x 3.12 gives a shift of 3 − 10 = −7. It takes slot 3, and old columns 3
                        // to 9 move up one slot with their items.
                        ExecuteMovement();
                        state = State.normal;
                        ActionCompleted();
                    }
                }
                break;
            case State.addItemMouseDown:
                // Items follow the same flow: a release over the UI before the pointer leaves it
                // cancels through CancelItemAdd.
                if (isPointerOverGameObject) {
                    if (Input.GetMouseButtonUp(0)) {
                        CancelItemAdd();
                    }
                } else {
                    UnselectAll();
                    Select(items[itemsLength - 1]);
                    state = State.addItem;
                }
                break;
            case State.addItem:
                // The new item follows the pointer in half-column steps and is shown only off the
                // UI.
                GameObject addedItem = items[itemsLength - 1];
                if (isPointerOverGameObject) {
                    addedItem.SetActive(false);
                } else {
                    addedItem.SetActive(true);
                }
                addedItem.transform.localPosition = GridSnapItem(theMainCamera.ScreenToWorldPoint(Input.mousePosition));
                if (Input.GetMouseButtonUp(0)) {
                    if (isPointerOverGameObject) {
                        OnBtnDelete();
                        state = State.normal;
                    } else {
                        // Uses the same half-column rule as a dragged item's release.
                        addedItem.GetComponent<Item>().positionInColumns = Mathf.RoundToInt(addedItem.transform.position.x / 0.52f) / 2;
                        if (Mathf.RoundToInt(addedItem.transform.position.x / 0.52f) % 2 == 0) {
                            addedItem.GetComponent<Item>().isBetweenColumns = true;
                        } else {
                            addedItem.GetComponent<Item>().isBetweenColumns = false;
                        }
                        state = State.normal;
                        ActionCompleted();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Destroys the first indicator child and re-enables a column's collider, which a drag or add
    /// may have turned off. It then drops the object from the list; an object not in the list only
    /// loses its indicator.
    /// </summary>
    void Unselect(GameObject go) {
        for (int i = 0; i < go.transform.childCount; i++) {
            if (go.transform.GetChild(i).tag == "SelectionIndicator") {
                Destroy(go.transform.GetChild(i).gameObject);
                break;
            }
        }
        if (go.tag == "Column") {
            go.GetComponent<BoxCollider2D>().enabled = true;
        }
        currentSelection.Remove(go);
    }

    /// <summary>
    /// Adds an indicator child and appends the object to the selection without checking for an
    /// existing entry, so callers clear the selection or test Contains first. A column's box is
    /// gridSize × 7.68 with its centre moved half of each size right and down; an item gets a 1 × 1
    /// circle.
    /// </summary>
    void Select(GameObject go) {
        switch (go.tag) {
            case "Column":
                GameObject theSelector = Instantiate(prefabSelectionIndicator);
                theSelector.transform.SetParent(go.transform, false);
                RectTransform selectorTransform = theSelector.GetComponent<RectTransform>();
                selectorTransform.sizeDelta = new Vector2(GEditor.gridSize, 7.68f);
                selectorTransform.localPosition = new Vector3(0.52f, -3.84f, -1f);

                break;
            case "Item":
                theSelector = Instantiate(prefabSelectionIndicatorCircle);
                theSelector.transform.SetParent(go.transform, false);
                selectorTransform = theSelector.GetComponent<RectTransform>();
                selectorTransform.sizeDelta = new Vector2(1f, 1f);
                selectorTransform.localPosition = new Vector3(0f, 0f, -1f);
                break;

        }
        currentSelection.Add(go);
    }

    /// <summary>
    /// Removes the indicator from every selected object and empties the list.
    /// </summary>
    void UnselectAll() {
        for (int j = 0; j < currentSelection.Count; j++) {
            for (int i = 0; i < currentSelection[j].transform.childCount; i++) {
                if (currentSelection[j].transform.GetChild(i).tag == "SelectionIndicator") {
                    Destroy(currentSelection[j].transform.GetChild(i).gameObject);
                    break;
                }
            }
        }
        currentSelection.Clear();
    }

    /// <summary>
    /// Orders the selection by x, left to right, with a pairwise-swap sort, then finds the anchor
    /// again by reference so currentSelectionSelected still names the same object. ExecuteMovement
    /// and OnBtnGroup sort before relying on this order.
    /// </summary>
    public void SortCurrentSelection() {
        if (currentSelection.Count > 1) {
            GameObject lastSelected;
            // An out-of-range anchor index, such as −1, falls back to the first entry.
            if (currentSelectionSelected > 0 && currentSelectionSelected < currentSelection.Count) {
                lastSelected = currentSelection[currentSelectionSelected];
            } else {
                lastSelected = currentSelection[0];
            }
            GameObject temp;
            for (int i = 0; i < currentSelection.Count; i++) {
                for (int j = i + 1; j < currentSelection.Count; j++) {
                    if (currentSelection[j].transform.position.x < currentSelection[i].transform.position.x) {
                        temp = currentSelection[i];
                        currentSelection[i] = currentSelection[j];
                        currentSelection[j] = temp;
                    }
                }
            }
            currentSelectionSelected = currentSelection.IndexOf(lastSelected);
        }
    }

    /// <summary>
    /// Commits a move by rebuilding the column and item arrays. The anchor's shift in columns is
    /// applied to every selected object, and unselected columns fill the free slots in their old
    /// order. Items are moved along with their columns, gaps are closed, and
    /// RepositionColumnsAndItems turns the new indices into positions.
    /// </summary>
    void ExecuteMovement() {
        //Search diff on selected item from origin 
        int columnShift = 0;
        switch (currentSelection[currentSelectionSelected].tag) {
            case "Column":
                // For a column, the shift is its snapped column number minus its current index.
                // For example, a column at index 2 released at x 5.2 gives round(5.2 / 1.04) = 5,
                // so the shift is 3.
                columnShift = Mathf.RoundToInt(currentSelection[currentSelectionSelected].transform.position.x / gridSize) - FindColumnIndex(currentSelection[currentSelectionSelected]);
                break;
            case "Item":
                // For an item, x is truncated to a column number. For example, x 3.64, a column
                // centre after the half-column push, gives (int)3.5 = 3, and the shift is 3 minus
                // the stored positionInColumns.
                columnShift = (int)(currentSelection[currentSelectionSelected].transform.position.x / GEditor.gridSize);
                columnShift -= currentSelection[currentSelectionSelected].GetComponent<Item>().positionInColumns;
                break;
            default:
                break;
        }
        SortCurrentSelection();

        // The vertical shift is how far the anchor's y moved since the drag began. The other
        // selected objects get the same shift, clamped to 0 through twice the camera's
        // orthographic size.
        float yShift = currentSelection[currentSelectionSelected].transform.position.y - currentSelectedPosition.y;
        GameObject currentSelectedItem = currentSelection[currentSelectionSelected];
        // The scratch arrays are twice the capacity, so an index plus a shift of up to maxColumns
        // still fits.
        GameObject[] newColumns = new GameObject[maxColumns * 2];
        GameObject[] newItems = new GameObject[maxItems * 2];
        int newItemsLength = 0;
        int n;
        foreach (GameObject go in currentSelection) {
            //correccion del la posicion Y de los otros que no has sido arrastrados
            if (go != currentSelectedItem) {
                go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y + yShift, go.transform.position.z);
                if (go.transform.position.y < 0) {
                    go.transform.position = new Vector3(go.transform.position.x, 0, go.transform.position.z);
                }
                if (go.transform.position.y > Camera.main.orthographicSize * 2) {
                    go.transform.position = new Vector3(go.transform.position.x, Camera.main.orthographicSize * 2, go.transform.position.z);
                }
            }
            switch (go.tag) {
                case "Column":
                    //se calcula el movimiento
                    n = FindColumnIndex(go) + columnShift;
                    // A negative or taken target slot sends the column to the first free slot
                    // instead, so two selected columns never share a slot.
                    if (n < 0 || newColumns[n] != null) {
                        //hacer hueco en la arrays, el pueso seleccionado esta ocupado
                        for (int i = 0; i < newColumns.Length; i++) {
                            if (newColumns[i] == null) {
                                newColumns[i] = go;
                                break;
                            }
                        }
                    } else {
                        newColumns[n] = go;
                    }
                    break;
                case "Item":
                    // A negative column index is clamped to 0. Each selected item leaves items and
                    // is collected in newItems with its new index.
                    n = go.GetComponent<Item>().positionInColumns + columnShift;
                    if (n < 0) {
                        go.GetComponent<Item>().positionInColumns = 0;
                        items[FindItemIndex(go)] = null;
                        newItems[newItemsLength] = go;
                        newItemsLength++;
                    } else {
                        go.GetComponent<Item>().positionInColumns = n;
                        items[FindItemIndex(go)] = null;
                        newItems[newItemsLength] = go;
                        newItemsLength++;
                    }
                    break;
                default:
                    break;
            }
        }
        // Unselected columns keep their relative order and take the lowest free slots below
        // columnsLength. Their items are retargeted to the new slot and moved into newItems once,
        // so no item is shifted twice.
        for (int i = 0; i < columnsLength; i++) {
            //Si en new columns no se encuentra ciertas columnas, se de de mover los elementos seleccionados y asi abrir huecos donde rellenar
            if (!currentSelection.Contains(columns[i])) {
                for (int j = 0; j < columnsLength; j++) {
                    if (newColumns[j] == null) {
                        newColumns[j] = columns[i];
                        for (int k = 0; k < itemsLength; k++) {
                            if (items[k] != null) {
                                if (items[k].GetComponent<Item>().positionInColumns == i) {
                                    newItems[newItemsLength] = items[k];
                                    newItems[newItemsLength].GetComponent<Item>().positionInColumns = j;
                                    newItemsLength++;
                                    items[k] = null;
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }
        //comprobar que los items k pasan, ests esta en alguna columna
        for (int i = 0; i < itemsLength; i++) {
            // Leftover items, which sat on none of the unselected columns, keep their
            // positionInColumns unchanged.
            if (items[i] != null) {
                newItems[newItemsLength] = items[i];
                items[i] = null;
                newItemsLength++;
            }
        }

        // newItemsLength equals itemsLength here, because every item was moved into newItems
        // exactly once.
        for (int i = 0; i < newItemsLength; i++) {
            items[i] = newItems[i];
        }

        // Closes the gaps left by collisions or by shifts into empty slots. Each empty slot below
        // columnsLength pulls down the next column, and MoveItemsToColumn points that column's
        // items at the new index. For example, moving the first of 4 columns to slot 5 gives slots
        // 0–2 to the others and leaves slot 3 empty; slot 3 then pulls the moved column down from
        // 5, so it ends last.
        for (int i = 0; i < columnsLength; i++) {
            if (newColumns[i] == null) {
                for (int j = i + 1; j < newColumns.Length; j++) {
                    if (newColumns[j] != null) {
                        newColumns[i] = newColumns[j];
                        newColumns[j] = null;
                        MoveItemsToColumn(j, i);
                        break;
                    }
                }
            }
        }

        // columns is replaced with a fresh array of maxColumns slots, copied from the front of the
        // scratch array.
        columns = new GameObject[maxColumns];
        for (int i = 0; i < GEditor.maxColumns; i++) {
            columns[i] = newColumns[i];
        }

        RepositionColumnsAndItems();
        // The camera recentres on the anchor when the anchor ended more than three column widths,
        // 3.12, away.
        if (Mathf.Abs(Camera.main.transform.position.x - currentSelection[currentSelectionSelected].transform.position.x) > 3.12f) {
            theMainCamera.GetComponent<CameraRuntime>().MoveToXPosition(currentSelection[currentSelectionSelected].transform.position.x);
        }
    }

    void MoveUnselectedItemsToColumn(int from, int to) {
        for (int i = 0; i < itemsLength; i++) {
            if (items[i] != null) {
                if (items[i].GetComponent<Item>().positionInColumns == from) {
                    if (currentSelection.Contains(items[i])) {

                    } else {
                        items[i].GetComponent<Item>().positionInColumns = to;
                        Debug.Log("ItemMovefrom " + i + " to " + to);
                    }
                }
            }
        }
        Debug.Break();
    }

    /// <summary>
    /// Retargets every item whose positionInColumns equals from. It runs after a column moves from
    /// slot from to slot to, so the column's items follow it.
    /// </summary>
    void MoveItemsToColumn(int from, int to) {
        for (int i = 0; i < itemsLength; i++) {
            if (items[i] != null) {
                if (items[i].GetComponent<Item>().positionInColumns == from) {
                    items[i].GetComponent<Item>().positionInColumns = to;
                }
            }
        }
    }

    /// <summary>
    /// Changes only the selected columns; items in the selection are skipped.
    /// </summary>
    public void ChangeColumnTexture(int textureIndex, int spriteIndex) {
        foreach (GameObject go in currentSelection) {
            if (go.tag == "Column") {
                go.GetComponent<Column>().SetTexture(textureIndex, spriteIndex);
            }
        }
        ActionCompleted();
    }

    /// <summary>
    /// Removes the hidden item that UpdateOnBtnDownItemSelector added when the press ends over the UI.
    /// </summary>
    void CancelItemAdd() {
        Unselect(items[itemsLength - 1]);
        state = State.normal;
        Destroy(items[itemsLength - 1]);
        itemsLength--;
        items[itemsLength] = null;
    }

    public void ChangeItemType(Item.Types type) {
        // The click ends the press that added a hidden item, so the add is cancelled before the undo step.
        if (state == State.addItemMouseDown) {
            CancelItemAdd();
        }
        foreach (GameObject go in currentSelection) {
            if (go.tag == "Item") {
                go.GetComponent<Item>().SetItemType(type);
            }
        }
        ActionCompleted();
    }

    public void ChangeDecorationTexture(int textureIndex, int spriteIndex) {

    }

    /// <summary>
    /// Searches only the filled range, so stale slots past columnsLength are never matched. Returns
    /// −1 when the column is absent.
    /// </summary>
    public int FindColumnIndex(GameObject column) {
        for (int i = 0; i < columnsLength; i++) {
            if (columns[i] == column) {
                return i;
            }
        }
        return -1;
    }

    int FindDecorationIndex(GameObject decoration) {
        for (int i = 0; i < decorationsLength; i++) {
            if (decorations[i] == decoration) {
                return i;
            }
        }
        return -1;
    }

    public int FindItemIndex(GameObject item) {
        for (int i = 0; i < itemsLength; i++) {
            if (items[i] == item) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the index of the first other column whose collider touches the given column's
    /// collider, or −1.
    /// </summary>
    int FindFirstCollidingColumn(GameObject column) {
        for (int i = 0; i < columnsLength; i++) {
            if (column.GetComponent<BoxCollider2D>().IsTouching(columns[i].GetComponent<BoxCollider2D>())) {
                if (columns[i] == column) {
                    continue;
                } else {
                    return i;
                }
            }
        }
        return -1;
    }
    #endregion

    #region Generic editor buttons

    /// <summary>
    /// Switches from editing to play. It closes open panels through their toggles so the button
    /// tints reset, and clears the selection. It then saves a temporary copy of the level, sets up
    /// the camera, background, hero and HUD, and resets the timer. It does nothing but log unless
    /// there are more than 16 columns.
    /// </summary>
    public void OnBtnPlay () {
        if (columnsLength > 16) {
            if (uiGridGO.activeSelf) {
                OnBtnGrid();
            }
            if (uiLevelConfig.activeSelf) {
                OnBtnConfigLevel();
            }
            if (uiArtSelector.activeSelf) {
                OnBtnArtSelector();
            }
            UnselectAll();
            itemsContainer.transform.localPosition = new Vector3(0, 0, 1);
            // The temporary copy is saved before the hero item is destroyed below. OnBtnStop calls
            // TempLoad.
            uiFileManager.GetComponent<FileManager>().TempSave();
            theMainCamera.GetComponent<CameraRuntime>().velocity = levelSpeed;
            state = State.play;
            uiStopButton.SetActive(true);
            uiMenuBar.SetActive(false);
            theMainCamera.transform.position = CameraRuntime.initialPosition;
            backgroundContainer.GetComponent<Background>().ChangeBackgroundByName(backgroundName);
            theMainCamera.GetComponent<CameraRuntime>().state = CameraRuntime.State.Start;

            hero.transform.position = Vector3.zero;
            // The first Hero item sets the start point. The hero goes to that item's column x plus
            // 0.5, moved back 0.52 when the item is between columns, at the first column's y plus
            // 0.81. The item itself is then destroyed.
            foreach (GameObject go in items){
                if (go != null) {
                    if (go.GetComponent<Item>().type == Item.Types.Hero) {
                        hero.transform.position = new Vector3(columns[go.GetComponent<Item>().positionInColumns].transform.position.x + 0.5f, columns[0].transform.position.y + 0.81f, -1f);
                        if (go.GetComponent<Item>().isBetweenColumns) {
                            hero.transform.position += Vector3.left * 0.52f;
                        }
                        Destroy(go);
                        break;
                    }
                }
            }
            // With no Hero item, x stays at the 0 set above, so the hero starts on the first
            // column.
            if (hero.transform.position.x == 0) {
                hero.transform.position = new Vector3(columns[0].transform.position.x + 0.5f, columns[0].transform.position.y + 0.81f, -1f);
            }
            hero.SetActive(true);
            hero.GetComponent<HeroScript>().state = HeroScript.State.Walking;
            hero.GetComponent<HeroScript>().SetVelocity(levelSpeed);
            hUD.SetActive(true);
            hero.GetComponent<HeroScript>().collectedCoins = 0;
            HUD.self.coinsCounter.text = "0";
            hero.GetComponent<HeroScript>().collectedFireOfGod = 0;
            HUD.self.fireOfGodCounter.text = "0";
            HUD.self.progressBarPoint.GetComponent<Image>().sprite = HUD.self.progressBarPointDefaultSprite;
            chronoMeter = 0;
        } else {
            Debug.LogWarning("Level has less than 20 columns and can't be played.");
        }
    }

    /// <summary>
    /// Undoes the switch to play. It parks the hero at x −10 and hides it, brings back the menus,
    /// reloads the temporary copy and returns to normal editing.
    /// </summary>
    public void OnBtnStop() {
        itemsContainer.transform.localPosition = new Vector3(0, 0, -1);
        hero.GetComponent<HeroScript>().state = HeroScript.State.Stop;
        hero.transform.position = new Vector3(-10f, 0f, -1f);
        theMainCamera.GetComponent<CameraRuntime>().state = CameraRuntime.State.Start;
        uiStopButton.SetActive(false);
        uiMenuBar.SetActive(true);
        hero.SetActive(false);
        uiFileManager.GetComponent<FileManager>().TempLoad();
        hUD.SetActive(false);
        state = State.normal;
    }

    public void OnBtnUndo() {
        uiFileManager.GetComponent<FileManager>().Undo();
    }

    /// <summary>
    /// Hands control to the file manager: editing input stops, because the state becomes inactive,
    /// and the selection is cleared.
    /// </summary>
    public void OnBtnSaveLoad() {
        state = State.inactive;
        SetActive(false);
        uiFileManager.transform.parent.gameObject.SetActive(true);
        UnselectAll();
    }

    /// <summary>
    /// Appends a new object at the end of its array and grows the length. When the array is full it
    /// does nothing, so callers that take the last slot as the new object check for room first.
    /// Columns are placed at index × gridSize, items start at the container origin, and decorations
    /// get a BoxCollider2D.
    /// </summary>
    public void Add(Editing type) {
        switch (type) {
            case Editing.columns:
                if (columnsLength < columns.Length) {
                    columns[columnsLength] = Instantiate(prefabColumn);
                    columns[columnsLength].transform.SetParent(columnsContainer.transform);
                    columns[columnsLength].transform.localPosition = Vector3.right * GEditor.gridSize * columnsLength;
                    columns[columnsLength].name = "Column";
                    columnsLength++;
                }
                break;
            case Editing.decoration:
                if (decorationsLength < decorations.Length) {
                    decorations[decorationsLength] = Instantiate(prefabDecoration);
                    decorations[decorationsLength].AddComponent<BoxCollider2D>();
                    decorations[decorationsLength].name = "Decoration";
                    decorations[decorationsLength].transform.SetParent(decorationsContainer.transform);
                    decorationsLength++;
                }
                break;
            case Editing.items:
                if (itemsLength < items.Length) {
                    items[itemsLength] = Instantiate(prefabItem);
                    items[itemsLength].transform.SetParent(itemsContainer.transform);
                    items[itemsLength].transform.localPosition = Vector3.zero;
                    items[itemsLength].name = "Item";
                    itemsLength++;
                }
                break;
        }
    }
    #endregion

    #region Conifg floating buttons
    /// <summary>
    /// Opening the level settings pauses editing input by going inactive, and closing them returns
    /// to normal. The tint goes on UIBtnSpeed.
    /// </summary>
    public void OnBtnConfigLevel() {
        if (uiLevelConfig.activeSelf) {
            state = State.normal;
            uiLevelConfig.SetActive(false);
            UIBtnSpeed.GetComponent<Image>().color = switchOffColor;
        } else {
            state = State.inactive;
            uiLevelConfig.SetActive(true);
            UIBtnSpeed.GetComponent<Image>().color = switchOnColor;
        }
    }

    public void OnBtnGrid() {
        if (uiGridGO.activeSelf) {
            uiGridGO.SetActive(false);
            UIBtnGrid.GetComponent<Image>().color = switchOffColor;
        } else {
            uiGridGO.SetActive(true);
            UIBtnGrid.GetComponent<Image>().color = switchOnColor;
        }
    }

    /// <summary>
    /// The selection is cleared on every switch, so a selection made in one mode never carries into
    /// the other.
    /// </summary>
    public void OnBtnMultipleSelection() {
        if (isActiveMultipleSelection) {
            isActiveMultipleSelection = false;
            UIBtnMultipleSelection.GetComponent<Image>().color = switchOffColor;
            UnselectAll();
        } else {
            isActiveMultipleSelection = true;
            UIBtnMultipleSelection.GetComponent<Image>().color = switchOnColor;
            UnselectAll();
        }
    }

    public void OnBtnArtSelector() {
        if (uiArtSelector.activeSelf) {
            uiArtSelector.SetActive(false);
            UIBtnArtSelector.GetComponent<Image>().color = switchOffColor;
        } else {
            uiArtSelector.SetActive(true);
            UIBtnArtSelector.GetComponent<Image>().color = switchOnColor;
        }
    }

    /// <summary>
    /// Closing always works; opening works only while editing columns.
    /// </summary>
    public void OnBtnColumnsGenerator() {
        if (uiColumnsGenerator.activeSelf) {
            uiColumnsGenerator.SetActive(false);
            UIBtnColumnGenerator.GetComponent<Image>().color = switchOffColor;
        } else {
            if (currentEditing == Editing.columns) {
                uiColumnsGenerator.SetActive(true);
                UIBtnColumnGenerator.GetComponent<Image>().color = switchOnColor;
            }
        }
    }
    /// <summary>
    /// Restyles a run of columns as one group. The selection must hold two or more columns, each
    /// with sprite index 11, whose indices are consecutive after sorting by x. Otherwise nothing
    /// changes and no undo step is recorded.
    /// </summary>
    public void OnBtnGroup() {
        if (currentSelection.Count > 1) { //solo si hay mas de dos columnas
            SortCurrentSelection();
            bool correctGroupSelection = true;
            int firstColumnIndex = FindColumnIndex(currentSelection[0]);
            for (int i = 0; i < currentSelection.Count; i++) {
                if (currentSelection[i].tag != "Column") { //solo si son todas columnas
                    Debug.Log("[GEditor] Sólo de pueden agrupar columnas!");
                    correctGroupSelection = false;
                } else if (currentSelection[i].GetComponent<Column>().GetTextureSpriteIndex() != 11) { //que sean todas del tipo 11
                    correctGroupSelection = false;
                }
                if (FindColumnIndex(currentSelection[i]) != i + firstColumnIndex) { //que estén seguidas
                    correctGroupSelection = false;
                }
            }

            if (correctGroupSelection) {
                //si la altura es diferente se modifica y se ponen a la misma altura
                float height = 100f;
                foreach (GameObject column in currentSelection) {
                    if (column.transform.position.y < height) {
                        height = column.transform.position.y;
                    }
                }
                foreach (GameObject column in currentSelection) {
                    column.transform.position = new Vector3(column.transform.position.x, height, column.transform.position.z);
                }

                // Sprites come from the first column's texture file: 7 on the first column, 9 on
                // the last, and the middle ones cycle through 5, 4 and 2.
                int textureFileIndex = currentSelection[0].GetComponent<Column>().GetTextureFileIndex();
                currentSelection[0].GetComponent<Column>().SetTexture(textureFileIndex, 7);
                currentSelection[currentSelection.Count - 1].GetComponent<Column>().SetTexture(textureFileIndex, 9);
                //aqui se ponen las columnas del medio que van alternando su dibujo para que no se note demasiado la repetición de textura.
                int middleType = 0;
                for (int i = 1; i < currentSelection.Count - 1; i++) {
                    switch (middleType) {
                        case 0:
                            currentSelection[i].GetComponent<Column>().SetTexture(textureFileIndex, 5);
                            break;
                        case 1:
                            currentSelection[i].GetComponent<Column>().SetTexture(textureFileIndex, 4);
                            break;
                        case 2:
                            currentSelection[i].GetComponent<Column>().SetTexture(textureFileIndex, 2);
                            break;
                    }
                    middleType++;
                    if (middleType > 2) {
                        middleType = 0;
                    }
                }

                // With 4 columns, the middle ones get 5 and 4, so the second to last is 4 and
                // becomes 5. With 5 columns, the middle ones get 5, 4 and 2, and nothing changes.
                if (currentSelection.Count > 3 && currentSelection[currentSelection.Count - 2].GetComponent<Column>().GetTextureSpriteIndex() == 4) {
                    //sólo si la anterior a la última es una del tipo 4(esquinas)
                    currentSelection[currentSelection.Count - 2].GetComponent<Column>().SetTexture(textureFileIndex, 5);
                }
                ActionCompleted();
            }
        }
    }

    public void OnBtnSpeed() {
    }
    #endregion


    #region Advance editor buttons
    /// <summary>
    /// Deletes every selected column and item. Their slots are nulled and each array is compacted
    /// left in order. The lengths then shrink by the counts, the objects are destroyed and
    /// positions are recomputed.
    /// </summary>
    public void OnBtnDelete() {
        int deletedColumns = 0;
        int deletedItems = 0;
        foreach (GameObject go in currentSelection) {
            switch (go.tag) {
                case "Column":
                    deletedColumns++;
                    columns[FindColumnIndex(go)] = null;
                    break;
                case "Item":
                    deletedItems++;
                    Debug.Log("il="+ itemsLength + "Item index=" + FindItemIndex(go));
                    items[FindItemIndex(go)] = null;
                    break;
                default:
                    break;
            }
        }
        //arreglar items
        for (int i = 0; i < itemsLength; i++) {
            if (items[i] == null) {
                for (int j = i + 1; j < itemsLength; j++) {
                    if (items[j] != null) {
                        items[i] = items[j];
                        items[j] = null;
                        break;
                    }
                }
            }
        }
        itemsLength -= deletedItems;

        //arreglar columnas

        for (int i = 0; i < columnsLength; i++) {
            if (columns[i] == null) {
                for (int j = i + 1; j < columnsLength; j++) {
                    if (columns[j] != null) {
                        columns[i] = columns[j];
                        columns[j] = null;
                        MoveItemsToColumn(j, i);
                        break;
                    }
                }
            }
        }
        columnsLength -= deletedColumns;

        foreach (GameObject go in currentSelection) {
            Destroy(go);
        }
        currentSelection.Clear();
        RepositionColumnsAndItems();
        ActionCompleted();
    }

    /// <summary>
    /// Duplicates the selection and inserts the copies right after it. dir, the span of the
    /// selected column indices, is the offset: the copies land at index + dir, and unselected
    /// columns fill the remaining slots in order. It does nothing when the copies would exceed
    /// either capacity.
    /// </summary>
    public void OnBtnDuplicate() {
        if (currentSelection.Count > 0) {
            int colCount = 0;
            int itemCount = 0;

            foreach (GameObject go in currentSelection) {
                switch (go.tag) {
                    case "Column":
                        colCount++;
                        break;
                    case "Item":
                        itemCount++;
                        break;
                    default:
                        break;
                }
            }
            if (columnsLength + colCount <= maxColumns && itemsLength + itemCount <= maxItems) {
                List<GameObject> newCurrentSelection = new List<GameObject>();
                GameObject[] newColumns = new GameObject[maxColumns * 2];
                GameObject[] newItems = new GameObject[maxItems * 2];
                int newItemsLength = 0;
                int n = 0; //para cualquier cosa
                // cursorMin starts at the last index and cursorMax at 0, so the first selected
                // object narrows both.
                int cursorMin = columnsLength - 1;
                int cursorMax = 0;
                foreach (GameObject go in currentSelection) {
                    switch (go.tag) {
                        case "Column":
                            n = FindColumnIndex(go);
                            newColumns[n] = go;
                            break;
                        case "Item":
                            n = go.GetComponent<Item>().positionInColumns;
                            newItems[newItemsLength] = go;
                            newItemsLength++;
                            break;
                        default:
                            break;
                    }
                    if (n > cursorMax) {
                        cursorMax = n;
                    }
                    if (n < cursorMin) {
                        cursorMin = n;
                    }
                }
                //comprobar paque parte de la direccion
                int dir = cursorMax - cursorMin + 1;
                theMainCamera.transform.position = theMainCamera.transform.position + Vector3.right * dir * GEditor.gridSize;

                //se re4alitza una copia de las otras columnas desplazadas a la direción del cursor de raton
                foreach (GameObject go in currentSelection) {
                    switch (go.tag) {
                        case "Column":
                            n = FindColumnIndex(go);
                            columns[n] = null;
                            // Instantiate also copies the indicator child, so the copy is
                            // unselected at once and reselected at the end along with the other
                            // copies.
                            GameObject newGO = Instantiate(go);
                            Unselect(newGO);
                            newGO.GetComponent<Column>().SetTexture(go.GetComponent<Column>().GetTextureFileIndex(), go.GetComponent<Column>().GetTextureSpriteIndex());

                            newColumns[dir + n] = newGO;
                            newGO.name = "Column";
                            newGO.transform.SetParent(columnsContainer.transform, true);
                            newCurrentSelection.Add(newGO);

                            break;
                        case "Item":
                            n = go.GetComponent<Item>().positionInColumns;
                            newItems[newItemsLength] = Instantiate(go);
                            Unselect(newItems[newItemsLength]);
                            newItems[newItemsLength].GetComponent<Item>().SetItemType(go.GetComponent<Item>().type);
                            newItems[newItemsLength].transform.SetParent(itemsContainer.transform, true);
                            newItems[newItemsLength].GetComponent<Item>().positionInColumns = n + dir;
                            items[FindItemIndex(go)] = null;
                            newCurrentSelection.Add(newItems[newItemsLength]);
                            newItemsLength++;
                            break;
                        default:
                            break;
                    }
                }
                // Unselected columns take the lowest free slots around the reserved ones, and
                // their items are retargeted and moved into newItems.
                for (int i = 0; i < columnsLength; i++) {
                    if (columns[i] != null) {
                        for (int j = 0; j < newColumns.Length; j++) {
                            if (newColumns[j] == null) {
                                newColumns[j] = columns[i];
                                for (int k = 0; k < itemsLength; k++) {
                                    if (items[k] != null) {
                                        if (items[k].GetComponent<Item>().positionInColumns == i) {
                                            newItems[newItemsLength] = items[k];
                                            items[k] = null;
                                            newItems[newItemsLength].GetComponent<Item>().positionInColumns = j;
                                            newItemsLength++;
                                        }
                                    }
                                }
                                break;
                            }
                        }

                    }

                }

                //se comprueban los items que no han pasado ... posiblemente todos han pasado
                for (int i = 0; i < itemsLength; i++) {
                    if (items[i] != null) {
                        newItems[newItemsLength] = items[i];
                        items[i] = null;
                        newItemsLength++;
                    }
                }

                //posibles huecos debidos a los cursores
                for (int i = 0; i < newColumns.Length; i++) {
                    if (newColumns[i] == null) {
                        for (int j = i + 1; j < newColumns.Length; j++) {
                            if (newColumns[j] != null) {
                                newColumns[i] = newColumns[j];
                                newColumns[j] = null;
                                for (int k = 0; k < newItemsLength; k++) {
                                    if (newItems[k].GetComponent<Item>().positionInColumns == j) {
                                        newItems[k].GetComponent<Item>().positionInColumns = i;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                // The lengths grow by the number of copies. Any slot still null in the used range
                // is logged.
                columnsLength += colCount;
                itemsLength += itemCount;

                for (int i = 0; i < columnsLength; i++) {
                    columns[i] = newColumns[i];
                    if (newColumns[i] == null) {
                        Debug.LogError("ncol " + i + " null");
                    }
                }
                for (int i = 0; i < itemsLength; i++) {
                    items[i] = newItems[i];
                    if (newItems[i] == null) {
                        Debug.LogError("nit " + i + " null");
                    }
                }
                RepositionColumnsAndItems();
                UnselectAll();
                foreach (GameObject go in newCurrentSelection) {
                    Select(go);
                }
            } else {
                Debug.LogWarning("Not enough space on the level to duplicate that number of columns/items");
            }
            // An undo step is recorded even when there was no room.
            ActionCompleted();
        }
    }
    #endregion

    /// <summary>
    /// Searches by reference from the end of the whole array, null slots included.
    /// </summary>
    bool GameObjectArrayContains(GameObject[] array, GameObject go) {
        for (int i = array.Length - 1; i >= 0; i--) {
            if (array[i] == go) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Turns indices back into positions. Column i goes to x = i × 1.04. An item goes to its
    /// column's x when it is between columns, or 0.52 further right at the column centre; for
    /// example, positionInColumns 3 gives 3.12 or 3.64. y and z are kept.
    /// </summary>
    public void RepositionColumnsAndItems () {
        for (int i = 0; i < columnsLength; i++) {
            columns[i].transform.position = new Vector3(i * GEditor.gridSize, columns[i].transform.position.y,columns[i].transform.position.z);
        }
        for (int i = 0; i < itemsLength; i++) {
            if (items[i].GetComponent<Item>().isBetweenColumns) {
                items[i].transform.position = new Vector3(items[i].GetComponent<Item>().positionInColumns * GEditor.gridSize, items[i].transform.position.y, items[i].transform.position.z);
            } else {
                items[i].transform.position = new Vector3(items[i].GetComponent<Item>().positionInColumns * GEditor.gridSize + 0.52f, items[i].transform.position.y, items[i].transform.position.z);
            }
        }
    }

    void HideAllBars () {
        uiLeftMenu.SetActive(false);
    }

    /// <summary>
    /// Only switches Update between normal and inactive; the GameObject's active flag is not
    /// changed.
    /// </summary>
    public void SetActive (bool active) {
        if (active) {
            state = State.normal;
        } else {
            state = State.inactive;
        }
    }

    /// <summary>
    /// Snaps x down to a multiple of gridSize and y to a multiple of 0.065, and sets z to 0. C# %
    /// keeps the sign of x, so negative values snap toward zero: 3.5 becomes 3.12 and −0.5 becomes
    /// 0.
    /// </summary>
    public Vector3 GridSnapColumn(Vector3 input) {
        return new Vector3(input.x - (input.x % GEditor.gridSize), input.y - input.y % (0.065f), 0);
    }

    /// <summary>
    /// Works like GridSnapColumn with the 0.52 half-column step: 1.3 becomes 1.04 and 1.6 becomes
    /// 1.56.
    /// </summary>
    public Vector3 GridSnapItem (Vector3 input) {
        return new Vector3(input.x - (input.x % 0.52f), input.y - input.y % (0.065f), 0);
    }

    /// <summary>
    /// Recorded edits pass through here. The array invariant is checked, which only logs, and
    /// FileManager.NewUndo stores an undo step.
    /// </summary>
    public void ActionCompleted() {
        IntegrityCheckArraysColumnsItems();
        uiFileManager.GetComponent<FileManager>().NewUndo();
    }
}
