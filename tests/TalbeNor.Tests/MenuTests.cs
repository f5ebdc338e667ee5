/*
 * Drives the menus through GameRun scripts, checking the lines each show snapshot printed. A
 * script mixes pad buttons, stick moves, frame counts that let the game advance, and show to
 * capture a snapshot.
 */
using System.Linq;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// The menus, driven from the console pad as a player would.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void StartShowsTheMainMenuOverTheBackgroundWithBloomAndTheMenuSong()
        {
            // After 100 frames the splash image is still up, before the menus have loaded.
            string[] aSplash = GameRun.LastShow(GameRun.Run("100\nshow\n"));
            Assert.Contains("image: Images\\NinjaFever_big", aSplash);

            string[] aShow = GameRun.LastShow(GameRun.Run(GameRun.ToMenu + "show\n"));
            foreach (string sEntry in new[] { "Play", "Hall of Fame", "Credits", "Exit" })
                Assert.Contains("text: " + sEntry, aShow);
            // Besides the menu entries, the snapshot must list the island and cloud models, the
            // ocean shader, the three bloom passes and the menu song.
            Assert.Contains(aShow, l => l.StartsWith("model: Models\\Islands\\isla"));
            Assert.Contains("model: Models\\Sky\\clouds_high at (0.0, 0.0, 0.0)", aShow);
            Assert.Contains("effect: Water\\OceanShader2D", aShow);
            Assert.Contains("effect: Effects\\BloomExtract", aShow);
            Assert.Contains("effect: Effects\\GaussianBlur", aShow);
            Assert.Contains("effect: Effects\\BloomCombine", aShow);
            Assert.Contains("song: Audio\\menu", aShow);
        }

        [Fact]
        public void UpFromTheFirstEntryWrapsToExitWhichAsksAndOkEndsTheProgram()
        {
            // Up from Play wraps to Exit. The first A opens the question, and the second, on Ok,
            // ends the game before the last show, so only one snapshot is printed.
            string sOutput = GameRun.Run(GameRun.ToMenu + "DPadUp\nA\n30\nshow\nA\n30\nshow\n");

            Assert.Single(GameRun.Shows(sOutput));
            Assert.Contains("text: Are you sure you want to exit?", GameRun.LastShow(sOutput));
        }

        [Fact]
        public void CancelOnTheMainMenuAsksAndCancelStays()
        {
            // B opens the exit question, and a second B cancels it, leaving the main menu up.
            string sOutput = GameRun.Run(GameRun.ToMenu + "B\n30\nshow\nB\n30\nshow\n");

            Assert.Contains("text: Are you sure you want to exit?", GameRun.Shows(sOutput)[0]);
            string[] aShow = GameRun.Shows(sOutput)[1];
            Assert.DoesNotContain("text: Are you sure you want to exit?", aShow);
            Assert.Contains("text: Main Menu", aShow);
        }

        [Fact]
        public void CreditsCoverTheMenuScrollAndBReturns()
        {
            // The left stick moves down the menu as the pad does.
            string sOutput = GameRun.Run(GameRun.ToMenu + "Left=0,-1\nDPadDown\nA\n30\nshow\nB\n30\nshow\n");

            // The credits replace the menu rather than drawing over it, and B brings the menu back
            // without them.
            string[] aCredits = GameRun.Shows(sOutput)[0];
            Assert.Contains("text: GAME DESIGN", aCredits);
            Assert.Contains("image: Images\\AvatarFly", aCredits);
            Assert.DoesNotContain("text: Play", aCredits);
            string[] aMenu = GameRun.Shows(sOutput)[1];
            Assert.Contains("text: Play", aMenu);
            Assert.DoesNotContain("text: GAME DESIGN", aMenu);
        }

        [Fact]
        public void TheStoreRefusesThePurchaseAndTheSignInBoxShows()
        {
            // In trial mode the main menu offers the full game. X starts the purchase, which ends
            // in the sign-in message.
            var aShows = GameRun.Shows(GameRun.Run(GameRun.ToMenu + "show\nX\n30\nshow\n"));

            Assert.Contains("text: Get Full Game", aShows[0]);
            Assert.Contains("text: Sign In with a LIVE profile\\n to purchase the game.", aShows[1]);
        }

        [Fact]
        public void PauseStopsTheGameAndContinueRestartAndExitWork()
        {
            // Snapshots 0 and 1 are paused twenty frames apart, 2 follows Continue, and 3 and 4
            // follow Restart. Snapshot 5 is Exit's question, and 6 is the menu after Ok.
            string sOutput = GameRun.Run(GameRun.ToFlight + "60\n" +
                "Start\n40\nshow\n20\nshow\nA\n40\nshow\n" +              // Continue
                "Start\n40\nDPadDown\nA\n40\nshow\n20\nshow\n" +          // Restart
                "Start\n40\nDPadDown\nDPadDown\nA\n30\nshow\nA\n200\nshow\n"); // Exit, Ok
            var aShows = GameRun.Shows(sOutput);
            // Each flight snapshot must hold exactly one avatar position line, since Single throws
            // otherwise.
            System.Func<int, string> avatar = i => aShows[i].Single(l => l.StartsWith("avatar at"));

            Assert.Contains("text: Paused", aShows[0]);
            Assert.Contains("text: Restart", aShows[0]);
            // While paused the avatar does not move; after Continue it does.
            Assert.Equal(avatar(0), avatar(1));
            Assert.DoesNotContain("text: Paused", aShows[2]);
            Assert.NotEqual(avatar(1), avatar(2));
            // Just after Restart the clock reads 0:29", and twenty frames later the avatar has
            // moved.
            Assert.Contains("text: 0:29\"", aShows[3]);
            Assert.NotEqual(avatar(3), avatar(4));
            Assert.Contains("text: Do you really want to leave?", aShows[5]);
            Assert.Contains("text: Main Menu", aShows[6]);
            Assert.Contains("song: Audio\\menu", aShows[6]);
        }

        [Fact]
        public void SigningOutDuringPlayReturnsToTheMainMenu()
        {
            // The signout command during flight sends the game back to the main menu, where no
            // avatar is drawn.
            string[] aShow = GameRun.LastShow(GameRun.Run(GameRun.ToFlight + "signout\n100\nshow\n"));

            Assert.Contains("text: Main Menu", aShow);
            Assert.DoesNotContain(aShow, l => l.StartsWith("avatar at"));
        }
    }
}
