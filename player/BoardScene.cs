// Scene 4 "4) GAME": the board (GridMap with its cameras, water, sounds and prefabs), the in-level overlay (GameUI with
// its panels, item slots, help box, pause menu and sunglasses picker), the win and lose panels and the game atlas.
using System.Reflection;
using UnityEngine;
using UnityEngine.U2D;

namespace PlayerHost
{
    public static partial class Scenes
    {
        /// <summary>Names the game asks of the game atlas: goal icons, octopus and oiler colours.</summary>
        static readonly string[] s_atlasNames =
        {
            "CS01", "CS02", "CS03", "CS04", "CS05", "CS06", "BOX2", "CAGE", "DRT1", "GOR1", "ICE1", "JLY2",
            "GRASS", "GRAS", "KITTY", "BUBBLE", "HEADBAND", "PENGUIN", "SOCR", "CSGT", "RPGN", "ROCK", "IRON",
            "OCT1", "OCT2", "OCT3", "OCT4", "OCT5", "OCT6", "OIL1", "OIL2", "OIL3", "OIL4", "OIL5", "OIL6",
        };

        /// <summary>
        /// Builds the board side first, then the overlay. That covers the cameras and layer
        /// sprites, the water object, one audio child per AudioSource field, the prefabs and the
        /// atlas, and last the GameUI, which is stored back on the map.
        /// </summary>
        static void BuildGame()
        {
            // The board comes first: its Awake builds the font sprites the item slots of GameUI use.
            GameObject board = Obj("GridMap");
            GridMap map = board.AddComponent<GridMap>();
            map.m_boardRange = 9;
            // The four board cameras share one size argument; CameraBG alone takes Cam's default.
            map.m_cameraGame = Cam("CameraGame", 5.76f);
            map.m_cameraShadow = Cam("CameraShadow", 5.76f);
            map.m_cameraWater = Cam("CameraWater", 5.76f);
            map.m_cameraVFX = Cam("CameraVFX", 5.76f);
            map.m_cameraBG = Cam("CameraBG");
            Seen(board, map.m_cameraGame);
            map.m_bg = SpriteObj("BG");
            Seen(map.m_bg, map.m_cameraBG);
            map.m_shuffle = SpriteObj("Shuffle");
            Seen(map.m_shuffle, map.m_cameraGame);
            map.m_shade = SpriteObj("ShadeGame");
            Seen(map.m_shade, map.m_cameraGame);

            GameObject water = Obj("Water");
            water.AddComponent<MeshFilter>();
            water.AddComponent<MeshRenderer>();
            map.m_water = water.AddComponent<WaterSim>();
            Seen(water, map.m_cameraWater);

            GameObject sounds = Obj("GameAudio");
            // Each public AudioSource field of GridMap gets a child of GameAudio named after the
            // field, so a new public AudioSource field is filled with no change here.
            foreach (FieldInfo field in typeof(GridMap).GetFields())
            {
                if (field.FieldType == typeof(AudioSource)) field.SetValue(map, Audio(Obj(field.Name, sounds)));
            }

            BuildBoardPrefabs(map);
            BuildPartPrefabs(map);

            SpriteAtlas atlas = new SpriteAtlas { name = "Game" };
            // The atlas holds only the names in s_atlasNames, each as a blank sprite, so any name
            // the game asks for must be listed there.
            foreach (string name in s_atlasNames) atlas.Add(Blank(name));
            Obj("MyAtlas").AddComponent<MyAtlas>().m_atlasGame = atlas;

            // Built last, once the board and its prefabs exist; BuildGameUI also points the UI
            // back at the map, so the two reference each other.
            map.m_ui = BuildGameUI(map);
        }

