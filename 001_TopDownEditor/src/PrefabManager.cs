/*
 * Loads and saves prefab templates as an XML list, turns map placements back into game objects,
 * and counts how often each template is placed in each level. PrefabManager owns the template list
 * and rebuilds an ID-keyed dictionary from it after every load, add or merge. Placements
 * (PrefabObject) read that dictionary through the static ManagerToLinkTo, so it must be set and
 * loaded before placements are built, sized or drawn. Prefab holds one template and clones it by
 * its concrete type, then applies the placement's location, size, flip, layer, home and custom
 * data. Templates in the dictionary are shared, and drawing a placement first writes its position
 * into the template.
 */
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
    /// Keeps a prefab list, an ID lookup used while drawing, and per-ID placement counts for each
    /// level. The editor and the game each have one (PrefabObject.ManagerToLinkTo).
    /// </summary>
    public class PrefabManager
    {
        /// <summary>
        /// One serializer for List&lt;Prefab&gt; does both the reading and the writing, and because
        /// it is static every manager shares it.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(List<Prefab>));

        /// <summary>
        /// Rebuilt from AllPrefabs by UpdatePrefabDictionary, so anything added to AllPrefabs
        /// directly stays out of it until the next rebuild.
        /// </summary>
        public Dictionary<int, Prefab> PrefabsForDrawing = new Dictionary<int, Prefab>();
        /// <summary>
        /// Placement counts by prefab ID, then by level ID: PrefabUseCount[prefabID][levelID].
        /// </summary>
        public Dictionary<int, Dictionary<int, int>> PrefabUseCount = new Dictionary<int, Dictionary<int, int>>();

        /// <summary>
        /// Null until LoadPrefabs runs, and the other members read it without a check, so
        /// LoadPrefabs has to come first.
        /// </summary>
        public List<Prefab> AllPrefabs;

        /// <summary>
        /// A missing file gives an empty list rather than an error. Each template is initialised
        /// before the dictionary is built, so lookups only see initialised templates.
        /// </summary>
        public void LoadPrefabs()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            string finalfilename = GetPrefabFilename();
            if (File.Exists(finalfilename))
            {
                using (var reader = XmlReader.Create(finalfilename, settings))
                {
                    AllPrefabs = (List<Prefab>)deserializer.Deserialize(reader);
                }
            }
            else
            {
                AllPrefabs = new List<Prefab>();
            }

            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                AllPrefabs[i].fabbedObject.Init();
            }
            UpdatePrefabDictionary();
        }

        /// <summary>
        /// Throws on the first repeated UniqueID, which leaves the dictionary holding only the
        /// templates before it.
        /// </summary>
        private void UpdatePrefabDictionary()
        {
            PrefabsForDrawing.Clear();
            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                if (PrefabsForDrawing.ContainsKey(AllPrefabs[i].UniqueID))
                {
                    throw new Exception("Unexpected duplicate");
                }
                PrefabsForDrawing.Add(AllPrefabs[i].UniqueID, AllPrefabs[i]);
            }
        }

        /// <summary>
        /// Writes the whole list over the file with indentation, storing the templates as they are
        /// without reinitialising them.
        /// </summary>
        public void SavePrefabs()
        {

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (var writer = XmlWriter.Create(GetPrefabFilename(), settings))
            {
                deserializer.Serialize(writer, AllPrefabs);

            }
        }
        /// <summary>
        /// Load and save both use this path under the data folder, so a save replaces the file that
        /// was loaded.
        /// </summary>
        private static string GetPrefabFilename()
        {
            return Path.Combine(BaseGame.DataPath, "AllPrefabs.xml");
        }

        /// <summary>
        /// Searches by UniqueID in list order. The first match clones itself for the placement, and
        /// an unknown ID returns null.
        /// </summary>
        internal ScriptableGameObject CreateNewObjectBasedOnID(PrefabObject prefabData)
        {
            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                if (AllPrefabs[i].UniqueID == prefabData.PrefabID)
                {
                    return AllPrefabs[i].CreateNewPrefabInstance(prefabData);
                }
            }
            return null;
        }

        /// <summary>
        /// Reuses the first template that is EquivalentTo the object. Only when none matches is the
        /// object itself added as a new template, and it then becomes shared template state.
        /// </summary>
        public int CreateOrGetPrefabID(ScriptableGameObject scriptableGameObject)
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
        /// Finds the smallest non-negative ID that no template holds; on a hit the scan restarts
        /// from the start with the next candidate. With IDs 0, 1 and 3, candidate 0 hits, then 1
        /// hits, then 2 passes a full scan and is returned.
        /// </summary>
        private int GetNewUniquePrefabID()
        {
            int uid = 0;
            for (int i = 0; i < AllPrefabs.Count; ++i)
            {
                if (AllPrefabs[i].UniqueID == uid)
                {
                    i = -1;
                    ++uid;
                    continue;
                }
            }
            return uid;
        }
        /// <summary>
        /// The new template goes to the end of the list, which is why the ID of the last entry is
        /// the one returned.
        /// </summary>
        internal int CreateNewPrefabID(ScriptableGameObject prefabGameObject)
        {
            AllPrefabs.Add(new Prefab("", prefabGameObject, GetNewUniquePrefabID()));
            UpdatePrefabDictionary();
            return AllPrefabs[AllPrefabs.Count-1].UniqueID;
        }

        /// <summary>
        /// How many times the prefab is placed over all levels, as last counted.
        /// </summary>
        internal int GetAllUsesOfPrefab(int prefabID)
        {
            // Sums across levels, so counts {level 1: 3, level 2: 2} give 5, and an ID that was
            // never counted gives 0.
            return PrefabUseCount.TryGetValue(prefabID, out Dictionary<int, int> uses) ? uses.Values.Sum() : 0;
        }

        /// <summary>
        /// How many times the prefab is placed in one level, as last counted.
        /// </summary>
        internal int GetUsesOfPrefabInLevel(int prefabID, int levelID)
        {
            return PrefabUseCount.TryGetValue(prefabID, out Dictionary<int, int> uses) && uses.TryGetValue(levelID, out int count) ? count : 0;
        }

        /// <summary>
        /// The first prefab template that is an interactable of the type, or null.
        /// </summary>
        private InteractableObject GetInteractableTemplate(InteractType type)
        {
            // The search runs in list order, so when several templates have the type, the earliest
            // one wins.
            foreach (Prefab prefab in AllPrefabs)
            {
                if (prefab.fabbedObject is InteractableObject interactable && interactable.type == type)
                {
                    return interactable;
                }
            }
            return null;
        }

        internal InteractableObject GetBed()
        {
            return GetInteractableTemplate(InteractType.Bed);
        }

        internal InteractableObject GetToilet()
        {
            return GetInteractableTemplate(InteractType.Outhouse);
        }

        /// <summary>
        /// Adds the prefabs of AllPrefabsToMerge.xml whose IDs are not in the list yet, and saves.
        /// </summary>
        internal void MergePrefabList()
        {
            string mergeFile = Path.Combine(BaseGame.DataPath, "AllPrefabsToMerge.xml");
            if (!File.Exists(mergeFile))
            {
                BaseGame.AddBanner("No prefabs to merge in " + mergeFile);
                return;
            }
            List<Prefab> toMerge;
            using (var reader = XmlReader.Create(mergeFile, new XmlReaderSettings()))
            {
                toMerge = (List<Prefab>)deserializer.Deserialize(reader);
            }
            int added = 0;
            foreach (Prefab prefab in toMerge)
            {
                // An ID that is already in the list keeps its existing template, and the incoming
                // one is dropped.
                if (!PrefabsForDrawing.ContainsKey(prefab.UniqueID))
                {
                    // Merged templates get the same Init that LoadPrefabs gives, so they match the
                    // loaded ones.
                    prefab.fabbedObject.Init();
                    AllPrefabs.Add(prefab);
                    added++;
                }
            }
            UpdatePrefabDictionary();
            // The merged list is written back to AllPrefabs.xml, not to the merge file.
            SavePrefabs();
            BaseGame.AddBanner("Merged " + added + " prefabs");
        }

        /// <summary>
        /// Counts the open editor map's placements under its level.
        /// </summary>
        internal void GenerateUseCountFromMap(IEnumerable<IPrefab> prefabObjects)
        {
            GenerateUseCountFromMap(prefabObjects, GameStateGameModeEditor.GetCurrentMapID());
        }

        internal void GenerateUseCountFromMap(IEnumerable<IPrefab> prefabObjects, int levelID)
        {
            // The level's old counts are replaced by the given placements; a level with no
            // placements of an ID gets no entry rather than zero.
            foreach (Dictionary<int, int> levelCounts in PrefabUseCount.Values)
            {
                levelCounts.Remove(levelID);
            }
            foreach (IPrefab prefab in prefabObjects)
            {
                if (PrefabUseCount.ContainsKey(prefab.PrefabID) == false)
                {
                    PrefabUseCount.Add(prefab.PrefabID, new Dictionary<int, int>());
                }
                // A missing level entry reads as 0 through TryGetValue before one is added. For
                // example, three placements of ID 5 and one of ID 7 leave [5][level] = 3 and
                // [7][level] = 1.
                PrefabUseCount[prefab.PrefabID].TryGetValue(levelID, out int count);
                PrefabUseCount[prefab.PrefabID][levelID] = count + 1;
            }
        }
    }
    /// <summary>
    /// One template: a game object stored in the prefab XML with its name and unique ID, plus the
    /// clone step that turns a placement into a new game object.
    /// </summary>
    public class Prefab
    {
        /// <summary>
        /// Derived from the template's object on every read and never serialized.
        /// </summary>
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
        
        /// <summary>
        /// Not serialized, so it starts empty after every load.
        /// </summary>
        [XmlIgnore]
        public HashSet<string> Levels = new HashSet<string>();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the list.
        /// </summary>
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
        /// The type checks run top to bottom, and the first type that matches picks the copy
        /// constructor, so the order decides which copy a template gets when it passes several
        /// checks. Only level exits and interactables receive the placement's location in their
        /// constructor. A template of none of these types yields null, and none of the placement
        /// settings are applied.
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
            if (scriptableobjcopy != null)
            {
                // The location is set before Init, so Init sees the placement's position rather
                // than the template's. Flip, custom data and layer are set after Init.
                scriptableobjcopy.UpdateLocation(prefabData.Location);
                scriptableobjcopy.Init();
                scriptableobjcopy.HorizontalFlip = prefabData.HorizontalFlip;
                scriptableobjcopy.CustomData = prefabData.CustomData;
                scriptableobjcopy.drawLayer = (DrawLayer)prefabData.Layer;
                // -1 is the placement's "no home" value, and it keeps the home copied from the
                // template.
                if (prefabData.HomeID != -1)
                {
                    scriptableobjcopy.HomeID = prefabData.HomeID;
                }

                // A zero Size means the placement was never given its own size, so the template's
                // copied size stays.
                if (fabbedObject is PlaceableObject && prefabData.Size != Point.Zero)
                {
                    scriptableobjcopy.UpdateSize(prefabData.Size.X, prefabData.Size.Y);
                }
                // Collision objects also get their collision box resized and rebuilt at the
                // placement's location, so the box matches the new size.
                if (fabbedObject is CollisionObject && prefabData.Size != Point.Zero)
                {
                    scriptableobjcopy.UpdateSize(prefabData.Size.X, prefabData.Size.Y);
                    scriptableobjcopy.collisionComp.relativeCollision.Size = prefabData.Size;
                    scriptableobjcopy.collisionComp.Init(prefabData.Location);
                }
            }

            return scriptableobjcopy;
        }
    }
    /// <summary>
    /// One placement of a template on a map: the prefab ID plus its own location, size, flip,
    /// layer, home, custom data and save number, saved as one comma-separated line. It holds no
    /// game object of its own; drawing, sizing and lights go through the template in
    /// ManagerToLinkTo.
    /// </summary>
    public class PrefabObject : IPrefab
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
        public int Layer { get; set; }
        public int HomeID = -1;
        public int CustomData = -1;
        /// <summary>
        /// Numbers the placement among the map's saved objects, see UpdateSaveID.
        /// </summary>
        public int SaveID = -1;

        /// <summary>
        /// The manager whose prefabs placements are made from, the editor's or the game's.
        /// </summary>
        public static PrefabManager ManagerToLinkTo;

        /// <summary>
        /// Mirrors Location and Size for hit tests. Only UpdateSize, AdjustLocation, AdjustSize,
        /// ResetSize and the IPrefab setters write it.
        /// </summary>
        Rectangle locRect;
        private int InternalID;
        /// <summary>
        /// Every construction bumps this static counter, so each instance in a run, copies
        /// included, gets a different InternalID; the ID is never saved.
        /// </summary>
        private static int AllocatedIDs = 0;

        /// <summary>
        /// These explicit IPrefab setters keep locRect in step, which writing the public fields
        /// directly does not.
        /// </summary>
        int IPrefab.PrefabID { get { return PrefabID; } set { PrefabID = value; } }
        Point IPrefab.Location { get { return Location; } set { Location = value; locRect.Location = value; } }
        Point IPrefab.Size { get { return Size; } set { Size = value; locRect.Size = value; } }

        public bool IsGridAligned
        {
            // An unknown prefab ID counts as not grid aligned instead of throwing.
            get { return ManagerToLinkTo.PrefabsForDrawing.ContainsKey(PrefabID) && ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.IsGridAligned; }
        }

        public PrefabObject(string line)
        {
            // Format "ID,X,Y[,W,H[,H|N[,Layer,HomeID,CustomData,SaveID]]]"; a malformed number
            // throws FormatException and a line with four fields throws IndexOutOfRange.
            string[] args = line.Split(',');
            PrefabID = int.Parse(args[0]);
            Location = new Point(int.Parse(args[1]), int.Parse(args[2]));
            // For example, "12,64,32" gives ID 12 at (64,32) with zero size, no flip and the
            // template's layer. A line with seven to nine fields sets the layer but leaves HomeID,
            // CustomData and SaveID at -1.
            if (args.Length > 3)
            {
                Size = new Point(int.Parse(args[3]), int.Parse(args[4]));
            }
            if (args.Length > 5)
            {
                HorizontalFlip = (args[5] == "H");
            }
            Layer = args.Length > 6 ? int.Parse(args[6]) : GetDefaultLayer();
            if (args.Length > 9)
            {
                HomeID = int.Parse(args[7]);
                CustomData = int.Parse(args[8]);
                SaveID = int.Parse(args[9]);
            }
            // This constructor does not call UpdateSize, so locRect stays empty until something
            // does.
            InternalID = AllocatedIDs;
            ++AllocatedIDs;
        }

        public PrefabObject(int id, Point location, bool horiFlip = false)
        {
            PrefabID = id;
            Location = location;
            HorizontalFlip = horiFlip;
            Layer = GetDefaultLayer();
            // Unlike the line constructor, this one sizes the placement from its template straight
            // away.
            UpdateSize();
            InternalID = AllocatedIDs;
            ++AllocatedIDs;
        }

        /// <summary>
        /// Any non-zero flip byte means a horizontal flip, and the given layer replaces the default
        /// set by the chained constructor.
        /// </summary>
        public PrefabObject(int id, Point location, byte flip, int layer) : this(id, location, flip != 0)
        {
            Layer = layer;
        }

        public override string ToString()
        {
            // Always writes all ten fields, so it reads back through the line constructor.
            return PrefabID + "," + Location.X + "," + Location.Y + "," + Size.X + "," + Size.Y + "," + (HorizontalFlip ? "H" : "N") + "," + Layer + "," + HomeID + "," + CustomData + "," + SaveID;
        }

        /// <summary>
        /// The draw layer of the prefab's template, or the player layer when the prefab is unknown.
        /// </summary>
        private int GetDefaultLayer()
        {
            return ManagerToLinkTo.PrefabsForDrawing.ContainsKey(PrefabID) ? ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.GetLayer() : (int)DrawLayer.PLAYER;
        }

        /// <summary>
        /// Copies by writing this placement to its line format and parsing it back, so every saved
        /// field carries over and the copy gets a fresh InternalID. SaveID is reset to -1 unless it
        /// is kept, and UpdateSize fills locRect.
        /// </summary>
        public IPrefab CreateCopy(bool includeSaveID)
        {
            PrefabObject copy = new PrefabObject(ToString());
            copy.SaveID = includeSaveID ? SaveID : -1;
            copy.UpdateSize();
            return copy;
        }

        /// <summary>
        /// Remaps the placement only when it uses prefabID; placements of other templates are left
        /// alone.
        /// </summary>
        public void ChangePrefabID(int prefabID, int uniqueID)
        {
            if (PrefabID == prefabID)
            {
                PrefabID = uniqueID;
            }
        }

        /// <summary>
        /// A new game object made from this placement, null when the prefab is unknown.
        /// </summary>
        public ScriptableGameObject GetGameObject()
        {
            return ManagerToLinkTo.CreateNewObjectBasedOnID(this);
        }

        public void SetHomeID(int newHome)
        {
            HomeID = newHome;
        }

        public int GetHomeID()
        {
            return HomeID;
        }

        public void SetCustomData(int newCustomData)
        {
            CustomData = newCustomData;
        }

        public int GetCustomData()
        {
            return CustomData;
        }

        public byte GetFlip()
        {
            // Maps the flag onto the sprite flip values, narrowed to a byte.
            return (byte)(HorizontalFlip ? ScriptableGameObject.SpriteFlip.HORIZONTAL : ScriptableGameObject.SpriteFlip.NONE);
        }

        public void AdjustFlip()
        {
            HorizontalFlip = !HorizontalFlip;
        }

        public void AlignObject(int actualTileSize)
        {
            GridAlign(actualTileSize);
        }

        public bool IsDifferentLayerToDefault()
        {
            return Layer != GetDefaultLayer();
        }

        public int GetSpriteIfPresent()
        {
            return ManagerToLinkTo.PrefabsForDrawing.ContainsKey(PrefabID) ? ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.GetSprite() : -1;
        }

        public void DrawEditor(BaseGame game)
        {
            Draw(game);
        }

        public IEnumerable<PrefabObject> GetPrefabs()
        {
            yield return this;
        }

        public void SaveToFile(StreamWriter file)
        {
            file.WriteLine(ToString());
        }

        public void UpdateSaveID(ref int savedIDCounter)
        {
            SaveID = savedIDCounter++;
        }

        public Component_Light GetLightComponent()
        {
            return ManagerToLinkTo.PrefabsForDrawing.ContainsKey(PrefabID) ? ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.light : null;
        }

        /// <summary>
        /// Where the template's light falls with this placement's location, empty when it has no
        /// light.
        /// </summary>
        public Rectangle GetLightComponentPosition()
        {
            Component_Light light = GetLightComponent();
            if (light == null)
            {
                return Rectangle.Empty;
            }
            // For example, location (100,200), light centre (16,16) and start radius 64 give
            // (84,184,64,64), a square centred on the light.
            return new Rectangle(Location.X + light.lightCentre.X - light.startRadius / 2, Location.Y + light.lightCentre.Y - light.startRadius / 2, light.startRadius, light.startRadius);
        }

        public bool IsLightComponentOnScreen()
        {
            // A placement whose template has no light is never counted as on screen.
            return GetLightComponent() != null && GetLightComponentPosition().Intersects(BaseGame.CameraWindowRect);
        }

        /// <summary>
        /// Every placement of a template draws through one shared object. Its location, size and
        /// flip are overwritten with this placement's values each time, so the template keeps the
        /// values of the last placement drawn. An unknown ID draws nothing.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            if (ManagerToLinkTo.PrefabsForDrawing.ContainsKey(PrefabID) == false)
			{
				return;
			}
			ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Location = Location;
            ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size = Size;
            ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.HorizontalFlip = HorizontalFlip;
            ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.PlaceSecondThingRelativeToLocation();
            ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Draw(game);
        }

        public void AdjustLocation(Point change)
        {
            AdjustLocation(change.X, change.Y);
        }
        /// <summary>
        /// The fix rounds toward zero because C#'s remainder takes the sign of the dividend: X
        /// moved to 5 becomes 4, and X moved to -3 becomes -2. The open editor map re-sorts its
        /// placements after every move, so an editor map must be loaded.
        /// </summary>
        public void AdjustLocation(int x, int y, bool alignmentfixrequired = true)
        {
            Location.X += x;
            Location.Y += y;
            // The fix keeps the coordinates even, as groups do
            if (alignmentfixrequired)
            {
                Location.X -= Location.X % 2;
                Location.Y -= Location.Y % 2;
            }
            locRect.Location = Location;
            GameStateGameModeEditor.currentMap.SortPrefabObjects();
        }

        /// <summary>
        /// Indexes the dictionary directly, so PrefabID must be a known template or this throws.
        /// </summary>
        public bool IntersectsSecondThing(Rectangle mouseRelativePosition)
        {
            ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.PlaceSecondThingRelativeToLocation();
            return ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.IntersectsSecondThing(mouseRelativePosition);
        }

        /// <summary>
        /// Snaps down to the tile grid by truncating division; with a tile size of 32, X 70 moves
        /// by 64 - 70 = -6. The move goes through AdjustLocation, so the even-coordinate fix also
        /// applies. Templates that are not grid aligned are left as they are.
        /// </summary>
        internal void GridAlign(int tilesize)
        {
            if (ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.IsGridAligned == false)
            {
                return;
            }
            AdjustLocation(Location.X / tilesize * tilesize - Location.X, Location.Y / tilesize * tilesize - Location.Y);

        }

        /// <summary>
        /// Non-scalable templates (neither PlaceableObject nor CollisionObject) take the template's
        /// size whenever locRect differs from it. Otherwise the placement keeps its own Size and
        /// falls back to the template's only while Size is zero. Either way locRect takes Location,
        /// and an unknown ID changes nothing.
        /// </summary>
        public void UpdateSize()
        {
            if (ManagerToLinkTo.PrefabsForDrawing.ContainsKey(PrefabID) == false)
            {
                return;
            }


            // only resize non-scalable objects based on sprite size


            if (ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject is PlaceableObject == false
                 && ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject is CollisionObject == false
                 && locRect.Size != ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size)
            {
                locRect.Location = Location;
                locRect.Size = ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
                Size = locRect.Size;
            }
            else
            {
                locRect.Location = Location;
                if (Size == Point.Zero)
                {
                    Size = ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
                }
                locRect.Size = Size;
            }
        }

        public void AdjustSize(Point delta)
        {
            AdjustSize(delta.X, delta.Y);
        }

        /// <summary>
        /// Starts from the template's size if none is set, then clamps each side to at least 1, so
        /// Size (32,32) with delta (-40,0) becomes (1,32).
        /// </summary>
        public void AdjustSize(int xDelta, int yDelta)
        {
            // this only makes sense for scalar objects
            if (Size == Point.Zero)
            {
                Size = ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
            }
            Size.X += xDelta;
            Size.Y += yDelta;
            Size.X = Math.Max(Size.X, 1);
            Size.Y = Math.Max(Size.Y, 1);
            locRect.Size = Size;
        }


        /// <summary>
        /// Placeables reset to their sprite's source rectangle at double size, so 16 by 24 becomes
        /// 32 by 48; other templates reset to the template's current size.
        /// </summary>
        public void ResetSize()
        {
            if (ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject is PlaceableObject)
            {
                // this only makes sense for scalar objects
                var placeableObject = (ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject as PlaceableObject);
                Size = new Point(BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Height * 2);
            }
            else
            {
                Size = ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Size;
            }
            
            locRect.Size = Size;
        }

        /// <summary>
        /// Returns the per-run InternalID, not the prefab ID or the SaveID.
        /// </summary>
        public int GetAddress()
        {
            return InternalID;
        }

        /// <summary>
        /// Moves the shared template and its collision component to this placement before the
        /// collision is drawn.
        /// </summary>
        public void DrawCollision(BaseGame game)
        {
            if (ManagerToLinkTo.PrefabsForDrawing.ContainsKey(PrefabID) == false)
			{
				return;
			}

            ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location.Location = Location;
            if (ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.collisionComp != null)
            {
                ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.collisionComp.UpdatePosition(ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.Location);
                
            }
            ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject.DrawCollision(game);
        }

        /// <summary>
        /// A placeable counts as scaled when its size differs from the double-size sprite that
        /// ResetSize gives; other templates never count as scaled.
        /// </summary>
        public bool IsScaled()
        {
            if (ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject is PlaceableObject)
            {
                // this only makes sense for scalar objects
                var placeableObject = (ManagerToLinkTo.PrefabsForDrawing[PrefabID].fabbedObject as PlaceableObject);
                return (Size.X != BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Width * 2 || Size.Y != BaseGame.allSprites.sprites[placeableObject.SpriteIdx].sourcerect.Height * 2);
                
            }
            return false;
        }
    }
}
