// Stand-in for XNA Framework 3.1: namespace Microsoft.Xna.Framework.Net.
// Real work: PacketWriter/PacketReader, binary writer/reader over a growable memory buffer.
// Plain stand-in for the rest: no other console is reachable. Find finds no session; a created
// (or joined) session holds one LocalNetworkGamer per signed-in gamer; data sent by a gamer is
// queued for every other gamer of the session; the first Update raises GamerJoined for each gamer.
// (GamerCollection<T> lives in Microsoft.Xna.Framework.GamerServices, as in XNA 3.1.)
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked,
    }

    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder,
    }

    public class NetworkSessionProperties
    {
        private readonly int?[] m_Values = new int?[8];

        public int? this[int index]
        {
            get { return m_Values[index]; }
            set { m_Values[index] = value; }
        }
    }

    public sealed class AvailableNetworkSession
    {
        private AvailableNetworkSession() { }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection() : base(new List<AvailableNetworkSession>()) { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }

        public NetworkGamer Gamer { get; private set; }
    }

    public sealed class NetworkSession : IDisposable
    {
        private readonly GamerCollection<LocalNetworkGamer> m_LocalGamers = new GamerCollection<LocalNetworkGamer>();
        private readonly GamerCollection<NetworkGamer> m_AllGamers = new GamerCollection<NetworkGamer>();
        private bool m_bJoinedRaised;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        private NetworkSession(bool isHost)
        {
            IsHost = isHost;
            foreach (SignedInGamer signedIn in Gamer.SignedInGamers)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, signedIn.Gamertag);
                m_LocalGamers.Add(gamer);
                m_AllGamers.Add(gamer);
            }
        }

        public bool IsHost { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return m_LocalGamers; } }
        public GamerCollection<NetworkGamer> AllGamers { get { return m_AllGamers; } }

        /// <summary>
        /// Find here always returns an empty collection, unlike XNA, which searches for available
        /// sessions of the given type.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties)
        {
            return new AvailableNetworkSessionCollection();
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            return new NetworkSession(false);
        }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            return new NetworkSession(true);
        }

        /// <summary>
        /// This Update raises GamerJoined only once, on its first call, for every gamer in
        /// AllGamers, and later calls do nothing. XNA's Update pumps network traffic and raises
        /// events as they occur on each call.
        /// </summary>
        public void Update()
        {
            if (m_bJoinedRaised)
                return;
            m_bJoinedRaised = true;
            EventHandler<GamerJoinedEventArgs> handler = GamerJoined;
            if (handler != null)
                foreach (NetworkGamer gamer in m_AllGamers)
                    handler(this, new GamerJoinedEventArgs(gamer));
        }

        /// <summary>
        /// Dispose does nothing here, unlike XNA, which leaves and tears down the session.
        /// </summary>
        public void Dispose() { }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag) { Gamertag = gamertag; }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly NetworkSession m_Session;
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> m_Incoming = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag) : base(gamertag)
        {
            m_Session = session;
        }

        public bool IsDataAvailable { get { return m_Incoming.Count > 0; } }

        /// <summary>
        /// The options argument is ignored here, and the bytes are queued at once for each other
        /// local gamer. In XNA, options choose reliable and in-order delivery.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.TakeBytes();
            foreach (LocalNetworkGamer gamer in m_Session.LocalGamers)
                if (gamer != this)
                    gamer.m_Incoming.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, bytes));
        }

        /// <summary>Puts the next packet into the reader (at position 0); returns its length, or 0.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (m_Incoming.Count == 0)
            {
                sender = null;
                return 0;
            }
            KeyValuePair<NetworkGamer, byte[]> packet = m_Incoming.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        /// <summary>The bytes written so far; the writer is left empty.</summary>
        internal byte[] TakeBytes()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        /// <summary>Replaces the contents with the packet and goes back to position 0.</summary>
        internal void Fill(byte[] packet)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(packet, 0, packet.Length);
            stream.Position = 0;
        }
    }
}