        /// <summary>
        /// Builds every overlay object and ties it to one UI camera, then returns the GameUI with
        /// its sprites, panels and menus set; the map is only stored, on both GameUI and GameWin.
        /// </summary>
        static GameUI BuildGameUI(GridMap map)
        {
            Camera cam = Cam("CameraUI");
            GameObject root = Obj("GameUI");
            GameUI ui = root.AddComponent<GameUI>();
            ui.m_map = map;
            ui.m_cameraUI = cam;
            GameObject sounds = Obj("UIAudio");
            ui.m_audioClickBtn = Audio(Obj("ClickBtn", sounds));
            ui.m_audioClickTab = Audio(Obj("ClickTab", sounds));
            ui.m_audioClickFail = Audio(Obj("ClickFail", sounds));

            // Child 0: goals (3 slots of 3 digits and an icon), score (6 digits), stars (3, a spare, the bar).
            GameObject panelT = Obj("PanelT", root, 0, -1.2f);
            GameObject goals = Obj("Goals", panelT);
            // Each goal slot puts its three digits 0.45 below the slot and its icon 0.1 above.
            for (int i = 0; i < 3; i++)
            {
                GameObject slot = Obj("Goal" + i, goals);
                for (int d = 0; d < 3; d++) SpriteObj("Digit" + d, slot, 0, -0.45f);
                SpriteObj("Icon", slot, 0, 0.1f);
            }
            GameObject score = Obj("Score", panelT, 0, 0.5f);
            for (int i = 0; i < 6; i++) SpriteObj("ScoreDigit" + i, score);
            GameObject stars = Obj("Stars", panelT, -1.8f, -0.2f);
            // The x offsets i*0.5-0.5 give -0.5, 0 and 0.5, centring the three stars.
            for (int i = 0; i < 3; i++) SpriteObj("TinyStar" + i, stars, i * 0.5f - 0.5f, 0);
            Obj("BarBack", stars);
            SpriteObj("Bar", stars, -1, -0.5f);
            // Child 1: the step counter; 2: the menu anchor; 3: unused; 4: the item slots.
            GameObject panelL = Obj("PanelL", root, 0, -1.2f);
            SpriteObj("Step1", panelL, -0.3f, 0);
            SpriteObj("Step2", panelL, 0.3f, 0);
            GameObject panelR = Obj("PanelR", root, 0, -1.2f);
            SpriteObj("MenuIcon", panelR);
            // Holds child index 3, so that Items stays at 4 as the comment above lists.
            Obj("Spare", root);
            GameObject items = Obj("Items", root);
            // x = i*2-3 spaces the four slots at -3, -1, 1 and 3.
            for (int i = 0; i < 4; i++) ItemSlot<ItemPanel>("ItemSlot", items, i * 2 - 3, 0);

            ui.m_spriteStepNum = new Sprite[10];
            // The index equals the digit: Step0 to Step9.
            for (int i = 0; i < 10; i++) ui.m_spriteStepNum[i] = Blank("Step" + i);
            // Index 0 is the off star, 1 the on star.
            ui.m_spriteTinyStar = new[] { Blank("TinyStarOff"), Blank("TinyStarOn") };
            ui.m_textureBarLight = new Texture2D(256, 16) { name = "BarLight" };
            ui.m_shade = SpriteObj("ShadeUI");
            ui.m_shade.transform.localScale = new Vector3(12, 21, 1);

            GameObject win = Obj("Win");
            GameWin gameWin = win.AddComponent<GameWin>();
            gameWin.m_map = map;
            gameWin.m_spStar = new[] { Blank("WinStar0"), Blank("WinStar1"), Blank("WinStar2"), Blank("WinStar3") };
            GameObject winScore = Obj("WinScore", win, 0, -2);
            for (int i = 0; i < 6; i++) SpriteObj("WinDigit" + i, winScore).AddComponent<CharObj>();
            SpriteObj("WinStars", win, 0, 2);
            for (int i = 0; i < 3; i++) SpriteObj("WinMark" + i, win);
            // Engine's Awaken skips inactive trees, so neither end panel gets Awake when the scene
            // loads.
            win.SetActive(false);
            ui.m_objWIN = win;
            GameObject lose = SpriteObj("Lose");
            lose.AddComponent<GameLose>();
            lose.SetActive(false);
            ui.m_objLOSE = lose;

            ui.m_info = BuildInfo();

            // The menu buttons: 0 resume, 1 retry, 2 help, 3 back, 1.6 apart inside the +-4.15 x +-3.95 box.
            ui.m_menu = SpriteObj("Menu");
            string[] buttons = { "Resume", "Retry", "Help", "Back" };
            // y = 2.4 - i*1.6 puts Resume at 2.4, Retry at 0.8, Help at -0.8 and Back at -2.4.
            for (int i = 0; i < 4; i++) SpriteObj(buttons[i], ui.m_menu, 0, 2.4f - i * 1.6f);

            ui.m_sunglasses = SpriteObj("SunglassesPicker");
            // The two arrows sit 1.25 to either side of the picker.
            ui.m_arrow1 = SpriteObj("ArrowLeft", ui.m_sunglasses, -1.25f, 0);
            ui.m_arrow2 = SpriteObj("ArrowRight", ui.m_sunglasses, 1.25f, 0);

            // Only these seven trees are tied to the UI camera; the board objects were tied to the
            // board cameras in BuildGame.
            foreach (GameObject go in new[] { root, ui.m_shade, win, lose, ui.m_info, ui.m_menu, ui.m_sunglasses }) Seen(go, cam);
            return ui;
        }

