// Plays Unity's part for the game: registers the scenes, loads the first one, runs frames and
// reads the player's hands from standard input, one command a line:
//   wait SECONDS | tap NAME | type NAME TEXT | swipe DX DY | look | quit
// Options: --data DIR (saves and settings), --channel NAME (the distribution channel).
using System;
using System.Globalization;
using System.IO;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.SceneManagement;
using zaltanix.video;

namespace IdleMarket.Example
{
    public static class Program
    {
        /// <summary>Seconds per frame while waiting.</summary>
        private const float FRAME = 0.1f;

        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IdleMarket");
            string channel = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                if (args[i] == "--channel") channel = args[i + 1];
            }
            Application.persistentDataPath = data;
            VideoAdSystem.Channel = channel ?? VideoAdSystem.Channel;

            Scenes.Register();
            SceneManager.LoadScene(0);
            Engine.RunFrame(0);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Run(line.Trim())) break;
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs one command; false on quit.</summary>
        private static bool Run(string line)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    Engine.Wait(seconds, FRAME);
                    break;
                case "tap" when words.Length >= 2:
                    string name = line.Substring(line.IndexOf(' ') + 1).Trim();
                    if (!Engine.Tap(name)) Console.WriteLine($"nothing to tap named '{name}'");
                    Engine.RunFrame(0);
                    break;
                case "type" when words.Length == 3:
                    if (!Engine.TypeText(words[1], words[2])) Console.WriteLine($"no text field named '{words[1]}'");
                    break;
                case "swipe" when words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                                                     && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy):
                    var start = new Vector2(540, 960);
                    EasyTouch.Swipe(start, new Vector2(start.x + dx, start.y + dy));
                    Engine.Wait(1, FRAME);
                    break;
                case "look":
                    Console.Write(Engine.Look());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: wait SECONDS | tap NAME | type NAME TEXT | swipe DX DY | look | quit");
                    break;
            }
            return true;
        }
    }
}
