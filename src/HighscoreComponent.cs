#region Using Statements
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace TalbeNor
{
    /// <summary>
    /// Handlers receive the component that raised the change and a Highscore value.
    /// </summary>
    public delegate void HighscoresChanged(HighscoreComponent sender, Highscore highestScore);

    /// <summary>
    /// Keeps the high score table: loads it from and saves it to a file in the storage container
    /// named by the name given, and shares the local scores with the other consoles of a network
    /// session found or created with the given properties.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        #region Fields

        /// <summary>
        /// The one component the game uses, set by the constructor.
        /// </summary>
        public static HighscoreComponent Global;

        /// <summary>
        /// The network role, written in front of every trace: "Offline", "Host" or "Client".
        /// </summary>
        public static string HostType = "Offline";

        /// <summary>
        /// Raised with the best score each time the table changes.
        /// </summary>
        public event HighscoresChanged HighscoresChanged;

        /// <summary>
        /// The file in the storage container, one Highscore.Encode line per score.
        /// </summary>
        private const string m_sFileName = "Highscores.txt";

        /// <summary>
        /// Room for gamers in a created session.
        /// </summary>
        private const int m_iMaxGamers = 31;

        private string m_sName;                             // Storage container name
        private NetworkSessionProperties m_Properties;      // Session search and creation properties
        private List<Highscore> m_aScores;                  // The table, best first
        private StorageDevice m_StorageDevice;              // Null when no device was chosen
        private NetworkSession m_Session;                   // Null while offline
        private bool m_bNetworkTried;                       // Find or create is tried once
        private PacketWriter m_PacketWriter;
        private PacketReader m_PacketReader;

        #endregion

        #region Initialization

        public HighscoreComponent(Game game, NetworkSessionProperties properties, string sName)
            : base(game)
        {
            Global = this;
            HostType = "Offline";

            m_sName = sName;
            m_Properties = properties;
            m_aScores = new List<Highscore>();
            m_StorageDevice = null;
            m_Session = null;
            m_bNetworkTried = false;
            m_PacketWriter = new PacketWriter();
            m_PacketReader = new PacketReader();
        }

        /// <summary>
        /// Asks for a storage device and loads the saved table from it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            IAsyncResult result = Guide.BeginShowStorageDeviceSelector(null, null);
            m_StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            Load();
        }

        #endregion

        #region Scores

        /// <summary>
        /// Adds a score made on this console now, saves the table and sends the score to the
        /// session.
        /// </summary>
        public void SetNewScore(string sGamertag, long lScore, long lLevel)
        {
            Highscore score = new Highscore();
            score.When = DateTime.Now;
            score.Gamer = sGamertag;
            score.Score = lScore;
            score.Level = lLevel;
            score.Message = "";
            score.IsLocal = true;

            m_aScores.Add(score);
            m_aScores.Sort();
            Save();

            if (m_Session != null)
                SendScore(score);

            RaiseHighscoresChanged();
        }

        /// <summary>
        /// Fills the array with the table, best first, as many as fit, and returns how many were
        /// filled.
        /// </summary>
        public int GetHighscores(Highscore[] aScores)
        {
            int iCount = Math.Min(aScores.Length, m_aScores.Count);

            for (int i = 0; i < iCount; i++)
                aScores[i] = m_aScores[i];

            return (iCount);
        }

        /// <summary>
        /// Fills the array, best first, with the scores of the gamer signed in on that pad only,
        /// and returns how many were filled (0 when nobody is signed in there).
        /// </summary>
        public int GetHighscores(Highscore[] aScores, PlayerIndex playerIndex)
        {
            int iCount = 0;
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];

            if (gamer == null)
                return (iCount);

            for (int i = 0; i < m_aScores.Count && iCount < aScores.Length; i++)
            {
                if (m_aScores[i].Gamer == gamer.Gamertag)
                {
                    aScores[iCount] = m_aScores[i];
                    iCount++;
                }
            }

            return (iCount);
        }

        /// <summary>
        /// Adds a score received from the session unless the table already holds an equal one
        /// (same gamer, score, level and date). Returns true when it was added.
        /// </summary>
        private bool MergeScore(Highscore score)
        {
            bool bResult = true;

            foreach (Highscore other in m_aScores)
            {
                if (other.Gamer == score.Gamer && other.Score == score.Score &&
                    other.Level == score.Level && other.When == score.When)
                {
                    bResult = false;
                    break;
                }
            }

            if (bResult)
            {
                score.IsLocal = false;
                m_aScores.Add(score);
                m_aScores.Sort();
                Save();
                RaiseHighscoresChanged();
            }

            return (bResult);
        }

        private void RaiseHighscoresChanged()
        {
            if (HighscoresChanged != null && m_aScores.Count > 0)
                HighscoresChanged(this, m_aScores[0]);
        }

        #endregion

        #region Storage

        /// <summary>
        /// Reads the table from the file; a line that does not decode is skipped. Scores stored
        /// on this console count as local, so they are shared again.
        /// </summary>
        private bool Load()
        {
            bool bResult = false;

            if (m_StorageDevice == null || !m_StorageDevice.IsConnected)
                return (bResult);

            StorageContainer container = m_StorageDevice.OpenContainer(m_sName);
            string sPath = Path.Combine(container.Path, m_sFileName);

            if (File.Exists(sPath))
            {
                foreach (string sLine in File.ReadAllLines(sPath))
                {
                    Highscore score = new Highscore();
                    if (score.Decode(sLine))
                    {
                        score.IsLocal = true;
                        m_aScores.Add(score);
                    }
                }
                m_aScores.Sort();
            }

            container.Dispose();
            bResult = true;

            return (bResult);
        }

        /// <summary>
        /// Writes the whole table to the file, one encoded line per score.
        /// </summary>
        private bool Save()
        {
            bool bResult = false;

            if (m_StorageDevice == null || !m_StorageDevice.IsConnected)
                return (bResult);

            StorageContainer container = m_StorageDevice.OpenContainer(m_sName);
            string[] asLines = new string[m_aScores.Count];

            for (int i = 0; i < m_aScores.Count; i++)
                asLines[i] = m_aScores[i].Encode();

            File.WriteAllLines(Path.Combine(container.Path, m_sFileName), asLines);

            container.Dispose();
            bResult = true;

            return (bResult);
        }

        #endregion

        #region Network

        /// <summary>
        /// Joins or creates the session once, then pumps it: scores received on each local gamer
        /// are merged into the table.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!m_bNetworkTried)
            {
                m_bNetworkTried = true;
                StartSession();
            }

            if (m_Session != null)
            {
                try
                {
                    m_Session.Update();

                    foreach (LocalNetworkGamer gamer in m_Session.LocalGamers)
                    {
                        while (gamer.IsDataAvailable)
                        {
                            NetworkGamer sender;
                            gamer.ReceiveData(m_PacketReader, out sender);

                            Highscore score = new Highscore();
                            if (score.Read(m_PacketReader))
                                MergeScore(score);
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(String.Format("{0}: {1}", HostType, e.Message));
                    m_Session.Dispose();
                    m_Session = null;
                    HostType = "Offline";
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Joins the first session found with the properties, else creates one. Without a
        /// signed-in gamer, or on any failure, the component stays offline.
        /// </summary>
        private bool StartSession()
        {
            bool bResult = false;

            if (Gamer.SignedInGamers.Count == 0)
            {
                Trace.WriteLine(String.Format("{0}: no gamer signed in, scores are not shared", HostType));
                return (bResult);
            }

            try
            {
                AvailableNetworkSessionCollection sessions =
                    NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, m_Properties);

                if (sessions.Count > 0)
                    m_Session = NetworkSession.Join(sessions[0]);
                else
                    m_Session = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, m_iMaxGamers, 0, m_Properties);

                m_Session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(Session_GamerJoined);
                HostType = m_Session.IsHost ? "Host" : "Client";
                Trace.WriteLine(String.Format("{0}: sharing scores", HostType));
                bResult = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("{0}: {1}", HostType, e.Message));
                m_Session = null;
            }

            return (bResult);
        }

        /// <summary>
        /// A gamer joined: every local score is sent to the session, one packet per score.
        /// </summary>
        private void Session_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            foreach (Highscore score in m_aScores)
            {
                if (score.IsLocal)
                    SendScore(score);
            }
        }

        /// <summary>
        /// Sends one score, reliably and in order, through the first local gamer.
        /// </summary>
        private bool SendScore(Highscore score)
        {
            bool bResult = false;

            if (m_Session.LocalGamers.Count == 0)
                return (bResult);

            if (score.Write(m_PacketWriter))
            {
                m_Session.LocalGamers[0].SendData(m_PacketWriter, SendDataOptions.ReliableInOrder);
                bResult = true;
            }

            return (bResult);
        }

        #endregion
    }
}
