/*
 * Checks the Hall of Fame, the saved score table and score packets. Some tests write a
 * Highscores.txt into a fresh HOME, run the game from a pad script and read back its shows. The
 * others call Highscore's Encode, Decode, Write and Read directly, with Score and HomeWith
 * building the entries and saved files.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// The Hall of Fame, the saved table and the scores sent over the network.
    /// </summary>
    public class HighscoreTests
    {
        /// <summary>
        /// Builds a score dated the given day of January 2010 with an empty message, so tests can
        /// order ties by date.
        /// </summary>
        private static Highscore Score(string sGamer, long lScore, long lLevel, int iDay)
        {
            Highscore score = new Highscore();
            score.When = new DateTime(2010, 1, iDay);
            score.Gamer = sGamer;
            score.Score = lScore;
            score.Level = lLevel;
            score.Message = "";
            return score;
        }

        private static string HomeWith(params Highscore[] aScores)
        {
            string sHome = GameRun.NewHome();
            string sFolder = Path.Combine(sHome, "SavedGames", "AvatarFly");
            Directory.CreateDirectory(sFolder);
            // Adds two lines that are not valid encoded scores, so each run that loads this file
            // also has to get past unreadable entries.
            File.WriteAllLines(Path.Combine(sFolder, "Highscores.txt"),
                aScores.Select(s => s.Encode()).Concat(new[] { "not;a;score", "x;gamer;1;1;" }));
            return sHome;
        }

        [Fact]
        public void TheHallOfFameListsSavedScoresBestFirstTenAPage()
        {
            // With no saved scores, the Hall of Fame shows an invitation instead of a table.
            string[] aEmpty = GameRun.LastShow(GameRun.Run(GameRun.ToMenu + "DPadDown\nA\n30\nshow\n"));
            Assert.Contains("text: Play Online and reach the High Score!", aEmpty);

            // Ties go to the higher level, then to the later date.
            Highscore[] aScores = Enumerable.Range(1, 10).Select(i => Score("g" + i, i * 100, 1, i))
                .Concat(new[] { Score("late", 500, 2, 20), Score("early", 500, 2, 2) }).ToArray();
            // Stick right moves to the next page, a second right stays on the last page, and stick
            // left goes back; each show comes ten frames after the move.
            var aShows = GameRun.Shows(GameRun.Run(GameRun.ToMenu + "DPadDown\nA\n30\nshow\nLeft=1,0\n10\nshow\nLeft=1,0\n10\nshow\nLeft=-1,0\n10\nshow\n",
                HomeWith(aScores)));

            string[] asFirstPage = aShows[0].Where(l => l.StartsWith("text: g") || l.StartsWith("text: late") || l.StartsWith("text: early")).ToArray();
            // g10 to g6 score 1000 to 600. The three scores of 500 then order as late (level 2,
            // day 20), early (level 2, day 2) and g5 (level 1). Substring(6) drops the "text: "
            // prefix.
            Assert.Equal(new[] { "g10", "g9", "g8", "g7", "g6", "late", "early", "g5", "g4", "g3" }, asFirstPage.Select(l => l.Substring(6)));
            Assert.Contains("text: > 1/2", aShows[0]);
            Assert.Contains("text: g2", aShows[1]);
            Assert.Contains("text: g1", aShows[1]);
            Assert.DoesNotContain("text: g3", aShows[1]);
            Assert.Contains("text: < 2/2", aShows[1]);
            Assert.Contains("text: < 2/2", aShows[2]);
            Assert.Contains("text: > 1/2", aShows[3]);
        }

        [Fact]
        public void OnlyTheGamersOwnBestCountsAndSharingRunsAsHost()
        {
            string sHome = HomeWith(Score("someone else", 99999, 9, 1), Score(Environment.UserName, 10, 1, 1));
            // Runs the full game (trial off) for 2400 frames of flight. The new score beats the
            // gamer's own saved 10, though another gamer holds 99999.
            string[] aEnd = GameRun.LastShow(GameRun.Run(GameRun.ToFlight + "2400\nshow\n", sHome, false));

            Assert.Contains("text:             Congratulations!\\nYou have reached a new High Score!", aEnd);
            // HomeWith wrote four lines, and the table saved after the run must hold three.
            Assert.Equal(3, File.ReadAllLines(Path.Combine(sHome, "SavedGames", "AvatarFly", "Highscores.txt")).Length);
            Assert.Equal("Host", HighscoreComponent.HostType);
        }

        [Fact]
        public void ScoresSurviveEncodingAndPacketsAndLongNamesAreCut()
        {
            Highscore score = Score("gamer;with", 123, 4, 5);
            Highscore decoded = new Highscore();
            // A ';' in the name breaks the encoded fields, so Decode fails.
            Assert.False(decoded.Decode(score.Encode()));
            score.Gamer = "gamer";
            Assert.True(decoded.Decode(score.Encode()));
            Assert.Equal(0, decoded.CompareTo(score));

            score.Gamer = new string('g', 40);
            PacketWriter writer = new PacketWriter();
            Assert.True(score.Write(writer));
            PacketReader reader = new PacketReader();
            // Copies the written bytes into a fresh reader and rewinds it to the start.
            reader.BaseStream.Write(((MemoryStream)writer.BaseStream).ToArray());
            reader.BaseStream.Position = 0;
            Highscore received = new Highscore();
            Assert.True(received.Read(reader));
            // A 40-character name arrives cut to 32 characters, with date and score intact, and a
            // second Read on the drained reader fails.
            Assert.Equal(new string('g', 32), received.Gamer);
            Assert.Equal(score.When, received.When);
            Assert.Equal(123, received.Score);
            Assert.False(received.Read(reader));
        }
    }
}
