using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeNor.Tests
{
    /// <summary>
    /// Runs the game as Program does, with a console-pad script as standard input, and reads back
    /// what `show` printed. Each run gets its own HOME, so saved scores start empty.
    /// </summary>
    public static class GameRun
    {
        /// <summary>
        /// The script that reaches the main menu: the splash fades, then the menus load.
        /// </summary>
        public const string ToMenu = "300\n";

        /// <summary>
        /// From the main menu into flight: Play, then the loading and the screen transition.
        /// </summary>
        public const string ToFlight = ToMenu + "A\n120\n";

        public static string NewHome()
        {
            string sHome = Path.Combine(Path.GetTempPath(), "talbenor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sHome);
            return sHome;
        }

        public static string Run(string sScript, string sHome = null, bool bTrial = true)
        {
            return Run(new StringReader(sScript), sHome, bTrial);
        }

        /// <summary>
        /// What the running game has written so far.
        /// </summary>
        public static StringWriter Output;

        /// <summary>
        /// The game of the last run, for reading back what it loaded.
        /// </summary>
        public static Game1 LastGame;

        public static string Run(TextReader input, string sHome = null, bool bTrial = true)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            StringWriter output = Output = new StringWriter();
            try
            {
                Environment.SetEnvironmentVariable("HOME", sHome ?? NewHome());
                Guide.SimulateTrialMode = bTrial;
                Console.SetIn(input);
                Console.SetOut(output);
                using (Game1 game = LastGame = new Game1())
                {
                    game.Run();
                }
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                Environment.SetEnvironmentVariable("HOME", oldHome);
                Guide.SimulateTrialMode = true;
            }
            return output.ToString();
        }

        /// <summary>
        /// The lines of each `show`, in order.
        /// </summary>
        public static List<string[]> Shows(string sOutput)
        {
            List<string[]> aShows = new List<string[]>();
            List<string> aCurrent = null;
            foreach (string sLine in sOutput.Split('\n').Select(l => l.TrimEnd('\r')))
            {
                if (sLine.StartsWith("frame "))
                    aCurrent = new List<string>();
                else if (sLine == "end" && aCurrent != null)
                {
                    aShows.Add(aCurrent.ToArray());
                    aCurrent = null;
                }
                else if (aCurrent != null)
                    aCurrent.Add(sLine);
            }
            return aShows;
        }

        public static string[] LastShow(string sOutput)
        {
            return Shows(sOutput).Last();
        }
    }
}
