using System;
using System.IO;
using StandIns;

namespace Example
{
    /// <summary>
    /// Plays the engine's part for the game: registers the levels and prefabs, starts level 0,
    /// then reads one command a line (see Commands) until "quit" or the end of input, and prints
    /// what the stand-ins report as it happens.
    /// Settings: SOLITAIRE_PREFS (the saved settings and stats file), SOLITAIRE_QUESTS (the
    /// quests data file), LANG (ru_RU.UTF-8 gives the Russian strings).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Report.Said += Print;
            Game game = new Game();
            game.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }
                Console.Write(game.Run(line));
            }
            return 0;
        }

        static void Print(string line)
        {
            Console.WriteLine("  * " + line);
        }
    }
}