        /// <summary>The help box: a nine-slice frame and the four tutorial boards.</summary>
        static GameObject BuildInfo()
        {
            GameObject info = Obj("Info");
            info.AddComponent<InfoBox>();
            GameObject wall = Obj("Wall", info);
            // One frame piece per slice, Wall0 to Wall8.
            for (int i = 0; i < 9; i++) SpriteObj("Wall" + i, wall);
            // The grid is a detached prefab, which Engine never sends messages; all four guide
            // boards share it through m_prefabGrid.
            GameObject grid = Engine.Prefab("GuideGrid");
            grid.AddComponent<SpriteRenderer>().sprite = Blank("GuideGrid");
            // Colours per row, top first; the key piece is what the match makes.
            Guide<Line3>(info, grid, 5.2f, new[] { "131", "212" }, null, 0, null);
            Guide<Line4>(info, grid, 2.4f, new[] { "1211", "3134" }, "CS11", 1, "Sunglasses");
            Guide<Line5>(info, grid, -0.4f, new[] { "11211", "34153" }, "CSGT", 2, null);
            Guide<LineL>(info, grid, -4.0f, new[] { "1211", "3145", "4152" }, "CS31", 1, "Windglasses");
            return info;
        }

        /// <summary>
        /// Lays out one guide board at 0.6 scale, with one ChessBasic piece per digit named CS0
        /// plus that digit and centred on the board, then adds the key piece over the top row.
        /// </summary>
        static void Guide<T>(GameObject info, GameObject grid, float y, string[] rows, string key, int keyColumn, string keyAddOn) where T : GuideLine
        {
            GameObject board = Obj(typeof(T).Name, info, 0, y);
            board.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            board.AddComponent<T>().m_prefabGrid = grid;
            // The width comes from the first row, so every row must be at least that long or
            // rows[j][i] throws IndexOutOfRangeException.
            int w = rows[0].Length;
            int h = rows.Length;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    // Cells are 1.28 apart around the centre. For LineL, with w 4 and h 3, x runs
                    // -1.92, -0.64, 0.64, 1.92 and y runs 1.28, 0, -1.28; a digit 3 gives CS03.
                    SpriteObj("CS0" + rows[j][i], board, (i - (w - 1) / 2f) * 1.28f, ((h - 1) / 2f - j) * 1.28f).AddComponent<ChessBasic>();
                }
            }
            if (key == null) return;
            // The key piece appears where the swapped piece completes the top row.
            GameObject keyPiece = SpriteObj(key, board, (keyColumn - (w - 1) / 2f) * 1.28f, ((h - 1) / 2f) * 1.28f);
            // A CSGT key gets ChessGhost; any other key gets ChessBasic.
            if (key == "CSGT") keyPiece.AddComponent<ChessGhost>();
            else keyPiece.AddComponent<ChessBasic>();
            // The add-on sprite is made a child of the key piece.
            if (keyAddOn != null) SpriteObj(keyAddOn, keyPiece);
        }
    }
}
