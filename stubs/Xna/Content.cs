// Stand-in for XNA Framework 3.1, namespace Microsoft.Xna.Framework.Content.
// Plain stand-in: no file is read (no art ships). Load<T> returns a blank placeholder T named
// after the asset exactly as given, the same object per name until Unload: a 256x256 Texture2D,
// a SpriteFont with placeholder metrics, a Model with one root bone and one mesh with a
// BasicEffect, an Effect, a Song.
// Only the members the game calls are here.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        /// <summary>Size of every placeholder texture.</summary>
        private const int PlaceholderTextureSize = 256;

        private Dictionary<string, object> m_Assets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }
        public IServiceProvider ServiceProvider { get; }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (!m_Assets.TryGetValue(assetName, out asset))
            {
                asset = CreatePlaceholder(typeof(T), assetName);
                m_Assets[assetName] = asset;
            }
            return (T)asset;
        }

        private static object CreatePlaceholder(Type type, string assetName)
        {
            if (type == typeof(Texture2D))
                return new Texture2D(assetName, PlaceholderTextureSize, PlaceholderTextureSize);
            if (type == typeof(SpriteFont))
                return new SpriteFont();
            if (type == typeof(Model))
                return new Model(assetName);
            if (type == typeof(Effect))
                return new Effect(assetName);
            if (type == typeof(Song))
                return new Song(assetName);
            throw new NotSupportedException("The content stand-in has no placeholder " + type.Name + " for " + assetName);
        }

        /// <summary>Forgets the placeholders: the next Load of a name makes a new one.</summary>
        public virtual void Unload()
        {
            m_Assets.Clear();
        }

        public void Dispose()
        {
            Unload();
        }
    }
}
