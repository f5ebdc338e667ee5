using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalbeNor.Tests
{
    /// <summary>
    /// A player at the console pad: once in flight it asks for `show`, steers the left stick
    /// toward the nearest ring or clock ahead for a few frames, and asks again, until the stop
    /// condition holds on a show or the frame budget is spent.
    /// </summary>
    public class Autopilot : TextReader
    {
        private static readonly Regex s_Target = new Regex(@"^(model: Models\\(aro|reloj_\w+)|avatar) at \((\S+), (\S+), (\S+)\)$");

        private readonly Queue<string> m_aScript;
        private readonly Func<string[], bool> m_Stop;
        private int m_iFramesLeft;
        private int m_iRead;
        private bool m_bShowNext;

        public readonly List<string[]> Shows = new List<string[]>();

        public Autopilot(string sScript, Func<string[], bool> stop, int iFrames)
        {
            m_aScript = new Queue<string>(sScript.Split('\n'));
            m_Stop = stop;
            m_iFramesLeft = iFrames;
            m_bShowNext = true;
        }

        public override string ReadLine()
        {
            if (m_aScript.Count > 1)
                return m_aScript.Dequeue();
            if (m_bShowNext)
            {
                m_bShowNext = false;
                return "show";
            }

            System.Text.StringBuilder output = GameRun.Output.GetStringBuilder();
            string sOutput = output.ToString(m_iRead, output.Length - m_iRead);
            m_iRead += sOutput.Length;
            string[] aShow = GameRun.LastShow(sOutput);
            Shows.Add(aShow);
            if (m_Stop(aShow) || m_iFramesLeft <= 0)
                return null;

            m_bShowNext = true;
            m_iFramesLeft -= 4;
            return "3 Left=" + Steer(aShow);
        }

        /// <summary>
        /// Pushing the stick up flies down, as in a plane; squaring the stick is undone here.
        /// </summary>
        private static string Steer(string[] aShow)
        {
            var aPoints = aShow.Select(l => s_Target.Match(l)).Where(m => m.Success)
                .Select(m => new { bAvatar = m.Groups[1].Value == "avatar", X = F(m.Groups[3]), Y = F(m.Groups[4]), Z = F(m.Groups[5]) })
                .ToList();
            var avatar = aPoints.FirstOrDefault(p => p.bAvatar);
            var target = avatar == null ? null : aPoints.Where(p => !p.bAvatar && p.Z < avatar.Z - 1.0f).OrderByDescending(p => p.Z).FirstOrDefault();
            if (target == null)
                return "0,0";
            float fX = Math.Clamp((target.X - avatar.X) / 10.0f, -1.0f, 1.0f);
            float fY = Math.Clamp((target.Y - avatar.Y) / 10.0f, -1.0f, 1.0f);
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00},{1:0.00}",
                Math.Sign(fX) * Math.Sqrt(Math.Abs(fX)), -Math.Sign(fY) * Math.Sqrt(Math.Abs(fY)));
        }

        private static float F(System.Text.RegularExpressions.Group group)
        {
            return float.Parse(group.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The number after a HUD label in a show, e.g. Value(show, "Score: ").
        /// </summary>
        public static long Value(string[] aShow, string sLabel)
        {
            string sLine = aShow.FirstOrDefault(l => l.StartsWith("text: " + sLabel) && char.IsDigit(l[6 + sLabel.Length]));
            return sLine == null ? -1 : long.Parse(sLine.Substring(6 + sLabel.Length));
        }
    }
}
