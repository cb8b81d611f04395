/*
 * Loads image and sound files straight from disk and reloads any whose file has changed each time
 * the game window is activated. The manager stores each file's last write time when it loads an
 * asset, and on activation it calls Load again only where the file's current time is later. Assets
 * added before LoadContent wait for it, or for step-by-step LoadAssets calls; assets added after
 * loading are loaded at once. Each subclass implements Load by opening the file as a stream and
 * building its XNA object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace MonoProtoFramework
{
    public class AutoReloadedAssetManager : DrawableGameComponent
    {
        public ReadOnlyCollection<AutoReloadedAsset> Assets { get; private set; }
        private readonly List<AutoReloadedAsset> assets = new List<AutoReloadedAsset>();
        private bool loaded;
        /// <summary>
        /// How many assets, from the start of the list, LoadAssets has loaded.
        /// </summary>
        private int loadedCount;

        public AutoReloadedAssetManager(Game game) : base(game)
        {
            Assets = new ReadOnlyCollection<AutoReloadedAsset>(assets);
            // Subscribed from construction, so an activation before LoadContent compares against
            // the default FileWriteDate and can already load assets.
            game.Activated += game_Activated;
        }
        public void AddAsset(AutoReloadedAsset asset)
        {
            // Duplicates are ignored, so one asset is never loaded or reloaded twice per pass.
            if (assets.Contains(asset))
                return;

            assets.Add(asset);

            // Once loading is done nothing else would load a late addition until its file changes,
            // so it is loaded here.
            if (loaded)
            {
                asset.FileWriteDate = File.GetLastWriteTime(asset.FilePath);
                asset.Load(GraphicsDevice);
            }
                
        }

        public bool RemoveAsset(AutoReloadedAsset asset)
        {
            // Only drops it from reload checks; its loaded Texture or SFX is left as is.
            return assets.Remove(asset);
        }

        protected override void LoadContent()
        {
            foreach (var asset in Assets)
            {
                asset.FileWriteDate = File.GetLastWriteTime(asset.FilePath);
                asset.Load(GraphicsDevice);
            }
            loaded = true;
            // Marks every asset as counted so LoadAssets finds nothing left to do.
            loadedCount = assets.Count;
        }

        public bool AreAssetsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Loads the next asset not yet loaded, one per call, and returns how many are loaded.
        /// LoadContent normally loads them all at once, so this only finishes the rest.
        /// </summary>
        public int LoadAssets()
        {
            // Example with three assets and nothing loaded: successive calls return 1, 2 and 3,
            // and loaded turns true on the third.
            if (!loaded && loadedCount < assets.Count)
            {
                AutoReloadedAsset asset = assets[loadedCount++];
                asset.FileWriteDate = File.GetLastWriteTime(asset.FilePath);
                asset.Load(GraphicsDevice);
            }
            loaded = loadedCount >= assets.Count;
            return loadedCount;
        }

        public bool Loaded
        {
            get { return loaded; }
        }

        private void game_Activated(object sender, EventArgs e)
        {
            foreach (var asset in Assets)
            {
                DateTime lastFileWriteTime = File.GetLastWriteTime(asset.FilePath);
                // Only a strictly later write time reloads; an equal or older one is skipped.
                if (lastFileWriteTime.CompareTo(asset.FileWriteDate) > 0)
                {
                    asset.FileWriteDate = lastFileWriteTime;
                    // Load replaces the asset's Texture or SFX property with a newly built object.
                    asset.Load(GraphicsDevice);
                }
            }
        }
    }
    /// <summary>
    /// FileWriteDate is kept by the manager, not by the asset, and records the write time seen at
    /// the last load.
    /// </summary>
    public abstract class AutoReloadedAsset
    {
        public string FilePath { get; private set; }
        /// <summary>
        /// The file's name with its extension, without the folder.
        /// </summary>
        public string FileName { get { return Path.GetFileName(FilePath); } }
        public DateTime FileWriteDate { get; set; }

        protected AutoReloadedAsset(string file)
        {
            FilePath = file;
        }

        /// <summary>
        /// Every load, first or repeated, comes through here; the sound subclass ignores the
        /// device.
        /// </summary>
        public abstract void Load(GraphicsDevice graphicsDevice);
    }
    public class AutoReloadedTexture2D : AutoReloadedAsset
    {
        public Texture2D Texture { get; private set; }

        public AutoReloadedTexture2D(string file) : base(file) { }

        public override void Load(GraphicsDevice graphicsDevice)
        {
            Texture = TextureFromFile(graphicsDevice, FilePath);
        }

        /// <summary>
        /// Lets the asset be passed where a Texture2D is expected; gives the current Texture, null
        /// before the first Load.
        /// </summary>
        public static implicit operator Texture2D(AutoReloadedTexture2D tex) { return tex.Texture; }

        private Texture2D TextureFromFile(GraphicsDevice graphicsDevice, string path)
        {
            FileStream fileStream = File.OpenRead(path);
            Texture2D texture = Texture2D.FromStream(graphicsDevice, fileStream);
            fileStream.Close();
            return texture;
        }
    }
    public class AutoReloadedSoundEffect : AutoReloadedAsset
    {
        public SoundEffect SFX { get; private set; }

        public AutoReloadedSoundEffect(string file) : base(file) { }

        public override void Load(GraphicsDevice device)
        {
            SFX = SoundEffectFromFile(FilePath);
        }

        /// <summary>
        /// Same as the texture conversion: yields SFX, null until Load has run.
        /// </summary>
        public static implicit operator SoundEffect(AutoReloadedSoundEffect arse) { return arse.SFX; }

        private SoundEffect SoundEffectFromFile(string path)
        {
            FileStream fileStream = File.OpenRead(path);
            SoundEffect effecet = SoundEffect.FromStream(fileStream);
            fileStream.Close();
            return effecet;
        }
    }
}
