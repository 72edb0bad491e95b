// Scene 2, the title: GameTitle with its camera, background tree, galaxy, logo, start label, option button with the
// account card, the four popups, the shade, the sounds and the texts (notes/scenes.md section 4).
using UnityEngine;
using UnityEngine.UI;

namespace PlayerHost
{
    public static partial class Scenes
    {
        /// <summary>The title's music: silent, long enough for the intro (263 frames) and then some, so that it ends.</summary>
        const float TitleMusicSeconds = 20f;

        static void BuildTitle()
        {
            Camera cam = Cam("Camera");

            GameObject bg = Obj("bg");
            SpriteObj("rocket", bg, -1.72f, 6f);
            SpriteObj("ocean", bg, 0, -3f);
            SpriteObj("small tree", bg, 0, -5f);
            SpriteObj("tree", bg, 4.8f, -4f);
            GameObject sand = SpriteObj("sand", bg, 0, -8f);
            for (int i = 1; i <= 5; i++) SpriteObj("animal" + i, sand);

            GameObject galaxy = Obj("galaxy");
            galaxy.AddComponent<MeshFilter>();
            galaxy.AddComponent<MeshRenderer>();
            galaxy.AddComponent<GalaxySim>();

            // The option button sits at the bottom; GameTitle moves it as far from the left edge as from the bottom.
            // The account card is its child, shown and hidden with it.
            GameObject option = SpriteObj("option", null, 0, -9f);
            GameObject cardIcon = SpriteObj("card icon", option, 1.5f, 0);
            Text cardText = TitleText("card name", option, 3f, 0.3f);
            Text cardFrom = TitleText("card from", option, 3f, -0.3f);

            // Popups at the origin; the login buttons stay inside the ±4.15, ±3.95 box a tap must hit.
            GameObject logIn = SpriteObj("login");
            SpriteObj("guest", logIn, 0, 1.6f);
            SpriteObj("facebook", logIn, 0, 0);
            SpriteObj("google play", logIn, 0, -1.6f);
            GameObject logOut = SpriteObj("logout");
            SpriteObj("yes", logOut, -2f, -1.5f);
            SpriteObj("no", logOut, 2f, -1.5f);
            GameObject logging = SpriteObj("logging");
            SpriteObj("card", logging);
            GameObject logFail = SpriteObj("log fail");
            SpriteObj("back", logFail, 0, -1.5f);

            GameObject audio = Obj("audio");
            AudioSource music = Audio(Obj("music", audio), TitleMusicSeconds);
            music.Play(); // play on awake

            GameTitle title = Obj("GameTitle").AddComponent<GameTitle>();
            title.m_camera = cam;
            title.m_bg = bg;
            title.m_galaxy = galaxy;
            title.m_logo = SpriteObj("logo", null, 0, 5f);
            // Below the popup box, so that it can be tapped before and after a popup.
            title.m_start = SpriteObj("start", null, 0, -6f);
            title.m_audioStart = Audio(Obj("start sound", audio));
            title.m_music = music;
            title.m_textWelcome = TitleText("welcome", null, 0, 3f);
            title.m_textName = TitleText("name", null, 0, 2.2f);
            title.m_textDebug1 = TitleText("debug1", null, 0, -7.5f);
            title.m_textDebug2 = TitleText("debug2", null, 0, -8f);
            title.m_option = option;
            title.m_cardIcon = cardIcon;
            title.m_cardText = cardText;
            title.m_cardFrom = cardFrom;
            title.m_logIn = logIn;
            title.m_logOut = logOut;
            title.m_logging = logging;
            title.m_logFail = logFail;
            title.m_shade = SpriteObj("shade");
        }

        static Text TitleText(string name, GameObject parent, float x, float y)
        {
            return Obj(name, parent, x, y).AddComponent<Text>();
        }
    }
}
