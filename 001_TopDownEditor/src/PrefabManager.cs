namespace TopDownEditor
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Serialization;
	using Microsoft.Xna.Framework;
	using MonoProtoFramework;

    /// <summary>
    /// Keeps the shared prefab list, an ID lookup used while drawing, and per-ID placement counts
    /// for the current map.
    /// </summary>
    public static class PrefabManager
    {
        /// <summary>
        /// One serializer reused for both reading and writing the whole prefab list.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(List<Prefab>));

        public static Dictionary<int, Prefab> PrefabsForDrawing = new Dictionary<int, Prefab>();
        public static Dictionary<int, int> PrefabUseCount = new Dictionary<int, int>();

        public static List<Prefab> AllPrefabs;

        public static void LoadPrefabs()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            string finalfilename = GetPrefabFilename();
            if (File.Exists(finalfilename))
            {
                using (var reader = XmlReader.Create(finalfilename, settings))
                {
                    // The file replaces the list wholesale; nothing from an earlier load is kept.
                    AllPrefabs = (List<Prefab>)deserializer.Deserialize(reader);
                }
            }
            else
            {
                AllPrefabs = new List<Prefab>();
            }

            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                // Deserialization only fills public fields, so each template runs Init before
                // being used for drawing or copying.
                AllPrefabs[i].fabbedObject.Init();
            }
            // Throws if the loaded file holds two prefabs with the same UniqueID.
            UpdatePrefabDictionary();
        }

        private static void UpdatePrefabDictionary()
        {
            // Rebuilt from scratch so the lookup always mirrors AllPrefabs exactly.
            PrefabsForDrawing.Clear();
            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                if (PrefabsForDrawing.ContainsKey(AllPrefabs[i].UniqueID))
                {
                    // UniqueID must be unique across AllPrefabs; a duplicate would make drawing
                    // and instancing ambiguous.
                    throw new Exception("Unexpected duplicate");
                }
                PrefabsForDrawing.Add(AllPrefabs[i].UniqueID, AllPrefabs[i]);
            }
        }

        public static void SavePrefabs()
        {

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (var writer = XmlWriter.Create(GetPrefabFilename(), settings))
            {
                // Writes over the whole file; any prefab removed from AllPrefabs disappears from
                // disk.
                deserializer.Serialize(writer, AllPrefabs);

            }
        }
        private static string GetPrefabFilename()
        {
            return Path.Combine(BaseGame.DataPath, "AllPrefabs.xml");
        }

        internal static ScriptableGameObject CreateNewObjectBasedOnID(PrefabObject prefabData)
        {
            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                if (AllPrefabs[i].UniqueID == prefabData.PrefabID)
                {
                    return AllPrefabs[i].CreateNewPrefabInstance(prefabData);
                }
            }
            // Null when no prefab has this ID; callers must handle a placement whose template is
            // gone.
            return null;
        }

        /// <summary>
        /// Reuses the first prefab whose template is equivalent, so placing identical objects does
        /// not grow the list.
        /// </summary>
        public static int CreateOrGetPrefabID(ScriptableGameObject scriptableGameObject)
        {
            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                if (AllPrefabs[i].fabbedObject.EquivalentTo(scriptableGameObject))
                {
                    return AllPrefabs[i].UniqueID;
                }
            }
            return CreateNewPrefabID(scriptableGameObject);
        }

        /// <summary>
        /// Finds the lowest ID not in use, so gaps left by removed prefabs are filled first.
        /// </summary>
        private static int GetNewUniquePrefabID()
        {
            int uid = 0;
            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                if (AllPrefabs[i].UniqueID == uid)
                {
                    // Restarts the scan after every hit; with IDs 0,1,3 in use the result is 2.
                    // Cost is quadratic in the prefab count.
                    i = -1;
                    ++uid;
                    continue;
                }
            }
            return uid;
        }
        internal static int CreateNewPrefabID(ScriptableGameObject prefabGameObject)
        {
            // The new template gets an empty name.
            AllPrefabs.Add(new Prefab("", prefabGameObject, GetNewUniquePrefabID()));
            UpdatePrefabDictionary();
            // The new prefab was appended last, so its ID is read back from the final entry.
            return AllPrefabs[AllPrefabs.Count-1].UniqueID;
        }

        internal static void GenerateUseCountFromMap(List<PrefabObject> prefabObjects)
        {
            // Counts only the given placements; IDs with no placements get no entry rather than
            // zero.
            PrefabUseCount.Clear();
            for (int i = 0; i < prefabObjects.Count; ++i)
            {
                if (PrefabUseCount.ContainsKey(prefabObjects[i].PrefabID) == false)
                {
                    PrefabUseCount.Add(prefabObjects[i].PrefabID, 0);
                }
                PrefabUseCount[prefabObjects[i].PrefabID]++;
            }
        }
    }
    /// <summary>
    /// A named template object that placements refer to by UniqueID.
    /// </summary>
    public class Prefab
    {
        [XmlIgnore]
        public string PrefabType
        {
            get
            {
                return fabbedObject.GetObjectInfo();
            }
        }
        public string Name;

        public ScriptableGameObject fabbedObject;
        public int UniqueID;
        
        [XmlIgnore]
        public HashSet<string> Levels = new HashSet<string>();

        public Prefab()
        {
        }
        public Prefab(string Name, ScriptableGameObject scriptableGameObject, int uid)
        {
            this.Name = Name;
            fabbedObject = scriptableGameObject;
            UniqueID = uid;
        }

        /// <summary>
        /// Copies the template into a new object at the placement's location; the type checks run
        /// in order, so the first match wins and a subclass must be tested before its base.
        /// </summary>
        internal ScriptableGameObject CreateNewPrefabInstance(PrefabObject prefabData)
        {
            ScriptableGameObject scriptableobjcopy = null;
            
            
            if (fabbedObject is ScriptObject_Interior)
            {
                scriptableobjcopy = new ScriptObject_Interior((ScriptObject_Interior)fabbedObject);
            }
            else if (fabbedObject is ScriptObject_LevelExit)
            {
                scriptableobjcopy = new ScriptObject_LevelExit((ScriptObject_LevelExit)fabbedObject, prefabData.Location);
            }
            else if (fabbedObject is ScriptObject_LevelMarker)
            {
                scriptableobjcopy = new ScriptObject_LevelMarker((ScriptObject_LevelMarker)fabbedObject);
            }
            else if (fabbedObject is PickupableObject)
            {
                scriptableobjcopy = new PickupableObject((PickupableObject)fabbedObject);
            }
            else if (fabbedObject is InteractableObject)
            {
                scriptableobjcopy = new InteractableObject((InteractableObject)fabbedObject, prefabData.Location);
            }
            else if (fabbedObject is DestructibleObject)
            {
                scriptableobjcopy = new DestructibleObject((DestructibleObject)fabbedObject);
            }
            else if (fabbedObject is SimplePickupableObject)
            {
                scriptableobjcopy = new SimplePickupableObject((SimplePickupableObject)fabbedObject);
            }
            else if (fabbedObject is PlaceableObject)
            {
                scriptableobjcopy = new PlaceableObject((PlaceableObject)fabbedObject);
            }
            else if (fabbedObject is CollisionObject)
            {
                scriptableobjcopy = new CollisionObject((CollisionObject)fabbedObject);
            }
            else if (fabbedObject is ComboSpriteGameObject)
            {
                scriptableobjcopy = new ComboSpriteGameObject((ComboSpriteGameObject)fabbedObject);
            }
            else if (fabbedObject is PlaceableAnimatedObject)
            {
                scriptableobjcopy = new PlaceableAnimatedObject((PlaceableAnimatedObject)fabbedObject);
            }
            // Returns null for template types not listed above.
            if (scriptableobjcopy != null)
            {
                // Location is set before Init so initialisation sees the placed position.
                scriptableobjcopy.UpdateLocation(prefabData.Location);
                scriptableobjcopy.Init();
                scriptableobjcopy.HorizontalFlip = prefabData.HorizontalFlip;

                // A zero Size means the placement keeps the template's own size.
                if (fabbedObject is PlaceableObject && prefabData.Size != Point.Zero)
                {
                    scriptableobjcopy.UpdateSize(prefabData.Size.X, prefabData.Size.Y);
                }
                if (fabbedObject is CollisionObject && prefabData.Size != Point.Zero)
                {
                    scriptableobjcopy.UpdateSize(prefabData.Size.X, prefabData.Size.Y);
                    // Collision bounds are resized and re-initialised too, or collision would keep
                    // the template's size.
                    scriptableobjcopy.collisionComp.relativeCollision.Size = prefabData.Size;
                    scriptableobjcopy.collisionComp.Init(prefabData.Location);
                }
            }

            return scriptableobjcopy;
        }
    }
    /// <summary>
    /// One placed use of a prefab in a map, stored as a comma separated line.
    /// </summary>
    public class PrefabObject
    {
        [XmlIgnore]
        public Rectangle LocationRect
        {
            get { return locRect; }
        }

        public Point Location;
        public Point Size;

        public int PrefabID;
        public bool HorizontalFlip;

        Rectangle locRect;
        private int InternalID;
        private static int AllocatedIDs = 0;

        public PrefabObject(string line)
        {
            // Format "ID,X,Y[,W,H[,H|N]]"; a malformed number throws FormatException and a line
            // with four fields throws IndexOutOfRange.
            string[] args = line.Split(',');
            PrefabID = int.Parse(args[0]);
            Location = new Point(int.Parse(args[1]), int.Parse(args[2]));
            if (args.Length > 3)
            {
                Size = new Point(int.Parse(args[3]), int.Parse(args[4]));
            }
            if (args.Length > 5)
            {
                // Any flag other than "H" means not flipped.
                HorizontalFlip = (args[5] == "H");
            }
            // InternalID comes from a process-wide counter and is not saved, so it differs between
            // runs.
            InternalID = AllocatedIDs;
            ++AllocatedIDs;
        }

        public PrefabObject(int id, Point location, bool horiFlip)
        {
            PrefabID = id;
            Location = location;
            HorizontalFlip = horiFlip;
            UpdateSize();
            InternalID = AllocatedIDs;
            ++AllocatedIDs;
        }
        public override string ToString()
        {
            // Always writes all six fields, so it reads back through the line constructor.
            return PrefabID + "," + Location.X + "," + Location.Y + "," + Size.X + "," + Size.Y + "," + (HorizontalFlip ? "H" : "N");
        }

        internal void Draw(BaseGame game)
        {
            if (PrefabManager.PrefabsForDrawing.ContainsKey(PrefabID) == false)
			{
				return;
			}
			// All placements of one prefab share the same template, so its location, size and flip
			// are overwritten before every draw.
			PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Location = Location;
            PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size = Size;
            PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.HorizontalFlip = HorizontalFlip;
            PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.PlaceSecondThingRelativeToLocation();
            PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Draw(game);
        }

        internal void AdjustLocation(Point change)
        {
            AdjustLocation(change.X, change.Y);
        }
        internal void AdjustLocation(int x, int y)
        {
            Location.X += x;
            Location.Y += y;
            locRect.Location = Location;
            // Every move re-sorts the map's placements, so the list order can change during an
            // edit.
            GameStateGameModeEditor.currentMap.SortPrefabObjects();
        }

        internal bool IntersectsSecondThing(Rectangle mouseRelativePosition)
        {
            // Assumes PrefabID is in the lookup; an unknown ID throws KeyNotFoundException here
            // and in the other unchecked members.
            PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.PlaceSecondThingRelativeToLocation();
            return PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.IntersectsSecondThing(mouseRelativePosition);
        }

        internal void GridAlign(int tilesize)
        {
            if (PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.IsGridAligned == false)
            {
                return;
            }
            // Integer division snaps down toward zero: with tilesize 32, X 70 moves by -6 to 64; a
            // negative X such as -10 moves to 0.
            AdjustLocation(Location.X / tilesize * tilesize - Location.X, Location.Y / tilesize * tilesize - Location.Y);

        }

        /// <summary>
        /// Size stays zero when the prefab is unknown, since the method returns early.
        /// </summary>
        internal void UpdateSize()
        {
            if (PrefabManager.PrefabsForDrawing.ContainsKey(PrefabID) == false)
            {
                return;
            }


            // only resize non-scalable objects based on sprite size


            if (PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject is PlaceableObject == false
                 && PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject is CollisionObject == false
                 && locRect.Size != PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size)
            {
                // Objects that are neither placeable nor collision always take the template's
                // size, discarding any stored Size.
                locRect.Location = Location;
                locRect.Size = PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
                Size = locRect.Size;
            }
            else
            {
                locRect.Location = Location;
                if (Size == Point.Zero)
                {
                    Size = PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
                }
                locRect.Size = Size;
            }
        }

        internal void AdjustSize(Point delta)
        {
            AdjustSize(delta.X, delta.Y);
        }

        internal void AdjustSize(int xDelta, int yDelta)
        {
            // this only makes sense for scalar objects
            if (Size == Point.Zero)
            {
                Size = PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
            }
            Size.X += xDelta;
            Size.Y += yDelta;
            // Size never drops below 1 in either axis.
            Size.X = Math.Max(Size.X, 1);
            Size.Y = Math.Max(Size.Y, 1);
            locRect.Size = Size;
        }


        internal void ResetSize()
        {
            if (PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject is PlaceableObject)
            {
                // this only makes sense for scalar objects
                var placeableObject = (PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject as PlaceableObject);
                // Default size for placeable objects is twice the sprite source size, e.g. a 16x24
                // sprite gives 32x48.
                Size = new Point(BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Height * 2);
            }
            else
            {
                Size = PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
            }
            
            locRect.Size = Size;
        }

        internal int GetAddress()
        {
            return InternalID;
        }

        internal void DrawCollision(BaseGame game)
        {
            if (PrefabManager.PrefabsForDrawing.ContainsKey(PrefabID) == false)
			{
				return;
			}

            PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Location = Location;
            if (PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.collisionComp != null)
            {
                PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.collisionComp.UpdatePosition(PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location);
                
            }
            PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.DrawCollision(game);
        }

        internal bool IsScaled()
        {
            if (PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject is PlaceableObject)
            {
                // this only makes sense for scalar objects
                var placeableObject = (PrefabManager.PrefabsForDrawing[PrefabID].fabbedObject as PlaceableObject);
                // Compared against the same doubled sprite size that ResetSize uses.
                return (Size.X != BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Width * 2 || Size.Y != BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Height * 2);
                
            }
            return false;
        }
    }
}
