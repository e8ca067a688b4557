/*
 * Builds a horizontally scrolling level map: Load reads a versioned binary list of map slots, and
 * GenerateMapGraphics turns that list into background, tile, cloud, level-dot and path objects
 * under two containers. Each slot is kMapTemplateWidthPixels wide (7.92 units) and holds a 6x6
 * cell grid. A slot's template index picks its tile cells from MAP_TILES and its dot cells from
 * map_dot_tiles_, and cell n sits at column n % 6, row n / 6. Start must run before Load and
 * GenerateMapGraphics, because it sets the download path and loads the tile sprites; Init runs the
 * three in that order. Generation also sets mLevelDots and maxCamXPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MapGenerator : MonoBehaviour
{

    /// <summary>
    /// Tile shapes used as values in MAP_TILES. Values run from X = 0 to XXX_XXX = 10, so LastIndex
    /// = 11 equals their count. During generation only XX_OX and OX_XX change anything: their tiles
    /// are drawn mirrored with flipX.
    /// </summary>
    public enum Pattern
    {
        X = 0,

        XX,

        X_X,

        XXX,

        X_X_X,

        XX_XX,

        XX_XO,

        XX_OX,

        XO_XX,

        OX_XX,

        XXX_XXX,

        LastIndex
    }

    /// <summary>
    /// Holds its own copy of the template index list it is given, so later edits to the caller's
    /// array do not reach next.
    /// </summary>
    public class NextMap
    {
        public int[] next;

        public NextMap(int[] nextTemplates)
        {
            next = new int[nextTemplates.Length];
            for (int i = 0; i < nextTemplates.Length; ++i)
            {
                next[i] = nextTemplates[i];
            }
        }
    }

    public const int kMaxTileMaps = 8;
    /// <summary>
    /// Number of dots each template defines (one row of map_dot_tiles_), and the amount
    /// slotFirstLevel advances per slot in GenerateMapGraphics.
    /// </summary>
    public const int kMaxDotsPerMap = 8;
    /// <summary>
    /// Grid size of one slot. GenerateMapGraphics splits a cell index n into col = n % kColsPerMap
    /// and row = n / kRowsPerMap, which lines up because both are 6; e.g. cell 20 gives col 2, row
    /// 3.
    /// </summary>
    public const int kRowsPerMap = 6;
    public const int kColsPerMap = 6;

    /// <summary>
    /// Set in Awake to the instance that awoke most recently.
    /// </summary>
    public static MapGenerator self;

    public static float minCamXPosition = 8.9f;
    /// <summary>
    /// Written at the end of GenerateMapGraphics as the total slot width minus 2.5 units; e.g. 10
    /// slots give 79.2 - 2.5 = 76.7.
    /// </summary>
    public static float maxCamXPosition;

    /// <summary>
    /// gMapContainer receives backgrounds, tiles and clouds; gMapPathContainer receives level dots
    /// followed by path markers.
    /// </summary>
    public GameObject gMapContainer;
    public GameObject gMapPathContainer;
    public GameObject pMapBackground;
    public GameObject pMapTile;
    public GameObject pMapDot;
    public GameObject pMapPath;
    public GameObject pMapClouds;

    /// <summary>
    /// Set in Start under Application.persistentDataPath; Load(true) opens this file, so Start has
    /// to run first.
    /// </summary>
    public static string SAVE_PATH_DOWNLOADED;
    public static string SAVE_PATH_DEFAULT_WEXTENSION = "Assets/Resources/MapConfig.bytes";
    /// <summary>
    /// World size of one grid cell. Six columns of 1.32 give 7.92, which matches the 792-pixel
    /// template width at 100 pixels per unit. Six rows of 1.2 give the 7.2 map height that tile
    /// rows count down from.
    /// </summary>
    private static Vector3 TILE_SIZE = new Vector3(1.32f, 1.2f, 0.0f);

    public const int kMAP_NONE = -1;
    /// <summary>
    /// Template value that marks a slot with no tiles. Load reads nothing more for such a slot, and
    /// GenerateMapGraphics places nothing there but still advances mapIndex, so the slot keeps its
    /// width.
    /// </summary>
    public const int kMAP_CLOUDS = -2;
    /// <summary>
    /// kMAP_A to kMAP_H index rows of MAP_TILES, map_dot_tiles_ and nextMap; kMAP_LAST is their
    /// count.
    /// </summary>
    public const int kMAP_A = 0;
    public const int kMAP_B = 1;
    public const int kMAP_C = 2;
    public const int kMAP_D = 3;
    public const int kMAP_E = 4;
    public const int kMAP_F = 5;
    public const int kMAP_G = 6;
    public const int kMAP_H = 7;
    public const int kMAP_LAST = 8;
    /// <summary>
    /// Pixel width of one background sprite; backgrounds are placed 11.22 units apart.
    /// </summary>
    private const int BACKGROUND_WIDTH = 1122;

    /// <summary>
    /// One slot as read by Load. For a kMAP_CLOUDS slot only template is set, so tiles stays null
    /// and country and region keep their defaults. isCloudMap is read only in format version 2 and
    /// adds a cloud overlay on top of a normal template.
    /// </summary>
    public class GeneratedMap
    {
        public bool isCloudMap;
        public int template;
        public string[] tiles;
        public GameProgress.Countrys country;
        public GameProgress.Regions region;

        public GeneratedMap()
        { }
    };

    private bool inited = false;

    /// <summary>
    /// For each template, the eight grid cells of its level dots, in dot order. Dot d of a slot
    /// goes on cell map_dot_tiles_[template, d]; e.g. template 0's first dot sits on cell 6, which
    /// is column 0, row 1.
    /// </summary>
    public int[,] map_dot_tiles_ = new int[kMAP_LAST, kMaxDotsPerMap]{ //6x6
            { 6 , 12 , 19 , 14 , 15 , 21 , 28 , 23 },
            { 6 , 7 , 14 , 19 , 26 , 27 , 22 , 17 },
            { 24 , 18 , 13 , 20 , 27 , 22 , 16 , 11 },

            { 24 , 18 , 13 , 8 , 15 , 16 , 23 , 29 },
            { 12 , 7 , 14 , 20 , 27 , 22 , 16 , 11 },
            { 12 , 19 , 25 , 26 , 21 , 16 , 11 , 17 },

            { 18 , 13 , 7 , 8 , 15 , 22 , 29 , 23 },
            { 18 , 12 , 7 , 14 , 20 , 27 , 22 , 23 }
        };

    /// <summary>
    /// For each template index, a list of template indices wrapped in NextMap.
    /// </summary>
    public NextMap[] nextMap = new NextMap[kMAP_LAST]{

            new NextMap(new int[]{kMAP_C , kMAP_D , kMAP_E , kMAP_F , kMAP_G , kMAP_H }),
            new NextMap(new int[]{kMAP_A , kMAP_E , kMAP_F , kMAP_G , kMAP_H }),
            new NextMap(new int[]{kMAP_A , kMAP_B , kMAP_E , kMAP_F }),
            new NextMap(new int[]{kMAP_C , kMAP_D , kMAP_G , kMAP_H  }),

            new NextMap(new int[]{kMAP_A , kMAP_B , kMAP_E , kMAP_F  }),
            new NextMap(new int[]{kMAP_A , kMAP_B , kMAP_E , kMAP_F , kMAP_G , kMAP_H }),
            new NextMap(new int[]{kMAP_C, kMAP_D , kMAP_E , kMAP_F , kMAP_G, kMAP_H }),
            new NextMap(new int[]{kMAP_C , kMAP_D , kMAP_E , kMAP_F , kMAP_G, kMAP_H })
        };

    /// <summary>
    /// For each template, maps a grid cell index to a tile pattern. GenerateMapGraphics walks a
    /// template's entries in enumeration order and pairs the k-th entry with GeneratedMap.tiles[k].
    /// A slot's tile list therefore needs at least as many names as its template has entries (seven
    /// or eight here).
    /// </summary>
    public Dictionary<int, Pattern>[] MAP_TILES =  new Dictionary<int , Pattern>[kMAP_LAST] {

        //ROUTE A
        new Dictionary<int, Pattern>{
            {7, Pattern.XX_XO },
            { 9, Pattern.XXX },
            { 16, Pattern.XX },
            { 18, Pattern.XO_XX },
            { 20, Pattern.XO_XX },
            { 22, Pattern.X },
            { 29, Pattern.X }
        },
        //ROUTE B
        new Dictionary<int, Pattern>{
            { 8, Pattern.X },
            { 9, Pattern.X_X },
            { 10, Pattern.XX_XO },
            { 12, Pattern.XX_XO },
            { 20, Pattern.XX },
            { 22, Pattern.OX_XX },
            { 24, Pattern.XX }
        },

        //ROUTE C
        new Dictionary<int, Pattern>{
            { 6, Pattern.XX_XO },
            { 8, Pattern.X_X },
            { 9, Pattern.XX_XO },
            { 17, Pattern.X },
            { 19, Pattern.XO_XX },
            { 21, Pattern.X },
            { 22, Pattern.OX_XX }
        },

        //ROUTE D

        new Dictionary<int, Pattern>{
            { 6, Pattern.XX_XO },
            { 9, Pattern.X },
            { 10, Pattern.XX },
            { 14, Pattern.X },
            { 17, Pattern.X },
            { 19, Pattern.X_X },
            { 20, Pattern.XXX_XXX  }
        },
        //ROUTE E
        new Dictionary<int, Pattern>{
            { 6, Pattern.X },
            { 8, Pattern.X },
            { 9, Pattern.XX_XO },
            { 12, Pattern.OX_XX },
            { 17, Pattern.X_X },
            { 21, Pattern.X },
            { 24, Pattern.XXX },
            { 28, Pattern.XX }
        },
        //ROUTE F
        new Dictionary<int, Pattern>{
            { 6, Pattern.XX },
            { 8, Pattern.XX_XX },
            { 10, Pattern.X },
            { 13, Pattern.X },
            { 18, Pattern.X_X },
            { 20, Pattern.X  },
            { 21, Pattern.OX_XX },
            { 23, Pattern.X_X  }
        },
        //ROUTE G
        new Dictionary<int, Pattern>{
            { 6, Pattern.X_X },
            { 9, Pattern.XX_OX },
            { 11, Pattern.X_X },
            { 14, Pattern.X },
            { 19, Pattern.XXX_XXX },
            { 24, Pattern.X  },
            { 28, Pattern.X  }
        },
        //ROUTE H

        new Dictionary<int, Pattern>{
            { 6, Pattern.X },
            { 8, Pattern.X },
            { 9, Pattern.XXX_XXX },
            { 13, Pattern.X_X },
            { 21, Pattern.X },
            { 24, Pattern.XXX },
            { 28, Pattern.XX }
        },

    };

    /// <summary>
    /// Editor outline of the selected slot. The box is centred at (792 * mEditorSelectedMap + 396)
    /// / 100 and sized 7.92 by 7.2; e.g. slot 2 is centred at x = 19.8, y = 3.6.
    /// </summary>
    public void OnDrawGizmos() 
    {
        if (mEditorShowEdit)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(new Vector3((kMapTemplateWidthPixels * mEditorSelectedMap + (kMapTemplateWidthPixels / 2.0f)) / 100.0f,3.6f,0 ), new Vector3(kMapTemplateWidthPixels / 100.0f,7.2f, 1.0f));
        }

    }

    public void Awake()
    {
        MapGenerator.self = this;
    }
    // Use this for initialization
    public void Start()
    {
        // In play mode the setup runs once. In the editor outside play mode it reruns on every
        // call, so the containers are cleared and the sprites reloaded each time.
        if (!inited || (Application.isEditor && !Application.isPlaying))
        {
            ClearMapContainer();
            mEditorSelectedMap = 0;
            SAVE_PATH_DOWNLOADED = Application.persistentDataPath + "/luckyman_expansion/map.bytes";
            // Sprites that GenerateMapGraphics looks up by the names stored in GeneratedMap.tiles.
            mTileSprites = Resources.LoadAll<Sprite>("map/");
            inited = true;
        }
    }

    /// <summary>
    /// Calls Start directly so setup is done even if Unity has not run it yet. The inited guard
    /// keeps a second call in play mode from clearing the containers again.
    /// </summary>
    public void Init()
    {
        Start();

        Load();
        GenerateMapGraphics();
    }

    /// <summary>
    /// Reads the map from the downloaded file when asked, otherwise from the MapConfig resource.
    /// Both sources go through the same BinaryReader parser, and the using blocks close the stream
    /// afterwards.
    /// </summary>
    public void Load( bool usingDownloaded = false)
    {
        if (usingDownloaded)
        {
            using (FileStream stream = new FileStream(SAVE_PATH_DOWNLOADED, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(stream))
                {
                    Load(br);
                }
            }
        }
        else
        {
            TextAsset rsc = Resources.Load<TextAsset>("MapConfig");
            using (MemoryStream ms = new MemoryStream(rsc.bytes))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    Load(br);
                }
            }
        }
    }

    public void ShowMap()
    {
        gMapContainer.SetActive(true);
        gMapPathContainer.SetActive(true);
    }

    /// <summary>
    /// Does nothing unless both containers are assigned.
    /// </summary>
    public void HideMap()
    {
        if (gMapContainer != null &&
        gMapPathContainer != null)
        {
            gMapContainer.SetActive(false);
            gMapPathContainer.SetActive(false);
        }
    }
    /// <summary>
    /// Stream layout: int32 version, int32 slot count, then for each slot an int32 template. Unless
    /// the template is kMAP_CLOUDS, version 2 next stores a bool isCloudMap; both versions then
    /// store int32 country, int32 region, int32 tile count and that many length-prefixed strings.
    /// An unknown version reads nothing more and leaves mGeneratedMap as it was.
    /// </summary>
    private void Load(BinaryReader br)
    {
        // Resets the editor selection so it cannot point past a shorter slot list.
        mEditorSelectedMap = 0;

        if (br != null)
        {
            int version = br.ReadInt32();

            switch (version)
            {
                case 1:
                    {
                        int maxMaps = br.ReadInt32();

                        mGeneratedMap = new GeneratedMap[maxMaps];

                        for (int i = 0; i < maxMaps; ++i)
                        {
                            mGeneratedMap[i] = new GeneratedMap();

                            mGeneratedMap[i].template = br.ReadInt32();
                            // Version 1 has no isCloudMap field, so it stays false for every slot.
                            if (mGeneratedMap[i].template != kMAP_CLOUDS)
                            {
                                mGeneratedMap[i].country = (GameProgress.Countrys)br.ReadInt32();
                                mGeneratedMap[i].region = (GameProgress.Regions)br.ReadInt32();

                                int totalTiles = br.ReadInt32();
                                mGeneratedMap[i].tiles = new string[totalTiles];

                                for (int j = 0; j < totalTiles; ++j)
                                {
                                    mGeneratedMap[i].tiles[j] = br.ReadString();
                                }
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        int maxMaps = br.ReadInt32();

                        mGeneratedMap = new GeneratedMap[maxMaps];

                        for (int i = 0; i < maxMaps; ++i)
                        {
                            mGeneratedMap[i] = new GeneratedMap();

                            mGeneratedMap[i].template = br.ReadInt32();
                            if (mGeneratedMap[i].template != kMAP_CLOUDS)
                            {

                                mGeneratedMap[i].isCloudMap = br.ReadBoolean();
                                mGeneratedMap[i].country = (GameProgress.Countrys)br.ReadInt32();
                                mGeneratedMap[i].region = (GameProgress.Regions)br.ReadInt32();

                                int totalTiles = br.ReadInt32();
                                mGeneratedMap[i].tiles = new string[totalTiles];

                                for (int j = 0; j < totalTiles; ++j)
                                {
                                    mGeneratedMap[i].tiles[j] = br.ReadString();
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public void ClearMapContainer()
    {
        // Iterates backwards so removal never shifts an index still to be visited. Play mode uses
        // deferred Destroy, so children remain until frame end (path children are detached at once,
        // as the path is drawn between the container's first children); the edit-mode path needs
        // DestroyImmediate.
        for (int i = gMapContainer.transform.childCount - 1; i > -1; --i)
        {
            if (Application.isPlaying)
            {
                Destroy(gMapContainer.transform.GetChild(i).gameObject);
            }
            else
            {
                DestroyImmediate(gMapContainer.transform.GetChild(i).gameObject);
            }
        }
        for (int i = gMapPathContainer.transform.childCount - 1; i > -1; --i)
        {
            if (Application.isPlaying)
            {
                Destroy(gMapPathContainer.transform.GetChild(i).gameObject);
                gMapPathContainer.transform.GetChild(i).SetParent(null);
            }
            else
            {
                DestroyImmediate(gMapPathContainer.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Rebuilds all map objects from mGeneratedMap in three passes: tiles and clouds, then level
    /// dots, then path markers between consecutive dots. It clears first, so calling it again
    /// replaces the objects instead of duplicating them.
    /// </summary>
    public void GenerateMapGraphics()
    {
        ClearMapContainer();

        GameObject gImage;

        //Generate Base Background

        int totalBackgrounds = (int)(mGeneratedMap.Length * kMapTemplateWidthPixels) / BACKGROUND_WIDTH + 2;

        // Makes enough backgrounds to cover every slot plus two spare; e.g. 10 slots span 7920 px,
        // 7920 / 1122 = 7, so 9 are made. Centres start at 5.61 (half of 11.22) and step by 11.22.
        for (int i = 0; i < totalBackgrounds; ++i)
        {
            //Create background
            gImage = GameObject.Instantiate(pMapBackground, new Vector3((561 + BACKGROUND_WIDTH * i) / 100.0f, (3.6f), 5.0f), Quaternion.identity, gMapContainer.transform) as GameObject;
            gImage.name = pMapBackground.name + "-" + i;

            // Backgrounds and tiles share sorting order -1, while their z values differ by layer:
            // 5 for backgrounds, 4 for tiles, 3 for dots and 1 for clouds.
            gImage.GetComponent<SpriteRenderer>().sortingOrder = -1;
        }

        //Generate Maps
        GameObject gClouds;

        int mapIndex = 0;

        foreach (GeneratedMap map in mGeneratedMap)
        {
            if (map.template != kMAP_CLOUDS)
            {
                int tileIndex = 0;

                foreach (var item in MAP_TILES[map.template])
                { 
                    int col = item.Key % kColsPerMap; //0 <= col <= 5
                    int row = (item.Key / kRowsPerMap);//0 <= row <= 5

                    // Places the tile at its cell's top-left corner: x = 7.92 * mapIndex + col *
                    // 1.32, y = 7.2 - row * 1.2. E.g. cell 20 in slot 1 lands at x = 10.56, y =
                    // 3.6.
                    gImage = GameObject.Instantiate(pMapTile, new Vector3(kMapTemplateWidthPixels * mapIndex / 100.0f + col * TILE_SIZE.x, 7.2f - row * TILE_SIZE.y, 4.0f), Quaternion.identity, gMapContainer.transform) as GameObject;
                    gImage.name = pMapTile.name + "-" + mapIndex + "-" + item.Key;
                    Sprite spr = MyTools.FindSpriteByName(mTileSprites, map.tiles[tileIndex]);
                    if (spr != null)
                    {
                        gImage.GetComponent<SpriteRenderer>().sprite = spr;
                        gImage.GetComponent<SpriteRenderer>().sortingOrder = -1;
                        if (item.Value == Pattern.XX_OX || item.Value == Pattern.OX_XX)
                        {
                            gImage.GetComponent<SpriteRenderer>().flipX = true;
                        }
                        // Shifts the tile by half the sprite's pixel size at 100 pixels per unit;
                        // e.g. a 264 x 240 sprite moves 1.32 right and 1.2 down.
                        gImage.transform.position += new Vector3(spr.rect.width / 200.0f, -spr.rect.height / 200.0f, 0);
                    }
                    // Advances even when no sprite matched, so later cells still pair with the
                    // right name.
                    tileIndex++;
                }

                if (map.isCloudMap)
                {
                    // Centres the cloud overlay on the slot and nudges it 1.4 units right; its two
                    // labels name the regions on either side.
                    gClouds = GameObject.Instantiate(pMapClouds, new Vector3((kMapTemplateWidthPixels * mapIndex + (kMapTemplateWidthPixels / 2)) / 100.0f + 1.4f, 3.6f, 1.0f), Quaternion.identity, gMapContainer.transform) as GameObject;

                    // First slot: the previous label is hidden and the next label names this
                    // slot's region. Last slot: the next label shows the coming-soon text. Any
                    // other slot: the next label names the following slot's region.
                    if (mapIndex == 0)
                    {
                        gClouds.GetComponent<UIMapClouds>().gPrevious.transform.parent.gameObject.SetActive(false);
                        gClouds.GetComponent<UIMapClouds>().gNext.text = LangManager.GetTranslation("RN_" + map.region);
                    }
                    else
                    {
                        gClouds.GetComponent<UIMapClouds>().gPrevious.text = string.Empty;

                        if (mapIndex == mGeneratedMap.Length - 1) //Last Map (this way, we can keep the current amount of route without changing other parts of the code.)
                        {
                            gClouds.GetComponent<UIMapClouds>().gPrevious.text = LangManager.GetTranslation("RN_" + map.region);
                            gClouds.GetComponent<UIMapClouds>().gNext.text = LangManager.GetTranslation("COMING_SOON_MAP_MSG");
                        }
                        else
                        {
                            gClouds.GetComponent<UIMapClouds>().gPrevious.text = LangManager.GetTranslation("RN_" + map.region);
                            gClouds.GetComponent<UIMapClouds>().gNext.text = LangManager.GetTranslation("RN_" + mGeneratedMap[mapIndex + 1].region);
                        }
                    }
                }

                mapIndex++;
            }
            else
            {
                ++mapIndex;
            }
        }

        // Index into GameProgress.world of the first level to place in the current slot;
        // localMapRegion is the region whose levels the slot may show.
        int slotFirstLevel = 0;

        GameProgress.Regions localMapRegion = GameProgress.world[0].region;
        mapIndex = 0;

        // One entry per level, indexed by level number; a level that never gets a dot leaves its
        // entry null.
        mLevelDots = new GameObject[GameProgress.world.Length];

        foreach (GeneratedMap map in mGeneratedMap)
        {
            // Slot 0 and cloud-only slots get no dots, so dots start in the second map slot.
            if (mapIndex > 0 && map.template != kMAP_CLOUDS)
            {
                for (int dotIndex = 0; dotIndex < kMaxDotsPerMap; ++dotIndex)
                {
                    if (slotFirstLevel + dotIndex < GameProgress.world.Length)
                    {
                        // Levels of another region are skipped here; the rewind below makes a
                        // later slot start with them.
                        if (GameProgress.world[slotFirstLevel + dotIndex].region == localMapRegion)
                        {
                            int col = map_dot_tiles_[map.template, dotIndex] % kColsPerMap; //0 <= col <= 5
                            int row = map_dot_tiles_[map.template, dotIndex] / kRowsPerMap;//0 <= row <= 5

                            // Dots go under gMapPathContainer in level order, and the path pass
                            // relies on that order. The half-cell shift centres each dot in its
                            // cell.
                            gImage = GameObject.Instantiate(pMapDot, new Vector3(kMapTemplateWidthPixels * mapIndex / 100.0f + col * TILE_SIZE.x, 7.2f - row * TILE_SIZE.y, 3.0f), Quaternion.identity, gMapPathContainer.transform) as GameObject;
                            gImage.name = pMapDot.name + "-" + (slotFirstLevel + dotIndex) + "-" + map_dot_tiles_[map.template, dotIndex];
                            gImage.transform.position += new Vector3((TILE_SIZE.x / 2.0f), -(TILE_SIZE.y / 2.0f), 0);


                            // The click handler is attached only in play mode, so editor previews
                            // get plain dots; the level number is passed as the event argument.
                            if (Application.isPlaying)
                            {
                                var button = gImage.AddComponent<UIButtonOnX>();

                                button.Set(UIButtonOnX.EventTypes.ColliderClick, WdwStory.self.gameObject, "BtnNewMapDot", slotFirstLevel + dotIndex);
                            }
                            mLevelDots[slotFirstLevel + dotIndex] = gImage;

                            gImage.GetComponent<UIMapDotNew>().gLevelNumber.text = (slotFirstLevel + dotIndex).ToString();
                        }
                    }
                }

                // Level 0 always gets its dot in the first slot that has dots, because
                // localMapRegion starts as its region, so this entry is set by then. The relabel
                // repeats for every later slot.
                mLevelDots[0].GetComponent<UIMapDotNew>().gLevelNumber.text = LangManager.GetTranslation("TUTORIAL");

                slotFirstLevel += kMaxDotsPerMap;

                // After a region change, rewinds slotFirstLevel to just past the last level of the
                // finished region so the next slot starts with the new region's first level. E.g.
                // region ending at level 5: 8 becomes 6.
                if (slotFirstLevel < GameProgress.world.Length && GameProgress.world[slotFirstLevel].region != localMapRegion)
                {
                    for (int i = slotFirstLevel - 1; i > 0; --i)
                    {
                        if (GameProgress.world[i].region == localMapRegion)
                        {
                            slotFirstLevel = i + 1;
                            localMapRegion = GameProgress.world[slotFirstLevel].region;
                            break;
                        }
                    }
                }

                ++mapIndex;
            }
            else
            {
                ++mapIndex;
            }
        }

        // Path pass. It treats the first world.Length children of gMapPathContainer as the dots,
        // so it expects one dot per level, placed in level order before any markers. Markers are
        // appended after those children and do not shift their indices.
        for (int i = 1; i < GameProgress.world.Length; ++i)
        {
            Vector3 startPoint = gMapPathContainer.transform.GetChild(i - 1).transform.position;
            Vector3 endPoint = gMapPathContainer.transform.GetChild(i).transform.position;

            // Places one marker per 1.35 units, truncated. n runs from 0 to totalSegments
            // inclusive at fractions (n + 1) / (totalSegments + 2), which keeps markers off both
            // dots. E.g. a 3.0-unit gap gives totalSegments 2 and markers at 1/4, 2/4 and 3/4.
            int totalSegments = (int)((endPoint - startPoint).magnitude / 1.35f);

            for (int n = 0; n <= totalSegments; ++n)
            {
                gImage = GameObject.Instantiate(pMapPath, Vector3.Lerp(startPoint, endPoint, ((float)(n + 1)) / ((float)(totalSegments + 2))), Quaternion.identity, gMapPathContainer.transform) as GameObject;
            }
        }

        maxCamXPosition = (mGeneratedMap.Length * kMapTemplateWidthPixels) * 0.01f - 2.5f;
    }

    /// <summary>
    /// Returns the quadratic Bézier point (1 - t)^2 p0 + 2(1 - t)t p1 + t^2 p2, with t clamped to
    /// [0, 1]; e.g. t = 0.5 gives 0.25 p0 + 0.5 p1 + 0.25 p2.
    /// </summary>
    static Vector3 GetBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t) //p0 = start, p1 = ax, p2 = end, t= 0-1
    {
        t = Mathf.Clamp01(t);//Clamp the t to 0-1 just the be sure.
        float oneMinusT = 1.0f - t;
        return (oneMinusT * oneMinusT * p0) + (2.0f * oneMinusT * t * p1) + (t * t * p2);
    }

    //DataManagment*** Level Editor
    [HideInInspector]
    public Sprite[] mTileSprites;

    /// <summary>
    /// Slot list filled by Load and read by GenerateMapGraphics; its length sets the map width.
    /// </summary>
    public GeneratedMap[] mGeneratedMap;

    public GameObject[] mLevelDots;

    /// <summary>
    /// Slot that the gizmo outlines; Start and Load reset it to 0.
    /// </summary>
    [HideInInspector]
    public int mEditorSelectedMap = 0;

    /// <summary>
    /// Width of one slot in pixels; dividing by 100 gives world units (7.92).
    /// </summary>
    public static float kMapTemplateWidthPixels = 792.0f;

    /// <summary>
    /// Turns on the outline drawn by OnDrawGizmos.
    /// </summary>
    public bool mEditorShowEdit = false;
}
