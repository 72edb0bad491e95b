// Scene 3, level select: GameLevel with its three cameras, the top bar (gem, coin and heart panels), the item row,
// the heart and shop popups, the player marker and the prefabs it spawns (levels, planets, floating objects).
// UI objects sit in the UI camera's world (ortho 10.24 at the origin); levels in the game camera's.
using UnityEngine;

namespace PlayerHost
{
    public static partial class Scenes
    {
        static void BuildLevel()
        {
            Camera game = Cam("CameraGame", 10.24f, 0, 6);
            Camera ui = Cam("CameraUI");
            Camera planets = Cam("CameraPlanet", 10.24f, 0, 6);

            GameObject root = Obj("GameLevel");
            Seen(root, game);
            GameLevel level = root.AddComponent<GameLevel>();
            level.m_cameraGame = game;
            level.m_cameraUI = ui;
            level.m_cameraPlanet = planets;

            level.m_bg = SpriteObj("Background");
            Seen(level.m_bg, planets);

            level.m_player = SpriteObj("Player");
            Seen(level.m_player, game);
            level.m_playerPanel = SpriteObj("PlayerPanel", level.m_player, 0, 1.2f);
            level.m_playerIcon = SpriteObj("PlayerIcon", level.m_playerPanel);

            GameObject sounds = Obj("Audio");
            level.m_audioStart = Audio(sounds);
            level.m_audioClickBtn = Audio(sounds);
            level.m_audioClickTab = Audio(sounds);
            level.m_audioClickFail = Audio(sounds);
            level.m_audioHeartBeat = Audio(sounds);
            level.m_music = Audio(sounds, 120);

            GameObject top = Obj("UI");
            Seen(top, ui);
            // Gem and heart panels are placed by the game at (-/+3.65, 9.25); the coin panel sits between them.
            level.m_panelGem = Obj("PanelGem", top);
            Digits(Obj("Digits", level.m_panelGem), "Digit", 4, 0);
            SpriteObj("GemIcon", level.m_panelGem, -1.1f, 0);
            level.m_panelCoin = Obj("PanelCoin", top, 0, 9.25f);
            SpriteObj("CoinIcon", level.m_panelCoin);
            level.m_panelHeart = Obj("PanelHeart", top);
            Digits(Obj("Digits", level.m_panelHeart), "Digit", 4, 0);
            Digits(Obj("Timer", level.m_panelHeart, 0, -0.7f), "Timer", 5, 0.3f);
            SpriteObj("HeartIcon", level.m_panelHeart, -1.1f, 0);

            // The equipped items: four slots at the bottom, below the shop window (taps there don't close the item tab).
            level.m_panelItems = Obj("PanelItems", top, 0, -8.5f);
            for (int i = 0; i < 4; i++) ItemSlot<ItemPanel>("Slot" + i, level.m_panelItems, -2.25f + 1.5f * i, 0);

            level.m_shade = SpriteObj("Shade", top);
            level.m_popupHeart = HeartPopup(top);
            level.m_popupShop = ShopPopup(top);

            level.m_prefabLevel = LevelPrefab();
            level.m_prefabFocus = Engine.Prefab("Focus");
            level.m_prefabFocus.AddComponent<SpriteRenderer>().sprite = Blank("Focus");
            level.m_prefabPlanet = PlanetPrefab();
            level.m_prefabAstronaut = FloatPrefab<Astronaut>("Astronaut");
            GameObject head = SpriteObj("Head", level.m_prefabAstronaut, 0, 0.5f);
            SpriteObj("Light", head);
            level.m_prefabSatellite = FloatPrefab<Satellite>("Satellite");
            level.m_prefabMeteor = FloatPrefab<Meteor>("Meteor");
            level.m_prefabMeteorolite = new GameObject[6];
            for (int i = 0; i < 6; i++) level.m_prefabMeteorolite[i] = FloatPrefab<Meteorolite>("Meteorolite" + (i % 3 + 1));
            level.m_dragItem = Engine.Prefab("DragItem");
            level.m_dragItem.AddComponent<SpriteRenderer>().sprite = Blank("DragItem");
            ItemTree(level.m_dragItem.AddComponent<ItemPanel>());
        }

        /// <summary>A row of font-digit sprites centred on the parent, spaced apart (0: the game places them).</summary>
        static void Digits(GameObject parent, string name, int count, float space)
        {
            for (int i = 0; i < count; i++) SpriteObj(name + i, parent, (i - (count - 1) / 2f) * space, 0);
        }

        /// <summary>Level marker: StarLevel; children 0-2 stars, 3-6 number digits, 7 the marker body.</summary>
        static GameObject LevelPrefab()
        {
            GameObject prefab = Engine.Prefab("Level");
            prefab.AddComponent<StarLevel>().m_tinyStar = Blank("TinyStar");
            for (int i = 0; i < 3; i++) Obj("Star" + i, prefab, (i - 1) * 0.5f, 0.7f).AddComponent<SpriteRenderer>().sprite = Blank("StarEmpty");
            Digits(prefab, "Digit", 4, 0);
            SpriteObj("Marker", prefab);
            return prefab;
        }

