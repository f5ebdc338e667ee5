// Stand-in for XNA Framework 3.1, namespace Microsoft.Xna.Framework.Media.
// Plain stand-in: silent. A Song is a named placeholder from ContentManager; MediaPlayer remembers
// the song it was told to play, which the frame log's `show` prints.
// Only the members the game calls are here.

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song
    {
        internal Song(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class MediaPlayer
    {
        public static bool IsRepeating { get; set; }

        /// <summary>The song being played, or null.</summary>
        internal static Song PlayingSong { get; private set; }

        public static void Play(Song song)
        {
            PlayingSong = song;
        }
    }
}
