/*
 * An editor prefab that wraps a list of PrefabObjects so they can be moved, aligned, copied, drawn
 * and saved as one unit. Most members pass the call on to each child. The position members also
 * keep the group's own Location and the cached locRect in step. Many IPrefab members return fixed
 * values (-1, 0, false, an empty rectangle or null) because the group has no sprite, address or
 * custom data of its own. Saving writes a header line starting with "G", then one tab-indented
 * line per child.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class GroupingPrefabObject : IPrefab
    {
        /// <summary>
        /// Reported as this prefab's PrefabID, and the interface setter discards any assigned
        /// value.
        /// </summary>
        public static int GROUPING_PREFAB_ID = -1;

        public Point Location { get; set; }

        public Point Size { get; set; }

        /// <summary>
        /// A cached copy of Location and Size. The property setters do not refresh it, so each
        /// method that moves or resizes the group updates it itself.
        /// </summary>
        private Rectangle locRect;

        public int Layer { get; set; }

        int IPrefab.PrefabID {
            get
            {
                return GROUPING_PREFAB_ID;
            }
            set
            {

            }
        }

        [XmlIgnore]
        public Rectangle LocationRect
        {
            get
            {
                return locRect;
            }
        }

        /// <summary>
        /// True as soon as any one child is grid-aligned.
        /// </summary>
        public bool IsGridAligned { get {
                for (int i = 0; i < groupedObjects.Count; i++)
                {
                    if (groupedObjects[i].IsGridAligned)
                        return true;
                }

                return false;
            } }

        public List<PrefabObject> groupedObjects=new List<PrefabObject>();

        public GroupingPrefabObject(Point loc, Point siz, int layer)
        {
            Location = loc;
            Size = siz;
            Layer = layer;

            // No children exist yet, so this only copies Location and Size into locRect.
            UpdateSize();
        }

        /// <summary>
        /// Reads layer, x, y, width and height from the first five comma fields. Unlike the other
        /// constructor, it does not call UpdateSize, so locRect stays empty until UpdateSize or
        /// ResetSize runs. Children are not read here.
        /// </summary>
        public GroupingPrefabObject(string line)
        {
            string[] splitup = line.Split(',');
            Layer = UtilityFunctions.ParseInt(splitup[0]);
            Location = new Point(UtilityFunctions.ParseInt(splitup[1]), UtilityFunctions.ParseInt(splitup[2]));
            Size = new Point(UtilityFunctions.ParseInt(splitup[3]), UtilityFunctions.ParseInt(splitup[4]));
        }

        public IPrefab CreateCopy(bool includeSaveID)
        {
            GroupingPrefabObject copeObj = new GroupingPrefabObject(Location,Size,Layer);
            foreach (var sub in groupedObjects)
            {
                // Children are copied through their own CreateCopy, so the new group owns separate
                // child objects.
                copeObj.groupedObjects.Add(sub.CreateCopy(includeSaveID) as PrefabObject);
            }

            return copeObj;
        }

        public void ChangePrefabID(int prefabID, int uniqueID)
        {
            foreach (var sub in groupedObjects)
            {
                sub.ChangePrefabID(prefabID, uniqueID);
            }
        }

        public void UpdateSize()
        {
            foreach (var sub in groupedObjects)
            {
                sub.UpdateSize();
            }

            locRect.Location = Location;
            locRect.Size = Size;
        }

        public ScriptableGameObject GetGameObject()
        {
            return new GroupingGameObject();
        }

        public int GetAddress()
        {
            return 0;
        }

        public void AdjustLocation(Point change)
        {
            AdjustLocation(change.X, change.Y);
        }

        /// <summary>
        /// Moves the group and every child by the same offset, and passes the alignment flag on to
        /// each child.
        /// </summary>
        public void AdjustLocation(int x, int y,bool alignmentfixrequired=true)
        {
            Location = new Point(Location.X + x, Location.Y + y);
            locRect.Location = Location;

            if (alignmentfixrequired)
                AlignmentFixup();

            foreach (var sub in groupedObjects)
            {
                sub.AdjustLocation(x, y, alignmentfixrequired);
            }
        }

        /// <summary>
        /// Snaps the group to even coordinates; C# % keeps the dividend's sign. For example, X=5
        /// moves by -1 to 4, and X=-3 moves by +1 to -2. It passes false so the move does not call
        /// this again, while the children are still moved by the same amount.
        /// </summary>
        public void AlignmentFixup()
        {
            //fix the coords to be even
            if (Location.X % 2 != 0 || Location.Y % 2 != 0)
            {
                AdjustLocation(-Location.X % 2, -Location.Y % 2,false);
            }
        }

        public void SetHomeID(int newHome)
        {
            foreach (var sub in groupedObjects)
            {
                sub.SetHomeID(newHome);
            }
        }

        /// <summary>
        /// If any child is grid-aligned, the whole group shifts by the offset that snaps the first
        /// such child, which keeps the children's layout. For example, with tilesize 32 and the
        /// child at X=70, the shift is -6, giving 64. Otherwise each child aligns itself.
        /// </summary>
        public void AlignObject(int tilesize)
        {
            if (IsGridAligned)
            {
                Point p = Point.Zero;
                foreach (var sub in groupedObjects)
                {
                    if (!sub.IsGridAligned)
                        continue;
                    p.X = -sub.Location.X % tilesize;
                    p.Y = -sub.Location.Y % tilesize;
                    break;
                }
                foreach (var sub in groupedObjects)
                {
                    sub.AdjustLocation(p.X, p.Y);
                }
                // The group's own position shifts by the same offset as its children.
                Location += p; 
                locRect.Location = Location;
                return;
            }

            foreach (var sub in groupedObjects)
            {
                sub.AlignObject(tilesize);
            }


        }

        public IEnumerable<PrefabObject> GetPrefabs()
        {
            foreach (var sub in groupedObjects)
            {
                yield return sub;
            }
        }

        public bool IsScaled()
        {
            return false;
        }

        public void DrawEditor(BaseGame game)
        {
            foreach (var sub in groupedObjects)
            {
                sub.DrawEditor(game);
            }
        }

        public void DrawCollision(BaseGame game)
        {
            foreach (var sub in groupedObjects)
            {
                sub.DrawCollision(game);
            }
        }

        public void AdjustFlip()
        {

        }

        public bool IntersectsSecondThing(Rectangle mouseRelativePosition)
        {
            return false;
        }

        public int GetSpriteIfPresent()
        {
            return -1;
        }

        public void SetCustomData(int newCustomData)
        {

        }

        public int GetHomeID()
        {
            return -1;
        }

        /// <summary>
        /// Resets every child's size first, then sets the group bounds to the rectangle that covers
        /// all children.
        /// </summary>
        public void ResetSize()
        {
            List<IPrefab> tmplist = new List<IPrefab>();//lazy method to use existing helper function
            foreach (var sub in groupedObjects)
            {
                sub.ResetSize();
                tmplist.Add(sub);
            }

           Rectangle tmpRect= EditorGameObjectState.GetSelectionExtent(tmplist);

            Location = tmpRect.Location;
            Size = tmpRect.Size;
            locRect.Location = Location;
            locRect.Size = Size;
        }

        public void AdjustSize(Point size)
        {

        }

        public void AdjustSize(int x, int y)
        {

        }

        public int GetCustomData()
        {
            return -1;
        }

        public byte GetFlip()
        {
            return 0;
        }

        public bool IsDifferentLayerToDefault()
        {
            return false;
        }

        public void SaveToFile(StreamWriter file)
        {
            // The header is followed by one tab-prefixed line per child, in list order.
            file.WriteLine(ToString());
            foreach (var sub in groupedObjects)
            {
                file.WriteLine("\t" + sub.ToString());
            }
        }

        public override string ToString()
        {
           return "G"+Layer + "," + Location.X + "," + Location.Y + "," + Size.X + "," + Size.Y;
        }

        public void UpdateSaveID(ref int savedIDCounter)
        {
            // The counter is passed by reference, so each child sees it as the previous child left
            // it.
            foreach (var sub in groupedObjects)
            {
                sub.UpdateSaveID(ref savedIDCounter);
            }
        }

        /// <summary>
        /// This and the two light getters below use the first child whose light is on screen. With
        /// no such child, they give false, an empty rectangle or null.
        /// </summary>
        public bool IsLightComponentOnScreen()
        {
            foreach (var sub in groupedObjects)
            {
                if (sub.IsLightComponentOnScreen())
                    return true;
            }

            return false;
        }

        public Rectangle GetLightComponentPosition()
        {
            foreach (var sub in groupedObjects)
            {
                if (sub.IsLightComponentOnScreen())
                    return sub.GetLightComponentPosition();
            }

            return Rectangle.Empty;
        }

        public Component_Light GetLightComponent()
        {
            foreach (var sub in groupedObjects)
            {
                if (sub.IsLightComponentOnScreen())
                    return sub.GetLightComponent();
            }

            return null;
        }
    }
}
