/*
 * Keeps a list of per-prefab sprite review states and stores it as XML in the game's data folder.
 * SetState and GetCurrentState find entries by prefab ID through GetExisting, while LoadData and
 * SaveData replace or write the whole list.
 */
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class AssetStateManager
    {
        /// <summary>
        /// One serializer shared by all instances handles both reading and writing; the XmlInclude
        /// on AssetState lets it round-trip PrefabState entries held in the list.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(List<AssetState>));
        /// <summary>
        /// Public, and read and edited directly by the asset state viewer.
        /// </summary>
        public List<AssetState> stateOfAssets;

        private string filepath
        {
            get
            {
                return System.IO.Path.Combine(BaseGame.DataPath, "AssetState.xml");
            }
        }



        //If an asset does not have a state, it will be assumed to be completed.


        public AssetStateManager()
        {
            // Seeds eight sample entries, IDs 1 to 8, covering seven state values; LoadData
            // discards them by replacing the whole list.
            stateOfAssets = new List<AssetState>();

            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 1, spriteUseState = SpriteUseState.REPLACE});
            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 2, spriteUseState = SpriteUseState.IMPROVE });
            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 3, spriteUseState = SpriteUseState.UPDATE_PENDING });
            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 4, spriteUseState = SpriteUseState.SEASON });
            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 5, spriteUseState = SpriteUseState.ADJUSTED });
            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 6, spriteUseState = SpriteUseState.CATEGORY });
            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 7, spriteUseState = SpriteUseState.APPROVED });
            stateOfAssets.Add(new PrefabState() { note = "Test", PrefabID = 8, spriteUseState = SpriteUseState.APPROVED });


        }

        public void LoadData()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // A missing file yields an empty list, not the constructor's sample entries.
            if (System.IO.File.Exists(filepath))
            {
                using (XmlReader filestream = XmlReader.Create(filepath, settings))
                {
                    stateOfAssets = (List<AssetState>)deserializer.Deserialize(filestream);
                }
            }
            else
            {
                stateOfAssets = new List<AssetState>();
            }
        }

        public void SaveData()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // XmlWriter.Create overwrites any existing file at this path.
            using (XmlWriter filestream = XmlWriter.Create(filepath, settings))
            {
                deserializer.Serialize(filestream, stateOfAssets);
            }
            BaseGame.AddBanner("Saving Asset State!");
        }

        internal void SetState(int prefabID, SpriteUseState newstate)
        {
            // Updates the first PrefabState with this ID in place, or appends a new entry whose
            // note keeps its empty default.
            var already = GetExisting(prefabID);
            if (already != null)
            {
                already.spriteUseState = newstate;
            }
            else
            {
                stateOfAssets.Add(new PrefabState() { PrefabID = prefabID, spriteUseState = newstate });
            }
        }

        /// <summary>
        /// Only PrefabState entries are compared; other AssetState kinds are skipped, and the first
        /// matching ID wins.
        /// </summary>
        private AssetState GetExisting(int prefabID)
        {
            for (var i =0; i < stateOfAssets.Count; i++)
            {
                PrefabState p = stateOfAssets[i] as PrefabState;
                if(p != null)
                {
                    if(p.PrefabID == prefabID)
                    {
                        return p;
                    }
                }
               
            }
            return null;
        }

        internal SpriteUseState GetCurrentState(int prefabID)
        {
            AssetState ast = GetExisting(prefabID);
            if (ast != null)
            {
                return ast.spriteUseState;
            }
            return SpriteUseState.APPROVED;
        }
    }

    [XmlInclude(typeof(PrefabState))]
    public class AssetState
    {
        /// <summary>
        /// Defaults apply whenever an entry is built without these fields, as SetState does for the
        /// note.
        /// </summary>
        public SpriteUseState spriteUseState = SpriteUseState.APPROVED;

        public string note = "";

        
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public AssetState()
        {
        }
    }
}
