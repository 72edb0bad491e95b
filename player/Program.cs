// The start: plays the Unity player's part. Registers the five scenes, loads scene 0, then runs frames and feeds
// the mouse as typed commands ask (frames N, tap X Y, drag X1 Y1 X2 Y2, show, quit).
using System;
using System.Globalization;
using UnityEngine;

namespace PlayerHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            Engine.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                if (!Run(words)) Console.WriteLine("? commands: frames N | tap X Y | drag X1 Y1 X2 Y2 | show | quit");
            }
            Engine.Quit();
            return 0;
        }

        static bool Run(string[] w)
        {
            float[] n = new float[w.Length - 1];
            for (int i = 1; i < w.Length; i++)
            {
                if (!float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1])) return false;
            }
            switch (w[0])
            {
                case "frames" when n.Length == 1:
                    Scenes.Frames((int)n[0]);
                    return true;
                case "tap" when n.Length == 2:
                    Scenes.Tap(n[0], n[1]);
                    return true;
                case "drag" when n.Length == 4:
                    Scenes.Drag(n[0], n[1], n[2], n[3]);
                    return true;
                case "show" when n.Length == 0:
                    Console.Write(Scenes.Show());
                    return true;
            }
            return false;
        }
    }
}