        /// <summary>Planet: children 0 ball (child 0 sprite), 1 cover (child 0 sprite, child 1 mask), 2 tank, 3 bolt.</summary>
        static GameObject PlanetPrefab()
        {
            GameObject prefab = Engine.Prefab("Planet");
            Planet planet = prefab.AddComponent<Planet>();
            planet.m_textureBall = new[] { new Texture2D(128, 128) { name = "PlanetBall" } };
            planet.m_textureCover = new[] { new Texture2D(128, 128) { name = "PlanetCover" } };
            SpriteObj("Ball", Obj("Roll", prefab));
            GameObject cover = Obj("Cover", prefab);
            SpriteObj("Shadow", cover);
            Obj("Mask", cover).AddComponent<SpriteMask>();
            SpriteObj("Tank", prefab);
            SpriteObj("Bolt", prefab);
            return prefab;
        }

        static GameObject FloatPrefab<T>(string name) where T : GalaxyFloat
        {
            GameObject prefab = Engine.Prefab(name);
            prefab.AddComponent<T>();
            prefab.AddComponent<SpriteRenderer>().sprite = Blank(name);
            return prefab;
        }

        /// <summary>An item panel: every node has a sprite; children 0 icon (with count and sign), 1 badge,
        /// 2-3 count digits, 4 shadow. The icons are the seven items' sprites.</summary>
        static T ItemSlot<T>(string name, GameObject parent, float x, float y) where T : ItemPanel
        {
            T panel = SpriteObj(name, parent, x, y).AddComponent<T>();
            ItemTree(panel);
            return panel;
        }

        static void ItemTree(ItemPanel panel)
        {
            GameObject go = panel.gameObject;
            GameObject icon = SpriteObj("Icon", go);
            SpriteObj("ItemNum", icon, 0.3f, -0.3f);
            SpriteObj("SignNum", icon, 0.45f, -0.3f);
            SpriteObj("Badge", go, 0.45f, 0.45f);
            SpriteObj("Extra0", go, 0.35f, 0.45f);
            SpriteObj("Extra1", go, 0.6f, 0.45f);
            SpriteObj("ShadowItem", go, 0, -0.1f);
            panel.m_addStep1 = Blank("add_step1");
            panel.m_addStep3 = Blank("add_step3");
            panel.m_addStep5 = Blank("add_step5");
            panel.m_sunGlasses = Blank("sun_glasses");
            panel.m_windGlasses = Blank("wind_glasses");
            panel.m_ghost = Blank("ghost");
            panel.m_ufo = Blank("ufo");
        }

        /// <summary>Refill popup, ±4.15 x ±3.95: children 0 window, 1 video button (cover), 2 its spinner, 3 gem button.
        /// The buttons are hit in the row 1.85 to 3.6 below the centre.</summary>
        static GameObject HeartPopup(GameObject parent)
        {
            GameObject popup = Obj("PopupHeart", parent);
            SpriteObj("Window", popup);
            SpriteObj("VideoButton", popup, 1.95f, -2.7f);
            SpriteObj("VideoSpinner", popup, 1.95f, -2.7f);
            SpriteObj("GemButton", popup, -1.95f, -2.7f);
            return popup;
        }

        /// <summary>Shop popup, x -4.75..4.65, y ±7.35: children 0 window, 1 tabs (marker, gem, coin, items; taps above
        /// 5.65 pick gem left, items right), 2 gem page (video button, spinner), 3 and 4 unused pages, 5 items page
        /// (items, slots, frame, details, buy button with two price digits).</summary>
        static GameObject ShopPopup(GameObject parent)
        {
            GameObject popup = Obj("PopupShop", parent);
            SpriteObj("Window", popup);
            GameObject tabs = Obj("Tabs", popup, 0, 6.5f);
            SpriteObj("TabMarker", tabs);
            SpriteObj("TabGem", tabs, -2.4f, 0);
            SpriteObj("TabCoin", tabs, 0, 0);
            SpriteObj("TabItems", tabs, 2.4f, 0);

            GameObject gems = Obj("PageGem", popup);
            SpriteObj("VideoButton", gems, 0, -1);
            SpriteObj("VideoSpinner", gems, 0, -1);
            Obj("PageCoin", popup);
            Obj("PageCoin2", popup);

            GameObject items = Obj("PageItems", popup);
            GameObject left = Obj("Items", items);
            GameObject middle = Obj("Slots", items);
            for (int i = 0; i < 15; i++)
            {
                float x = -3.2f + 1.6f * (i % 5);
                float y = 4.2f - 1.6f * (i / 5);
                SpriteObj("Slot" + i, middle, x, y);
                if (i < 7) ItemSlot<Item>("Item" + i, left, x, y);
            }
            SpriteObj("Frame", items);
            GameObject details = Obj("Details", items, 0, -1.2f);
            for (int i = 0; i < 7; i++) SpriteObj("Detail" + i, details);
            GameObject buy = SpriteObj("Buy", items, 0, -3.5f);
            SpriteObj("BuyButton", buy);
            SpriteObj("Price0", buy, -0.15f, 0);
            SpriteObj("Price1", buy, 0.15f, 0);
            return popup;
        }
    }
}
