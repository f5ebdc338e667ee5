// Stand-in for XNA Framework 3.1: namespace Microsoft.Xna.Framework.GamerServices.
// Plain stand-in: the sign-in, avatar and store services are not rebuilt. One gamer (gamertag =
// the machine's user name, not a guest, allowed online sessions) is signed in on PlayerIndex.One
// by GamerServicesComponent. Guide.IsTrialMode follows Guide.SimulateTrialMode, which starts true;
// ShowMarketplace refuses; the storage device selector hands back a device at once. Avatars draw
// nothing but are recorded in the frame log; animations have a fixed placeholder length.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Keeps one static list of signed-in gamers. The component's constructor adds a gamer only
    /// when that list is empty. The internal SignOut hook removes the gamer on a pad first and then
    /// raises the static SignedOut event.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
            if (Gamer.SignedInGamers.Count == 0)
                Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.One));
        }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection s_SignedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return s_SignedInGamers; }
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection() : base(new List<T>()) { }

        internal void Add(T gamer) { Items.Add(gamer); }

        internal void Remove(T gamer) { Items.Remove(gamer); }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() { }

        /// <summary>The gamer signed in on that pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        private readonly GamerPrivileges m_Privileges = new GamerPrivileges();
        private readonly GameDefaults m_GameDefaults = new GameDefaults();

        internal SignedInGamer(PlayerIndex index)
        {
            Gamertag = Environment.UserName;
            PlayerIndex = index;
            Avatar = AvatarDescription.CreateRandom();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public AvatarDescription Avatar { get; private set; }
        public bool IsGuest { get { return false; } }
        public GamerPrivileges Privileges { get { return m_Privileges; } }
        public GameDefaults GameDefaults { get { return m_GameDefaults; } }

        /// <summary>Console hook: the gamer on that pad signs out; SignedOut is raised.</summary>
        internal static void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[index];
            if (gamer == null)
                return;
            Gamer.SignedInGamers.Remove(gamer);
            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
                handler(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }

        public SignedInGamer Gamer { get; private set; }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges() { }

        public bool AllowOnlineSessions { get { return true; } }
    }

    public class GameDefaults
    {
        internal GameDefaults() { }

        public bool InvertYAxis { get { return false; } }
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message) : base(message) { }
    }

    public static class Guide
    {
        static Guide() { SimulateTrialMode = true; }

        public static bool SimulateTrialMode { get; set; }
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new GamerPrivilegeException("No marketplace here: the game cannot be purchased.");
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            // The callback runs synchronously, before this method returns, and the result reports
            // CompletedSynchronously; XNA shows the selector and completes later.
            IAsyncResult result = new CompletedResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            // The result argument is ignored, and each call returns a new StorageDevice.
            return new StorageDevice();
        }

        private class CompletedResult : IAsyncResult
        {
            private readonly object m_State;
            private WaitHandle m_Handle;

            public CompletedResult(object state) { m_State = state; }

            public object AsyncState { get { return m_State; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    if (m_Handle == null)
                        m_Handle = new ManualResetEvent(true);
                    return m_Handle;
                }
            }
        }
    }

    public class AvatarDescription
    {
        private const int DescriptionSize = 1021;
        private static readonly Random s_Random = new Random();

        private readonly byte[] m_Description;

        private AvatarDescription(byte[] description) { m_Description = description; }

        public bool IsValid { get { return m_Description != null && m_Description.Length == DescriptionSize; } }

        public static AvatarDescription CreateRandom()
        {
            byte[] description = new byte[DescriptionSize];
            s_Random.NextBytes(description);
            return new AvatarDescription(description);
        }
    }

    public enum AvatarRendererState
    {
        Loading,
        Ready,
        Unavailable,
    }

    public struct AvatarExpression
    {
    }

    public class AvatarRenderer : IDisposable
    {
        public AvatarRenderer(AvatarDescription avatarDescription) { }

        /// <summary>
        /// Always Ready, where XNA's renderer starts in Loading until the avatar has loaded.
        /// </summary>
        public AvatarRendererState State { get { return AvatarRendererState.Ready; } }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
            // The bones and expression are ignored; only the World translation is recorded.
            FrameLog.Record("avatar at " + FrameLog.Format(World.Translation));
        }

        public void Dispose() { }
    }

    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Stand4,
        Stand5,
        Stand6,
        Stand7,
        Wave,
        Celebrate,
        Clap,
    }

    public class AvatarAnimation
    {
        private const int BoneCount = 71;
        private static readonly TimeSpan s_Length = TimeSpan.FromSeconds(2.0);

        private readonly ReadOnlyCollection<Matrix> m_BoneTransforms;

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            // The preset is ignored and every bone stays at identity, unlike XNA's animations,
            // which pose the bones for each preset.
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
                bones[i] = Matrix.Identity;
            m_BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        public TimeSpan Length { get { return s_Length; } }
        public TimeSpan CurrentPosition { get; set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return m_BoneTransforms; } }
        public AvatarExpression Expression { get { return new AvatarExpression(); } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if (position >= s_Length)
                position = loop ? TimeSpan.FromTicks(position.Ticks % s_Length.Ticks) : s_Length;
            CurrentPosition = position;
        }
    }
}
