/*
 * Holds one high-score record and converts it to and from two forms, a semicolon-separated text
 * line (Encode/Decode) and a network packet (Write/Read), both using the field order ticks, gamer,
 * score, level, message. Decode, Write and Read catch any exception, trace it with the host type,
 * and return false instead of throwing. CompareTo sorts best records first. IsLocal is neither
 * encoded nor sent.
 */
using System;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics;

namespace TalbeNor
{
    public class Highscore : IComparable<Highscore>
    {
        public DateTime When;
        public String Gamer;
        public Int64 Score;
        public Int64 Level;
        public String Message;
        public bool IsLocal;

        public String Encode()
        {
            return String.Format("{0};{1};{2};{3};{4}", When.Ticks, Gamer, Score, Level, Message);
        }

        public bool Decode(String str)
        {
            try
            {
                if (str == null)
                    return false;
                // The message, last, keeps any ';' of its own.
                string[] entries = str.Split(new char[] { ';' }, 5);
                // Input with fewer than five fields, such as "123;Bob;5", is rejected before any
                // field is overwritten.
                if (entries.Length != 5)
                    return false;
                // A non-numeric ticks, score or level field throws here and ends up in the catch.
                When = new DateTime(Int64.Parse(entries[0]));
                Gamer = entries[1];
                Score = Int64.Parse(entries[2]);
                Level = Int64.Parse(entries[3]);
                Message = entries[4];
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("{0}: {1}", HighscoreComponent.HostType, e.Message));
                return false;
            }
        }

        public bool Write(PacketWriter wr)
        {
            try
            {
                // Trims Gamer and Message in place to at most 32 characters, so the record itself
                // changes. A null Gamer or Message throws before anything is written.
                if (Gamer.Length > 32)
                    Gamer = Gamer.Substring(0, 32);
                if (Message.Length > 32)
                    Message = Message.Substring(0, 32);
                // Read must consume the fields in this exact order and with the same types.
                wr.Write(When.Ticks);
                wr.Write(Gamer);
                wr.Write(Score);
                wr.Write(Level);
                wr.Write(Message);
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("{0}: {1}", HighscoreComponent.HostType, e.Message));
                return false;
            }

            return true;
        }

        public bool Read(PacketReader rd)
        {
            try
            {
                When = new DateTime(rd.ReadInt64());
                Gamer = rd.ReadString();
                Score = rd.ReadInt64();
                Level = rd.ReadInt64();
                Message = rd.ReadString();
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("{0}: {1}", HighscoreComponent.HostType, e.Message));
                return false;
            }

            return true;
        }

        public int CompareTo(Highscore other)
        {
            // A null record sorts after every real record.
            if (other == null)
                return -1;
            // Higher score comes first, then higher level, then the later time. For example, score
            // 500 sorts before score 300.
            if (other.Score > Score)
                return 1;
            if (other.Score < Score)
                return -1;
            if (other.Level > Level)
                return 1;
            if (other.Level < Level)
                return -1;
            if (other.When > When)
                return 1;
            if (other.When < When)
                return -1;
            // On a full tie, gamer names decide, in descending order.
            return other.Gamer.CompareTo(Gamer);
        }
    }
}
