/*
 * Each test feeds a console script of numbers, button names and `show` lines to GameRun.Run,
 * starting from the GameRun.ToFlight or GameRun.ToMenu prefix. It then splits the output into
 * shows, each an array of lines, and asserts on their HUD text, model, image, effect and song
 * lines. The save tests pass a fresh home from GameRun.NewHome, so Highscores.txt lands in that
 * home's SavedGames/AvatarFly folder and starts empty. The long trial-play test uses an Autopilot
 * as the reader and checks the shows it collected.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// Flying: the HUD, rings and clocks, steering, stereo, bloom and the end of a game.
    /// </summary>
    public class FlightTests
    {
        /// <summary>
        /// Gets the three coordinates from the first line starting with sPrefix, parsed in the
        /// invariant culture. For example, "avatar at (1.5, 2, -3)" gives [1.5, 2, -3]. First
        /// throws if no line matches.
        /// </summary>
        private static float[] Position(string[] aShow, string sPrefix)
        {
            Match match = Regex.Match(aShow.First(l => l.StartsWith(sPrefix)), @"\((\S+), (\S+), (\S+)\)");
            return Enumerable.Range(1, 3).Select(i => float.Parse(match.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void FlyingStraightScoresTheFirstRingAndAMissResetsTheCombo()
        {
            // Three shows: one at the start, one after 330, and one after 200 more.
            var aShows = GameRun.Shows(GameRun.Run(GameRun.ToFlight + "show\n330\nshow\n200\nshow\n"));

            string[] aStart = aShows[0];
            Assert.Contains("text: Score: 0", aStart);
            Assert.Contains("text: Level 1", aStart);
            Assert.Contains("text: Combo", aStart);
            Assert.Contains("image: Images\\sand_clock", aStart);
            Assert.Contains("song: Audio\\supertema", aStart);
            Assert.Equal(30, aStart.Count(l => l.StartsWith("model: Models\\aro at")));
            Assert.Contains(aStart, l => l.StartsWith("model: Models\\reloj_bronce at"));
            float[] afAvatar = Position(aStart, "avatar at");
            // A ring sits at the avatar's X and Y, formatted to one decimal, so flying without
            // steering meets it.
            Assert.Contains(aStart, l => l.StartsWith(FormattableString.Invariant($"model: Models\\aro at ({afAvatar[0]:0.0}, {afAvatar[1]:0.0}, ")));

            Assert.Contains("text: Score: 10", aShows[1]);
            // Ring 1 is missed, so ring 2 scores at combo 1 again: 10 + 10.
            Assert.Contains("text: Score: 20", aShows[2]);
        }

        [Fact]
        public void TheYButtonFlipsVerticalSteering()
        {
            // Three shows: at the start, after the stick is held up, and after Y and the same
            // stick again.
            var aShows = GameRun.Shows(GameRun.Run(GameRun.ToFlight + "show\n30 Left=0,1\nshow\nY\n30 Left=0,1\nshow\n"));

            float[] afY = aShows.Select(s => Position(s, "avatar at")[1]).ToArray();
            // The stick at (0,1) is up, so the avatar's Y must fall by more than 5.
            Assert.True(afY[1] < afY[0] - 5, "stick up dives");
            Assert.True(afY[2] > afY[1] + 5, "inverted, stick up climbs");
        }

        [Fact]
        public void StereoTogglesAndCyclesTheSixFormats()
        {
            // LeftTrigger switches stereo on and off, and RightTrigger moves to the next format.
            // From Combine, one press gives LeftRight and five more come back to Combine, so six
            // presses make a full cycle.
            var aShows = GameRun.Shows(GameRun.Run(GameRun.ToFlight + "show\nLeftTrigger\nshow\nRightTrigger\nshow\n" +
                "RightTrigger\nRightTrigger\nRightTrigger\nRightTrigger\nRightTrigger\nshow\nLeftTrigger\nshow\n"));

            Assert.DoesNotContain(aShows[0], l => l.StartsWith("effect: Stereo"));
            Assert.Contains("effect: Stereo/Combine", aShows[1]);
            Assert.Contains("image: Images\\glasses", aShows[1]);
            Assert.Contains("image: Right RenderTarget", aShows[1]);
            Assert.Contains("effect: Stereo/LeftRight", aShows[2]);
            Assert.Contains("image: Images\\stereo_LR", aShows[2]);
            Assert.Contains("effect: Stereo/Combine", aShows[3]);
            Assert.DoesNotContain(aShows[4], l => l.StartsWith("effect: Stereo"));
        }

        [Fact]
        public void WhenTimeRunsOutTheScoreIsSavedAndRetryStartsAgain()
        {
            string sHome = GameRun.NewHome();
            // 2400 lets the time run out, then A picks Retry.
            var aShows = GameRun.Shows(GameRun.Run(GameRun.ToFlight + "2400\nshow\nA\n100\nshow\n", sHome));

            Assert.Contains("text: Game Over", aShows[0]);
            Assert.Contains("text: Retry", aShows[0]);
            Assert.Contains("text: Exit", aShows[0]);
            Assert.Contains("text: Get the Full Game for Unlimited gameplay!", aShows[0]);
            string[] asSaved = File.ReadAllLines(Path.Combine(sHome, "SavedGames", "AvatarFly", "Highscores.txt"));
            // One saved line: a leading number, then the user name, 50 and 1, each followed by a
            // semicolon.
            Assert.Matches("^[0-9]+;" + Environment.UserName + ";50;1;$", Assert.Single(asSaved));
            Assert.Contains("text: Score: 0", aShows[1]);
            Assert.DoesNotContain("text: Game Over", aShows[1]);
        }

        [Fact]
        public void ABestLastsAndOnlyABetterScoreIsNewInTheFullGame()
        {
            string sHome = GameRun.NewHome();
            string[] aFirst = GameRun.LastShow(GameRun.Run(GameRun.ToFlight + "2400\nshow\n", sHome, false));
            Assert.Contains("text:             Congratulations!\\nYou have reached a new High Score!", aFirst);
            Assert.DoesNotContain("text: Get Full Game", aFirst);

            // The second run uses the same home: DPadDown and A open the high-score list, B goes
            // back, and DPadUp and A start a game that ends with the same score. The file still
            // holds one line.
            var aShows = GameRun.Shows(GameRun.Run(GameRun.ToMenu + "DPadDown\nA\n30\nshow\nB\n30\nDPadUp\nA\n2520\nshow\n", sHome, false));
            Assert.Contains("text: " + Environment.UserName, aShows[0]);
            Assert.Contains("text: 50", aShows[0]);
            Assert.Contains("text: Try again to beat your High Score!", aShows[1]);
            Assert.Single(File.ReadAllLines(Path.Combine(sHome, "SavedGames", "AvatarFly", "Highscores.txt")));
        }

        [Fact]
        public void RingsScoreByLevelAndComboClocksByComboAndTrialPlayEndsPastLevelFive()
        {
            // Stops at the first show with Game Over, or once the 12000-frame budget is spent.
            Autopilot pilot = new Autopilot(GameRun.ToFlight, s => s.Contains("text: Game Over"), 12000);
            GameRun.Run(pilot);

            long[] aiScores = pilot.Shows.Select(s => Autopilot.Value(s, "Score: ")).Distinct().ToArray();
            // Distinct scores in order: the second ring adds 20 after the first ring's 10.
            Assert.Equal(new long[] { 0, 10, 30 }, aiScores.Take(3));
            // A clock between rings gives 50 points times the combo it meets.
            Assert.Contains(Enumerable.Range(1, pilot.Shows.Count - 1), i =>
                Autopilot.Value(pilot.Shows[i], "x") == Autopilot.Value(pilot.Shows[i - 1], "x") &&
                Autopilot.Value(pilot.Shows[i], "Score: ") - Autopilot.Value(pilot.Shows[i - 1], "Score: ") == 50 * Autopilot.Value(pilot.Shows[i], "x"));
            long[] aiLevels = pilot.Shows.Select(s => Autopilot.Value(s, "Level ")).Distinct().ToArray();
            // The levels run 1 to 6 with none skipped, and the game ends once level 6 is reached.
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, aiLevels);
            string[] aEnd = pilot.Shows.Last();
            Assert.Contains("text: Game Over", aEnd);
            Assert.Contains("text: Get the Full Game for Unlimited gameplay!", aEnd);
        }

        [Fact]
        public void BloomBlursWithNormalisedGaussianWeights()
        {
            GameRun.Run(GameRun.ToMenu);
            // Reads the 15 SampleWeights the GaussianBlur effect holds after the game reaches the
            // menu.
            float[] afWeights = GameRun.LastGame.Content.Load<Effect>("Effects\\GaussianBlur").Parameters["SampleWeights"].GetValueSingleArray(15);

            // The weights sum to 1 within four decimal places.
            Assert.Equal(1.0f, afWeights.Sum(), 4);
            // With i = 1, 3, …, 13, weights i and i+1 form a pair and must be equal. Each pair
            // must be smaller than the one before it, or than the centre weight 0 for the first
            // pair, so the weights fall off symmetrically from the centre.
            for (int i = 1; i < 15; i += 2)
            {
                Assert.Equal(afWeights[i], afWeights[i + 1]);
                Assert.True(afWeights[i] < (i == 1 ? afWeights[0] : afWeights[i - 1]));
            }
        }
    }
}
