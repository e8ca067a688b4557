/*
 * Loads a set of layered backgrounds from a binary config, either a Resources text asset or a
 * downloaded file, builds the selected one as child GameObjects, and moves its column layers with
 * the camera each frame. Start or UseDownloadedBackgrounds fills the backgrounds array through
 * Load and selects the last entry. The Change and Random methods pick an index and call
 * GenerateBackground, which first tears down the previous layers through DestroyBackgroundLayers.
 * Each layer keeps a reference to the GameObject it built, and Update, Freeze, Unfreeze and
 * DestroyBackgroundLayers all work through that reference. Freeze and Unfreeze pause and resume
 * the water layers' scrolling through their named children.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Built layers become children of this component's transform. In edit mode DestroyBackgroundLayers
/// removes every child of this transform, so any other object parented here is removed as well.
/// </summary>
public class Background : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the instance that woke most recently. If a scene has more than one
    /// Background, the last one to wake wins.
    /// </summary>
    public static Background self;
    /// <summary>
    /// Resources path, without extension, of the TextAsset that Load reads when downloaded
    /// backgrounds are not requested.
    /// </summary>
    public static string backgroundConfigLocation = "backgrounds/backgroundConfig";
    /// <summary>
    /// A pool of 200 slots allocated by Start and UseDownloadedBackgrounds. Load fills only the
    /// first backgroundsLength entries, starting at slot 0.
    /// </summary>
    public BackgroundSaveStruct[] backgrounds;
    /// <summary>
    /// Number of filled slots in backgrounds. It bounds the name search and the random pick.
    /// </summary>
    public int backgroundsLength;
    /// <summary>
    /// Index into backgrounds of the background on screen, or -1 for none. Update and
    /// DestroyBackgroundLayers skip their layer work while it is -1, and GenerateBackground builds
    /// nothing.
    /// </summary>
    public int currentBackground = -1;
    /// <summary>
    /// Cached at initialisation. Update reads its x position every frame to place column layers.
    /// </summary>
    Camera theMainCamera;
    GameObject[] goLayers;
    /// <summary>
    /// Guards Start so that the pool is allocated and loaded only once. ForceStart clears it to
    /// force a reload.
    /// </summary>
    bool inited;

    /****************************************************************/

    public void Awake() {
        // Unity runs Awake before any Start, so self is already assigned when other components'
        // Start methods run.
        self = this;
    }

    public void Start() {

        // Unity's own Start call and the guarded calls from the Change methods share this flag, so
        // the config is loaded only once.
        if (!inited) {
            // A fresh array discards any entries loaded earlier, together with their layer
            // GameObject references.
            backgrounds = new BackgroundSaveStruct[200];
            backgroundsLength = 0;

            Load();

            // If nothing was loaded, backgroundsLength is 0 and this yields -1, meaning none is
            // selected. No layers are built here; only GenerateBackground creates GameObjects.
            currentBackground = backgroundsLength - 1; //ultimo elemento del array

            theMainCamera = Camera.main;

            inited = true;
        }
    }

    /// <summary>
    /// Switches to the background set stored in the downloaded expansion folder and selects its
    /// last entry without building it.
    /// </summary>
    public void UseDownloadedBackgrounds() {
        // Must run before the array is replaced, because it finds the built layers through the old
        // backgrounds[currentBackground].
        DestroyBackgroundLayers();
        backgrounds = new BackgroundSaveStruct[200];
        backgroundsLength = 0;

        // Reads backgroundConfig.bytes from GameUpdater.LUCKYMAN_EXPANSION_PATH. If the file is
        // missing, the FileStream constructor throws and the method stops with an empty pool and
        // inited unchanged.
        Load(useDownloaded: true);

        currentBackground = backgroundsLength - 1; //ultimo elemento del array

        theMainCamera = Camera.main;

        // Setting the flag here stops a later Start call from replacing the downloaded set with
        // the built-in one.
        inited = true;
    }

    /// <summary>
    /// Rebuilds the built-in set: clears the current layers, drops the guard and reruns Start.
    /// Start reloads from Resources and selects the last entry without generating it.
    /// </summary>
    public void ForceStart() {
        DestroyBackgroundLayers();
        inited = false;
        Start();
    }

    public void OnDestroy() {
    }

    /// <summary>
    /// Per-frame positioning of the selected background's layers. Fixed, Scroll and Water cases do
    /// nothing here, and Sticker has no case. Layers whose GameObject was never built or was
    /// destroyed are skipped.
    /// </summary>
    void Update () {
        if (currentBackground > -1) {
            float camPositionX = theMainCamera.transform.position.x;
            BackgroundSaveStruct actualBackgroundSaveStruct = backgrounds[currentBackground];
            float auxiliar;
            for (int i = 0; i < actualBackgroundSaveStruct.layers.Length; i++) {

                if (actualBackgroundSaveStruct.layers[i].gameObject != null) {
                    switch (actualBackgroundSaveStruct.layers[i].tipo) {
                        case BackgroundSaveStruct.BackgroundLayer.Type.Fixed:

                            break;
                        case BackgroundSaveStruct.BackgroundLayer.Type.Scroll:

                            break;
                        case BackgroundSaveStruct.BackgroundLayer.Type.Column:
                            // The remainder of camera x within a period of spacing * 2 / velocity.
                            // Example: spacing 5.11 and velocity 0.5 give a period of 20.44, so
                            // camera x 30 gives auxiliar 9.56.
                            auxiliar = camPositionX % (actualBackgroundSaveStruct.layers[i].columnLayer.spacing * 2f * (1 / actualBackgroundSaveStruct.layers[i].columnLayer.velocity));

                            // Simplifies to camX - auxiliar * velocity - 5.6. With the numbers
                            // above: 30 - 9.56 * 0.5 - 5.6 = 19.62. Within a period the group
                            // moves at (1 - velocity) of camera speed. When auxiliar wraps to 0,
                            // the group jumps forward by period * velocity, which is exactly two
                            // spacings.
                            actualBackgroundSaveStruct.layers[i].gameObject.transform.position = new Vector3(
                                camPositionX - auxiliar + auxiliar * (1 - actualBackgroundSaveStruct.layers[i].columnLayer.velocity) - 5.6f,
                                actualBackgroundSaveStruct.layers[i].gameObject.transform.position.y,
                                actualBackgroundSaveStruct.layers[i].gameObject.transform.position.z);
                           
                            break;
                        case BackgroundSaveStruct.BackgroundLayer.Type.Water:

                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selects a background by its stored name and builds it. If the component was not initialised,
    /// it loads first; otherwise it destroys the current layers before the index changes.
    /// </summary>
    public void ChangeBackgroundByName(string name) {

        if (!inited)
            Start();
        else
            DestroyBackgroundLayers();

        // Reset first, so a name with no match leaves -1 and GenerateBackground builds nothing.
        currentBackground = -1;

        // The loop does not stop at a match, so when names are duplicated the last matching entry
        // is chosen.
        for (int i = 0; i < backgroundsLength; i++) {
            if (backgrounds[i].backgroundName == name)
                currentBackground = i;
        }

        GenerateBackground();
    }

    /// <summary>
    /// Selects a background by position and builds it. The index is used exactly as given, and
    /// GenerateBackground then reads backgrounds at that index.
    /// </summary>
    public void ChangeBackgroundByIndex(int index) {
        if (!inited)
            Start();
        else
            DestroyBackgroundLayers();

        currentBackground = index;
        GenerateBackground();
    }

    /// <summary>
    /// Picks a uniformly random loaded background and builds it.
    /// </summary>
    public void RandomBackground() {
        if (!inited)
            Start();
        else
            DestroyBackgroundLayers();
        currentBackground = -1;
        // With nothing loaded the index stays -1 and nothing is generated, though the previous
        // layers have already been destroyed.
        if (backgroundsLength > 0) {
            // The integer overload of Random.Range excludes its upper bound, so the result is 0 to
            // backgroundsLength - 1.
            currentBackground = Random.Range(0, backgroundsLength);
            GenerateBackground();
        }
    }

    /// <summary>
    /// Parses the background config into the backgrounds array from slot 0 and sets
    /// backgroundsLength. The caller must allocate the array beforehand. Sprites are resolved
    /// through MyTools.LoadSpriteAtAtlas, and column prefabs through Resources.
    /// </summary>
    public void Load(bool useDownloaded = false) {
        Stream stream = null;
        if (useDownloaded) {
            stream = new FileStream(GameUpdater.LUCKYMAN_EXPANSION_PATH + "/backgroundConfig.bytes", FileMode.Open, FileAccess.Read);
        } else {
            TextAsset ta = Resources.Load(backgroundConfigLocation) as TextAsset;

            // A missing asset only logs an error. backgroundsLength keeps the value the caller
            // set, which is 0 in every caller here.
            if (ta == null) {
                Debug.LogError ("[]Background No se encuentra backgroundConfig");
                return;
            } else {
                stream = new MemoryStream(ta.bytes);
            }
        }

        // BinaryReader strings are length-prefixed. The layout is: int32 version, int32 background
        // count, then for each background a name string, an int32 layer count and, for each layer,
        // an int32 type followed by that type's fields.
        BinaryReader br = new BinaryReader(stream);

        int version = br.ReadInt32();

        // Only version 2 is parsed. Any other version reads nothing beyond the version number and
        // leaves the array as it was.
        switch (version) {
            case 2:
                int backgrondsAmount = br.ReadInt32();
                int amountOfLayers = 0;
                // Incremented once per parsed background, so a read that fails partway leaves the
                // count covering the entries created so far.
                backgroundsLength = 0;

                for (int bkIndex = 0; bkIndex < backgrondsAmount; bkIndex++) {
                    
                    // The constructor creates seven Fixed layers with null textures. Layers the
                    // file does not overwrite stay that way, and GenerateBackground builds nothing
                    // for them.
                    backgrounds[bkIndex] = new BackgroundSaveStruct();
                    backgroundsLength++;


                    backgrounds[bkIndex].backgroundName = br.ReadString();
                    
                    amountOfLayers = br.ReadInt32();
                    
                    for (int layerIndex = 0; layerIndex < amountOfLayers; layerIndex++) {
                        
                        // The int32 is cast straight to the enum, so the file uses Fixed=0,
                        // Scroll=1, Column=2, Water=3, Sticker=4. An unknown value matches no
                        // case, reads no fields and leaves the layer as it was.
                        switch ((BackgroundSaveStruct.BackgroundLayer.Type)br.ReadInt32()) {
                            //carga cada tipo estableciendo el tipo y cargandolo en sus propiedades
                            case BackgroundSaveStruct.BackgroundLayer.Type.Fixed:
                                // ChangeType swaps in a fresh sub-object of the new type before
                                // its fields are filled.
                                backgrounds[bkIndex].layers[layerIndex].ChangeType(BackgroundSaveStruct.BackgroundLayer.Type.Fixed);
                                string fixedName = br.ReadString();
                                // The atlas order is always read, even when the name is empty, so
                                // the stream stays aligned for the fields that follow.
                                int fixedOrder = br.ReadInt32();
                                // An empty name leaves the texture null, and GenerateBackground
                                // then skips this layer.
                                if (fixedName != string.Empty) {
                                    backgrounds[bkIndex].layers[layerIndex].fixedLayer.texture = MyTools.LoadSpriteAtAtlas(fixedName, fixedOrder);
                                }
                                backgrounds[bkIndex].layers[layerIndex].fixedLayer.yPosition = br.ReadSingle();

                                break;

                            case BackgroundSaveStruct.BackgroundLayer.Type.Scroll:
                                backgrounds[bkIndex].layers[layerIndex].ChangeType(BackgroundSaveStruct.BackgroundLayer.Type.Scroll);
                                // Scroll fields in file order: sprite name, atlas order, flip,
                                // velocity, y position.
                                string scrollName = br.ReadString();
                                int scrollOrder = br.ReadInt32();
                                if (scrollName != string.Empty) {
                                    backgrounds[bkIndex].layers[layerIndex].scrollLayer.texture = MyTools.LoadSpriteAtAtlas(scrollName, scrollOrder);
                                }
                                backgrounds[bkIndex].layers[layerIndex].scrollLayer.flip = br.ReadBoolean();
                                backgrounds[bkIndex].layers[layerIndex].scrollLayer.velocity = br.ReadSingle();
                                backgrounds[bkIndex].layers[layerIndex].scrollLayer.yPosition = br.ReadSingle();

                                break;

                            case BackgroundSaveStruct.BackgroundLayer.Type.Sticker:
                                backgrounds[bkIndex].layers[layerIndex].ChangeType(BackgroundSaveStruct.BackgroundLayer.Type.Sticker);
                                // Sticker fields in file order: base sprite name and order,
                                // velocity, y position, then a counted list of sticker entries.
                                string stickerName = br.ReadString();
                                int stickerOrder = br.ReadInt32();
                                if (stickerName != string.Empty) {
                                    backgrounds[bkIndex].layers[layerIndex].stickerLayer.texture = MyTools.LoadSpriteAtAtlas(stickerName, stickerOrder);
                                }
                                backgrounds[bkIndex].layers[layerIndex].stickerLayer.velocity = br.ReadSingle();
                                backgrounds[bkIndex].layers[layerIndex].stickerLayer.yPosition = br.ReadSingle();

                                // Each sticker entry is a sprite name, an atlas order and two
                                // floats for x and y. A count of 0 gives empty arrays, so no
                                // stickers are placed.
                                int stikerSpritesLength = br.ReadInt32();
                                backgrounds[bkIndex].layers[layerIndex].stickerLayer.stickerSprites = new Sprite[stikerSpritesLength];
                                backgrounds[bkIndex].layers[layerIndex].stickerLayer.stickerPositions = new Vector2[stikerSpritesLength];
                                backgrounds[bkIndex].layers[layerIndex].stickerLayer.stickerGO = new GameObject[stikerSpritesLength];
                                for (int j = 0; j < stikerSpritesLength; j++) {
                                    stickerName = br.ReadString();
                                    stickerOrder = br.ReadInt32();
                                    if (stickerName != string.Empty) {
                                        backgrounds[bkIndex].layers[layerIndex].stickerLayer.stickerSprites[j] = MyTools.LoadSpriteAtAtlas(stickerName, stickerOrder);
                                    }
                                    // C# evaluates arguments left to right, so the first float
                                    // read is x and the second is y.
                                    backgrounds[bkIndex].layers[layerIndex].stickerLayer.stickerPositions[j] = new Vector2(br.ReadSingle(), br.ReadSingle());
                                }

                                break;

                            case BackgroundSaveStruct.BackgroundLayer.Type.Column:
                                backgrounds[bkIndex].layers[layerIndex].ChangeType(BackgroundSaveStruct.BackgroundLayer.Type.Column);

                                // Column fields in file order: prefab path, velocity, spacing,
                                // hasLight, light y position, light size. The path is relative to
                                // Resources/backgrounds/prefabs.
                                string columnPath = br.ReadString();
                                Debug.Log("path=" + columnPath);
                                // An empty path leaves gObject null, and GenerateBackground builds
                                // nothing for this column layer.
                                if (columnPath != string.Empty) {
                                    backgrounds[bkIndex].layers[layerIndex].columnLayer.gObject = Resources.Load<GameObject>("backgrounds/prefabs/" + columnPath);
                                }
                                backgrounds[bkIndex].layers[layerIndex].columnLayer.velocity = br.ReadSingle();
                                backgrounds[bkIndex].layers[layerIndex].columnLayer.spacing = br.ReadSingle();
                                backgrounds[bkIndex].layers[layerIndex].columnLayer.hasLight = br.ReadBoolean();
                                backgrounds[bkIndex].layers[layerIndex].columnLayer.ligthYPosition = br.ReadSingle();
                                backgrounds[bkIndex].layers[layerIndex].columnLayer.lightSize = br.ReadSingle();

                                break;

                            case BackgroundSaveStruct.BackgroundLayer.Type.Water:
                                backgrounds[bkIndex].layers[layerIndex].ChangeType(BackgroundSaveStruct.BackgroundLayer.Type.Water);
                                // isCloud comes before the first sprite. Each of the two water
                                // bands is then stored as sprite name, atlas order, velocity and y
                                // position.
                                backgrounds[bkIndex].layers[layerIndex].waterLayer.isCloud = br.ReadBoolean();
                                string waterName = br.ReadString();
                                int waterOrder = br.ReadInt32();
                                if (waterName != string.Empty) {
                                    backgrounds[bkIndex].layers[layerIndex].waterLayer.texture1 = MyTools.LoadSpriteAtAtlas(waterName, waterOrder);
                                }
                                backgrounds[bkIndex].layers[layerIndex].waterLayer.velocity1 = br.ReadSingle();
                                backgrounds[bkIndex].layers[layerIndex].waterLayer.yPosition1 = br.ReadSingle();

                                // The second band reuses the locals and has the same layout as the
                                // first.
                                waterName = br.ReadString();
                                waterOrder = br.ReadInt32();
                                if (waterName != string.Empty) {
                                    backgrounds[bkIndex].layers[layerIndex].waterLayer.texture2 = MyTools.LoadSpriteAtAtlas(waterName, waterOrder);
                                }
                                backgrounds[bkIndex].layers[layerIndex].waterLayer.velocity2 = br.ReadSingle();
                                backgrounds[bkIndex].layers[layerIndex].waterLayer.yPosition2 = br.ReadSingle();

                                break;
                        }
                    }
                }
                break;
        }

        // BinaryReader.Close also closes the stream it wraps.
        br.Close();

        stream.Close();
    }

    /// <summary>
    /// Destroys the GameObjects built for the selected background and clears their references. In
    /// edit mode it also removes every remaining child of this transform.
    /// </summary>
    public void DestroyBackgroundLayers() {
        if (currentBackground > -1) {
            foreach (BackgroundSaveStruct.BackgroundLayer b in backgrounds[currentBackground].layers) {
                if (b.gameObject != null) {
                    // Destroy is deferred to the end of the frame and is not allowed outside play
                    // mode, so the editor path uses DestroyImmediate.
                    if (Application.isPlaying)
                        Destroy(b.gameObject);
                    else
                        DestroyImmediate(b.gameObject);
                    // Nulling the reference makes Update skip the layer and stops a second call
                    // from destroying the same object again.
                    b.gameObject = null;
                }
            }
        }

        // In the editor the child sweep also removes objects no longer referenced by any layer,
        // for example those built for an earlier selection.
        if (!Application.isPlaying) {
            while (this.transform.childCount != 0) {
                DestroyImmediate(this.transform.GetChild(0).gameObject);
            }
        }
    }
		
    /// <summary>
    /// Builds child GameObjects for every layer of the selected background, replacing whatever was
    /// built before. Each layer stores its root object so the other methods can reach it.
    /// </summary>
    public void GenerateBackground() {

        DestroyBackgroundLayers();

        if (currentBackground > -1) {
            BackgroundSaveStruct currenBackground = backgrounds[currentBackground]; //coge el background actual

            GameObject newGo, newGo2;
            float auxiliarDepth;
            BackgroundScroll bkScroll;
            for (int i = 0; i < currenBackground.layers.Length; i++) { //va capa a capa
                // Layers 0 to 4 get z values 20, 19, 18, 17 and 16. Layers 5 and 6 get -2 and -3,
                // which places them on the other side of z=0 from the first five.
                if (i <= 4) {
                    auxiliarDepth = 20 - i;
                } else {
                    auxiliarDepth = -i + 3;
                }

                switch (currenBackground.layers[i].tipo) {
                    
                    case BackgroundSaveStruct.BackgroundLayer.Type.Fixed: //FIJAS
                        if (currenBackground.layers[i].fixedLayer.texture != null) { //si la textura no esta vacia
                            newGo = new GameObject();
                            newGo.name = "Fixed";
                            // Two copies of the sprite at local x 5.11 and 15.33.
                            for (int j = 0; j < 2; j++) { //entre todas las imagenes para que de la vuelta a la pantalla
                                newGo2 = new GameObject();
                                newGo2.AddComponent<SpriteRenderer>();
                                newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].fixedLayer.texture;
                                newGo2.transform.localPosition = new Vector3(5.11f + 10.22f * j, 0, 0);
                                // Passing false keeps the local position just set, relative to the
                                // new root.
                                newGo2.transform.SetParent(newGo.transform, false);
                            }
                            // Set while unparented. SetParent with false below turns these values
                            // into the local position under this transform.
                            newGo.transform.position = new Vector3(0, currenBackground.layers[i].fixedLayer.yPosition, auxiliarDepth);
                            currenBackground.layers[i].gameObject = newGo;
                            newGo.transform.SetParent(this.transform, false);
                        }
                        break;

                    case BackgroundSaveStruct.BackgroundLayer.Type.Scroll: //SCROLL
                        if (currenBackground.layers[i].scrollLayer.texture != null) {
                            newGo = new GameObject();
                            currenBackground.layers[i].gameObject = newGo;

                            newGo.name = "Scroll";
                            // The localPosition set on the next line overrides whatever the
                            // world-preserving parenting produced.
                            newGo.transform.SetParent(this.transform, true);
                            newGo.transform.localPosition = new Vector3(0, currenBackground.layers[i].scrollLayer.yPosition, auxiliarDepth);

                            if (currenBackground.layers[i].scrollLayer.flip) { // SCROLL-FLIP
                                // Four tiles at local x 5.11, 15.33, 25.55 and 35.77. Odd indices
                                // are mirrored, so the sprite alternates between normal and
                                // flipped.
                                for (int j = 0; j < 4; j++) {
                                    newGo2 = new GameObject();
                                    newGo2.AddComponent<SpriteRenderer>();
                                    newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].scrollLayer.texture;
                                    newGo2.transform.SetParent(newGo.transform, true);
                                    newGo2.transform.localPosition = new Vector3(5.11f + 10.22f * j, 0, 0);
                                    if (j % 2 == 1) {
                                        newGo2.name = "Impar";
                                        newGo2.GetComponent<SpriteRenderer>().flipX = true;
                                    } else {
                                        newGo2.name = "Par";
                                    }
                                }
                            } else { // SCROLL-NORMAL
                                for (int j = 0; j < 4; j++) { //entre todas las images para que de la vuelta a la pantalla
                                    
                                    newGo2 = new GameObject();
                                    newGo2.AddComponent<SpriteRenderer>();
                                    newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].scrollLayer.texture;
                                    newGo2.transform.SetParent(newGo.transform, true);
                                    newGo2.transform.localPosition = new Vector3(5.11f + 10.22f * j, 0, 0);
                                }
                            }

                            // The scroller is given the file velocity negated; the sticker layer
                            // below uses the same settings.
                            bkScroll = newGo.AddComponent<BackgroundScroll>();
                            bkScroll.mode = BackgroundScroll.Mode.VelocityXCamera;
                            bkScroll.imageWidth = 2044;
                            bkScroll.imageHeigth = 1022;
                            bkScroll.velocity = new Vector3(-currenBackground.layers[i].scrollLayer.velocity, 0, 0);
                        }
                        break;

                    case BackgroundSaveStruct.BackgroundLayer.Type.Sticker: //STICKER
                        if (currenBackground.layers[i].stickerLayer.texture != null) {
                            newGo = new GameObject();
                            currenBackground.layers[i].gameObject = newGo;
                            newGo.name = "Sticker";
                            newGo.transform.SetParent(transform, true);
                            newGo.transform.localPosition = new Vector3(0, currenBackground.layers[i].stickerLayer.yPosition, auxiliarDepth);

                            // The base strip has the same four tiles as a normal scroll layer.
                            for (int j = 0; j < 4; j++) {
                                newGo2 = new GameObject();
                                newGo2.AddComponent<SpriteRenderer>();
                                newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].stickerLayer.texture;
                                newGo2.transform.SetParent(newGo.transform, true);
                                newGo2.transform.localPosition = new Vector3(5.11f + 10.22f * j, 0, 0);
                            }

                            // Each sticker is placed twice, 20.44 apart, so it appears again one
                            // strip further along.
                            for (int j = 0; j < currenBackground.layers[i].stickerLayer.stickerSprites.Length; j++) {
                                newGo2 = new GameObject();
                                newGo2.AddComponent<SpriteRenderer>();
                                newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].stickerLayer.stickerSprites[j];
                                newGo2.transform.SetParent(newGo.transform, true);
                                // Local z is -0.05 * (j + 1): sticker 0 sits at -0.05, sticker 1
                                // at -0.10 and so on, so each later sticker is slightly closer to
                                // negative z than the one before.
                                newGo2.transform.localPosition = new Vector3(currenBackground.layers[i].stickerLayer.stickerPositions[j].x + 5.76f, currenBackground.layers[i].stickerLayer.stickerPositions[j].y, -0.05f * (j + 1));

                                // Only the first copy of each sticker is recorded in stickerGO;
                                // the copy made next is not.
                                currenBackground.layers[i].stickerLayer.stickerGO[j] = newGo2;
                                newGo2 = new GameObject();
                                newGo2.AddComponent<SpriteRenderer>();
                                newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].stickerLayer.stickerSprites[j];
                                newGo2.transform.SetParent(newGo.transform, true);
                                newGo2.transform.localPosition = new Vector3(currenBackground.layers[i].stickerLayer.stickerPositions[j].x + 5.76f + 20.44f, currenBackground.layers[i].stickerLayer.stickerPositions[j].y, -0.05f * (j + 1));
                            }

                            bkScroll = newGo.AddComponent<BackgroundScroll>();
                            bkScroll.mode = BackgroundScroll.Mode.VelocityXCamera;
                            bkScroll.imageWidth = 2044;
                            bkScroll.imageHeigth = 1022;
                            bkScroll.velocity = new Vector3(-currenBackground.layers[i].stickerLayer.velocity, 0, 0);
                        }
                        break;

                    case BackgroundSaveStruct.BackgroundLayer.Type.Column: //COLUMN
                        // Column layers instantiate the loaded prefab instead of building sprite
                        // tiles.
                        if (currenBackground.layers[i].columnLayer.gObject != null) {
                            newGo = new GameObject();
                            newGo.transform.parent = this.gameObject.transform;
                            newGo.name = "BGColumn";
                            // The j-th column is placed at spacing * j - spacing / 2. With spacing
                            // 5.11 the x values are 2.555, 7.665, 12.775 and 17.885. Update then
                            // moves the whole group with the camera.
                            for (int j = 1; j <= 4; j++) { //entre dos veces la camara y las imagenes de modo que se vea en todo momento
                                newGo2 = Instantiate(currenBackground.layers[i].columnLayer.gObject);
                                // y comes from CameraRuntime.initialPosition. Assigning parent
                                // afterwards keeps this world position.
                                newGo2.transform.position = new Vector3(currenBackground.layers[i].columnLayer.spacing * j - currenBackground.layers[i].columnLayer.spacing / 2, CameraRuntime.initialPosition.y, auxiliarDepth); //calc column space
                                newGo2.transform.parent = newGo.transform;
                            }
                            currenBackground.layers[i].gameObject = newGo;
                        }
                        break;

                    case BackgroundSaveStruct.BackgroundLayer.Type.Water: //WATER PROGRESSION
                        // The Water root is created even when both textures are null, so Freeze
                        // and Unfreeze always find a GameObject on water layers.
                        newGo = new GameObject();
                        newGo.transform.SetParent(transform, true);
                        newGo.name = "Water";
                        currenBackground.layers[i].gameObject = newGo;
                        newGo.transform.localPosition = new Vector3(newGo.transform.localPosition.x, 0f, auxiliarDepth);
                        if (currenBackground.layers[i].waterLayer.texture1 != null) {
                            GameObject newGo1 = new GameObject();
                            // Tiles are placed while newGo1 is still at the origin, so their local
                            // and world positions are the same.
                            for (int j = 0; j < 4; j++) {
                                newGo2 = new GameObject();
                                newGo2.AddComponent<SpriteRenderer>();
                                newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].waterLayer.texture1;
                                newGo2.transform.localPosition = new Vector3(5.11f + 10.22f * j, 0, 0);

                                newGo2.transform.SetParent(newGo1.transform);
                            }
                           
                            bkScroll = newGo1.AddComponent<BackgroundScroll>();
                            bkScroll.velocity = new Vector3(currenBackground.layers[i].waterLayer.velocity1, 0, 0);

                            // Cloud bands use Velocity mode, while water bands use
                            // VelocityAndCamera.
                            if (currenBackground.layers[i].waterLayer.isCloud) {
                                bkScroll.mode = BackgroundScroll.Mode.Velocity;
                            } else {
                                bkScroll.mode = BackgroundScroll.Mode.VelocityAndCamera;
                            }
                            bkScroll.imageHeigth = 512;
                            bkScroll.imageWidth = 1022;
                            
                            // Unfreeze matches on this exact name to restore velocity1.
                            newGo1.name = "wl1";
                            // Example: yPosition1 of 0.4 puts the band at y 4.0. The band is
                            // positioned while unparented and keeps that world position when
                            // attached to the root.
                            newGo1.transform.localPosition = new Vector3(0, 3.6f + currenBackground.layers[i].waterLayer.yPosition1, auxiliarDepth);
                            
                            newGo1.transform.SetParent(newGo.transform, true);
                        }
                        if (currenBackground.layers[i].waterLayer.texture2 != null) {
                            GameObject newGo1 = new GameObject();
                            for (int j = 0; j < 4; j++) {
                                newGo2 = new GameObject();
                                newGo2.AddComponent<SpriteRenderer>();
                                newGo2.GetComponent<SpriteRenderer>().sprite = currenBackground.layers[i].waterLayer.texture2;
                                newGo2.transform.localPosition = new Vector3(5.11f + 10.22f * j, 0, 0);

                                newGo2.transform.SetParent(newGo1.transform);
                            }
                            
                            bkScroll = newGo1.AddComponent<BackgroundScroll>();
                            bkScroll.velocity = new Vector3(currenBackground.layers[i].waterLayer.velocity2, 0, 0);
                            if (currenBackground.layers[i].waterLayer.isCloud) {
                                bkScroll.mode = BackgroundScroll.Mode.Velocity;
                            } else {
                                bkScroll.mode = BackgroundScroll.Mode.VelocityAndCamera;
                            }
                            bkScroll.imageHeigth = 512;
                            bkScroll.imageWidth = 1022;
                            
                            // Unfreeze matches on this exact name to restore velocity2.
                            newGo1.name = "wl2";

                            // Half a unit below the first band in z, so the two bands do not share
                            // a depth.
                            newGo1.transform.localPosition = new Vector3(0, 3.6f + currenBackground.layers[i].waterLayer.yPosition2, auxiliarDepth - 0.5f);
                            
                            newGo1.transform.SetParent(newGo.transform, true);
                        }
                        break;
                }
            }
        }
    }


    /// <summary>
    /// Stops every water band by zeroing the velocity of each child of every Water layer root. It
    /// requires a selected background, and each child of a water root must carry a
    /// BackgroundScroll.
    /// </summary>
    public void Freeze() {
        BackgroundSaveStruct actualBKG = backgrounds[currentBackground];
        for (int i = 0; i < actualBKG.layers.Length; i++) {
            switch (actualBKG.layers[i].tipo) {

                case BackgroundSaveStruct.BackgroundLayer.Type.Water:
                    foreach (Transform t in actualBKG.layers[i].gameObject.transform) {
                        t.GetComponent<BackgroundScroll>().velocity = Vector3.zero;
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Restores water band velocities from the loaded layer data, picking velocity1 or velocity2 by
    /// the child's name. Children with other names are left unchanged. The same preconditions as
    /// Freeze apply.
    /// </summary>
    public void Unfreeze() {
        BackgroundSaveStruct actualBKG = backgrounds[currentBackground];
        for (int i = 0; i < actualBKG.layers.Length; i++) {
            switch (actualBKG.layers[i].tipo) {
                case BackgroundSaveStruct.BackgroundLayer.Type.Water:
                    foreach (Transform t in actualBKG.layers[i].gameObject.transform) {
                        if (t.name == "wl1") {
                            t.GetComponent<BackgroundScroll>().velocity = new Vector3(actualBKG.layers[i].waterLayer.velocity1, 0, 0);
                        }
                        if (t.name == "wl2") {
                            t.GetComponent<BackgroundScroll>().velocity = new Vector3(actualBKG.layers[i].waterLayer.velocity2, 0, 0);
                        }
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// One loaded background: a name and exactly seven layer slots. The file's layers fill the
    /// slots from index 0.
    /// </summary>
    public class BackgroundSaveStruct {
        public string backgroundName;
        public BackgroundLayer[] layers;

        /****************************************************************/
        public BackgroundSaveStruct() {
            // The slot count is fixed at seven; GenerateBackground's depth rule covers indices 0
            // to 6.
            layers = new BackgroundLayer[7];
            for (int i = 0; i < layers.Length; i++) {
                layers[i] = new BackgroundLayer ();
            }
        }

        /// <summary>
        /// A layer holds one type tag plus one sub-object per type. After ChangeType, only the
        /// sub-object matching tipo is non-null.
        /// </summary>
        public class BackgroundLayer {
            public enum Type {
                Fixed,
                Scroll,
                Column,
                Water,
                Sticker
            }

            /// <summary>
            /// Root object built by GenerateBackground. It is null until generated and again after
            /// DestroyBackgroundLayers.
            /// </summary>
            public GameObject gameObject;
            /// <summary>
            /// The default enum value is Fixed, which matches the fixedLayer created in the
            /// constructor.
            /// </summary>
            public Type tipo;
            public Fixed fixedLayer;
            public Scroll scrollLayer;
            public Column columnLayer;
            public Water waterLayer;
            public Sticker stickerLayer;

            public BackgroundLayer() {
                fixedLayer = new Fixed (); //by defaults creates the first type
            }

            /// <summary>
            /// Drops the sub-object for the current type and creates a fresh default one for the
            /// new type. Calling it with the current type therefore resets that sub-object to its
            /// defaults.
            /// </summary>
            public void ChangeType(Type newType) {
                switch (tipo) { //depending on the current type erase its subclass
                    case Type.Fixed:
                        fixedLayer = null;
                        break;
                    case Type.Scroll:
                        scrollLayer = null;
                        break;
                    case Type.Column:
                        columnLayer = null;
                        break;
                    case Type.Water:
                        waterLayer = null;
                        break;
                    case Type.Sticker:
                        stickerLayer = null;
                        break;
                }

                switch (newType) { //depending on the new type set the new subclass
                    case Type.Fixed:
                        fixedLayer = new Fixed ();
                        break;
                    case Type.Scroll:
                        scrollLayer = new Scroll ();
                        break;
                    case Type.Column:
                        columnLayer = new Column ();
                        break;
                    case Type.Water:
                        waterLayer = new Water ();
                        break;
                    case Type.Sticker:
                        stickerLayer = new Sticker ();
                        break;
                }

                // Updated last, so the first switch can still read the old type.
                tipo = newType;
            }
        }

        public class Fixed {
            /// <summary>
            /// Null when the file gave an empty sprite name; GenerateBackground skips the layer in
            /// that case.
            /// </summary>
            public Sprite texture;
            public float yPosition;
        }

        public class Scroll {
            public Sprite texture;
            /// <summary>
            /// When true, GenerateBackground mirrors every second tile.
            /// </summary>
            public bool flip;
            public float yPosition;
            /// <summary>
            /// The default applies only until Load overwrites it with the value from the file.
            /// </summary>
            public float velocity = 1f;
        }

        public class Sticker {
            public Sprite texture;
            public float yPosition;
            public float velocity = 1f;
            /// <summary>
            /// Length-1 placeholders. Load replaces all three arrays with arrays sized by the
            /// file's sticker count.
            /// </summary>
            public Sprite[] stickerSprites = new Sprite[1];
            public Vector2[] stickerPositions = new Vector2[1];
            /// <summary>
            /// Filled by GenerateBackground with the first copy of each placed sticker.
            /// </summary>
            public GameObject[] stickerGO = new GameObject[1];
        }

        public class Column {
            public GameObject gObject;
            public float velocity = 1f;
            /// <summary>
            /// Used by GenerateBackground for column placement and by Update for the repeat period.
            /// </summary>
            public float spacing = 5.11f;
            public bool hasLight;
            public float ligthYPosition = 4f;
            public float lightSize;
        }

        public class Water {
            /// <summary>
            /// Selects Velocity mode for both bands instead of VelocityAndCamera.
            /// </summary>
            public bool isCloud;
            public Sprite texture1;
            public float yPosition1;
            public Sprite texture2;
            public float yPosition2;
            /// <summary>
            /// Unfreeze restores these values; Freeze only zeroes the scrollers, not these fields.
            /// </summary>
            public float velocity1 = 0.2f;
            public float velocity2 = -0.1f;
        }
    }
}
