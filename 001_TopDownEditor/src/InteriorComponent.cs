/*
 * Defines two drawable groups of combo sprites that sit at an offset inside a larger owner and are
 * placed, drawn, copied and saved as a unit. InteriorComponent holds its sprites, an optional tile
 * stamp drawn at a chosen point in the sprite order, and an optional collision. It can be built
 * from a pipe-delimited header line, copied, compared and written back out as lines.
 * SetActualPosition must run with the owner's position before drawing, because it places every
 * sprite and the tile stamp and computes the bounding Location that GetMaxHeight falls back on.
 * ObjectInteriorComponent is a reduced form converted from an InteriorComponent that keeps no tile
 * stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

using Microsoft.Xna.Framework;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    public class InteriorComponent : IDraw
    {
        /// <summary>
        /// Sprites are drawn in list order. Sprites are changed in place during foreach loops, so
        /// they are reference objects, and a copied component shares them with its source.
        /// </summary>
        public List<ComboSpriteComponent> components = new List<ComboSpriteComponent>();
        /// <summary>
        /// Offset of this group from the owner's position. SetActualPosition adds it to the
        /// position it is given.
        /// </summary>
        public Point relativePosition;
        public DrawLayer layer;

        /// <summary>
        /// Bounding box of all sprites plus the tile stamp, recomputed by SetActualPosition. It is
        /// excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public Rectangle Location;

        public Component_Collision collisionComp = null;


        /// <summary>
        /// Offset of the tile stamp from relativePosition, not from the owner.
        /// </summary>
        public Point tileComponentRelativePosition;
        /// <summary>
        /// Number of sprites drawn before the tile stamp. A value equal to components.Count draws
        /// the stamp last. A negative value, or one above Count, never draws it unless the list is
        /// empty.
        /// </summary>
        public int DrawTilesIdx = 0;
        /// <summary>
        /// Screen position of the tile stamp, set by SetActualPosition and read by both draw
        /// methods.
        /// </summary>
        private Point actualTilePosition;

        public TileStamp tileComponent;

        /// <summary>
        /// Stays 0 for instances made by the parameterless constructor, since only the other two
        /// constructors assign it.
        /// </summary>
        int UID;

        public InteriorComponent() { }

        /// <summary>
        /// Reads only the header fields, in the order Save writes them after its "CompStart"
        /// marker: position, layer as an integer, tile offset and draw index. Sprites, tile stamp
        /// and collision are not read here. For example, "16,8|2|0,0|1" gives relativePosition
        /// (16,8), layer 2, tile offset (0,0) and DrawTilesIdx 1.
        /// </summary>
        public InteriorComponent(string line)
        {
            //parse parameters
            string[] param = line.Split('|');
            relativePosition = UtilityFunctions.ParsePoint(param[0], ',');
            layer = (DrawLayer)UtilityFunctions.ParseInt(param[1]);

            tileComponentRelativePosition = UtilityFunctions.ParsePoint(param[2], ',');

            DrawTilesIdx = UtilityFunctions.ParseInt(param[3]);
            UID = ScriptableGameObject.GetNewID();
        }
        /// <summary>
        /// Sprite objects are shared with the source, while the collision and tile stamp get their
        /// own copies through their copy constructors. The copy always receives a new UID.
        /// </summary>
        public InteriorComponent(InteriorComponent existing)
        {
            foreach (var component in existing.components)
            {
                components.Add(component);
            }

            relativePosition = existing.relativePosition;
            layer = existing.layer;
            Location = existing.Location;

            // The subtype test has to come first, because a Component_MultiCollision is also a
            // Component_Collision. Testing the base type first would copy it as a plain collision.
            if (existing.collisionComp is Component_MultiCollision multi)
            {
                collisionComp = new Component_MultiCollision(multi);
            }
            else if(existing.collisionComp != null)
            {
                collisionComp = new Component_Collision(existing.collisionComp);
            }
            tileComponentRelativePosition = existing.tileComponentRelativePosition;
            DrawTilesIdx = existing.DrawTilesIdx;
            if(existing.tileComponent != null)
                tileComponent = new TileStamp(existing.tileComponent);
            UID = ScriptableGameObject.GetNewID();
        }

        /// <summary>
        /// Compares position, layer, tile offset, draw index and sprite count, then each sprite
        /// pair in list order, then the tile stamps. Collision, Location and UID are ignored, so
        /// two components with different collisions can still count as equivalent.
        /// </summary>
        internal bool EquivalentTo(InteriorComponent compare)
        {
            if(relativePosition.Equals(compare.relativePosition)
                && layer == compare.layer && tileComponentRelativePosition == compare.tileComponentRelativePosition
                && DrawTilesIdx == compare.DrawTilesIdx && components.Count == compare.components.Count)
            {
                // Either both have a tile stamp or neither does. If only one has a stamp, the
                // result is false.
                if ((tileComponent != null && compare.tileComponent != null)
                    || (tileComponent == null && compare.tileComponent == null))
                {
                    for (int i = 0; i < components.Count; i++)
                    {
                        if (!(components[i].Equals(compare.components[i])))
                        {
                            return false;
                        }
                    }
                    if (tileComponent != null)
                        if (!(tileComponent.Equals(compare.tileComponent)))
                            return false;

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Writes a "CompStart" header line, then one "spriteIdx|x,y|flip" line per sprite, then
        /// the tile stamp's ToString line if present. Any collision then writes its own lines.
        /// </summary>
        internal void Save(StreamWriter file)
        {
            file.WriteLine("CompStart|" + relativePosition.X + "," + relativePosition.Y + "|" + (int)layer + "|" + tileComponentRelativePosition.X + "," + tileComponentRelativePosition.Y + "|" + DrawTilesIdx);
            foreach (ComboSpriteComponent component in components)
            {
                file.WriteLine(component.SpriteIdx + "|" + component.RelativeLocation.X + "," + component.RelativeLocation.Y + "|" + component.Flip);
            }
            if (tileComponent != null)
            {
                file.WriteLine(tileComponent.ToString());
            }
            if(collisionComp != null)
            {
                collisionComp.Save(file);
            }
        }
        /// <summary>
        /// MistHeight is ignored, and the whole group is drawn.
        /// </summary>
        public virtual void DrawPartial(BaseGame game, int MistHeight)
        {
            Draw(game);
        }
        /// <summary>
        /// Interleaves the tile stamp into the sprite order at DrawTilesIdx. With three sprites and
        /// DrawTilesIdx 1, the order is sprite0, stamp, sprite1, sprite2.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (DrawTilesIdx == i && tileComponent != null)
                {
                    tileComponent.DrawIngame(game, actualTilePosition, TopDownMap.ACTUAL_TILE_SIZE);
                }
                components[i].Draw(game);
            }
            // Covers a stamp placed after all sprites, and a stamp with no sprites at all whatever
            // the index.
            if (components.Count == 0 || DrawTilesIdx == components.Count)
            {
                if (tileComponent != null)
                {
                    tileComponent.DrawIngame(game, actualTilePosition, TopDownMap.ACTUAL_TILE_SIZE);
                }
            }
        }
        /// <summary>
        /// Uses the same interleaving as Draw. Each sprite first gets HandleAlpha with its own
        /// actual location and 0 before being drawn; the tile stamp gets no alpha step.
        /// </summary>
        internal void DrawAlpha(BaseGame game)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (DrawTilesIdx == i && tileComponent != null)
                {
                    tileComponent.DrawIngame(game, actualTilePosition, TopDownMap.ACTUAL_TILE_SIZE);
                }
                components[i].HandleAlpha(components[i].ActualLocation, 0);
                components[i].Draw(game);
            }
            if (components.Count == 0 || DrawTilesIdx == components.Count)
            {
                if (tileComponent != null)
                {
                    tileComponent.DrawIngame(game, actualTilePosition, TopDownMap.ACTUAL_TILE_SIZE);
                }
            }
        }
        /// <summary>
        /// Places every sprite at location + relativePosition and grows a min/max box over their
        /// rectangles and the tile stamp's area. For example, location (100,50) with
        /// relativePosition (10,0) and one sprite ending up at (110,50) sized 32x16 gives Location
        /// (110,50,32,16) when there is no stamp.
        /// </summary>
        internal void SetActualPosition(Point location)
        {
            int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
            foreach (ComboSpriteComponent component in components)
            {
                component.SetActualLocation(location + relativePosition);
                if (component.ActualLocation.X < minX)
                    minX = component.ActualLocation.X;
                if (component.ActualLocation.Right > maxX)
                    maxX = component.ActualLocation.Right;
                if (component.ActualLocation.Y < minY)
                    minY = component.ActualLocation.Y;
                if (component.ActualLocation.Bottom > maxY)
                    maxY = component.ActualLocation.Bottom;
            }

            // Computed even without a stamp, so both draw methods always read a current value.
            actualTilePosition = location + relativePosition + tileComponentRelativePosition;
            if (tileComponent != null)
            {
                if (actualTilePosition.X < minX)
                    minX = actualTilePosition.X;
                // The stamp's extent is its tile width and height times
                // TopDownMap.ACTUAL_TILE_SIZE.
                if (actualTilePosition.X + tileComponent.Width * TopDownMap.ACTUAL_TILE_SIZE > maxX)
                    maxX = actualTilePosition.X + tileComponent.Width * TopDownMap.ACTUAL_TILE_SIZE;
                if (actualTilePosition.Y < minY)
                    minY = actualTilePosition.Y;
                if (actualTilePosition.Y + tileComponent.Height * TopDownMap.ACTUAL_TILE_SIZE > maxY)
                    maxY = actualTilePosition.Y + tileComponent.Height * TopDownMap.ACTUAL_TILE_SIZE;
            }
            Location.Location = new Point(minX, minY);
            Location.Size = new Point(maxX - minX, maxY - minY);
        }
        /// <summary>
        /// Shifts the smallest X and the smallest Y among the sprite offsets and the tile offset to
        /// 0, and moves relativePosition by the same amount, so nothing moves on screen. Sprites at
        /// (-8,4) and (16,-2) give an offset of (-8,-2); they become (0,6) and (24,0), and
        /// relativePosition drops by (8,2).
        /// </summary>
        internal void AdjustToPositiveRelativePositions()
        {
            Point offset = new Point(int.MaxValue);
            foreach (ComboSpriteComponent component in components)
            {
                if (component.RelativeLocation.X < offset.X)
                    offset.X = component.RelativeLocation.X;
                if (component.RelativeLocation.Y < offset.Y)
                    offset.Y = component.RelativeLocation.Y;
            }
            if (tileComponent != null)
            {
                if (tileComponentRelativePosition.X < offset.X)
                    offset.X = tileComponentRelativePosition.X;
                if (tileComponentRelativePosition.Y < offset.Y)
                    offset.Y = tileComponentRelativePosition.Y;
            }
            // A positive minimum is shifted down too. A single sprite at (5,5) becomes (0,0), and
            // relativePosition grows by (5,5).
            if (offset != Point.Zero)
            {
                foreach (ComboSpriteComponent component in components)
                {
                    component.RelativeLocation -= offset;
                }
                if (tileComponent != null)
                {
                    tileComponentRelativePosition -= offset;
                }
                relativePosition += offset;
            }
        }

        /// <summary>
        /// Delegates to each sprite so its size follows its current sprite. Location is not updated
        /// until the next SetActualPosition.
        /// </summary>
        internal void AdjustSizeOfComponents()
        {
            foreach (ComboSpriteComponent component in components)
            {
                component.AdjustSizeToSprite();
            }

        }


        /// <summary>
        /// Neither class supplies a palette swap.
        /// </summary>
        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public int GetAddress()
        {
            return UID;
        }

        /// <summary>
        /// Uses the collision's own value when one exists. Otherwise it uses the bottom edge of
        /// Location from the last SetActualPosition.
        /// </summary>
        public int GetMaxHeight()
        {
            if(collisionComp == null)
            {
                return Location.Bottom;
            }
            return collisionComp.GetMaxHeight();
        }

        public int GetLayer()
        {
            return (int)layer;
        }

        void IDraw.Draw(BaseGame game)
        {
            Draw(game);
        }

        /// <summary>
        /// Reports itself as always on screen, so it is never culled by this check.
        /// </summary>
        public bool IsOnScreen()
        {
            return true;
        }
    }
    /// <summary>
    /// Tile-free counterpart of InteriorComponent, with the same placement, drawing and ID
    /// handling.
    /// </summary>
    public class ObjectInteriorComponent : IDraw
    {
        public List<ComboSpriteComponent> components = new List<ComboSpriteComponent>();

        public Point position;
        public DrawLayer layer;
        public Rectangle Location;

        public Component_Collision collisionComp = null;

        int UID;

        public ObjectInteriorComponent() { }

        /// <summary>
        /// Drops the tile stamp, tile offset and draw index, and takes position from
        /// relativePosition. A multi-collision source is copied through the plain
        /// Component_Collision constructor, not Component_MultiCollision.
        /// </summary>
        public ObjectInteriorComponent(InteriorComponent existing)
        {
            foreach (var component in existing.components)
            {
                components.Add(component);
            }

            position = existing.relativePosition;
            layer = existing.layer;
            Location = existing.Location;

            if (existing.collisionComp != null)
            {
                collisionComp = new Component_Collision(existing.collisionComp);
            }
            UID = ScriptableGameObject.GetNewID();
        }

        public virtual void DrawPartial(BaseGame game, int MistHeight)
        {
            Draw(game);
        }
        internal void Draw(BaseGame game)
        {
            foreach (ComboSpriteComponent component in components)
            {
                component.Draw(game);
            }
        }
        internal void DrawAlpha(BaseGame game)
        {
            foreach (ComboSpriteComponent component in components)
            {
                component.HandleAlpha(component.ActualLocation, 0);
                component.Draw(game);
            }
        }
        /// <summary>
        /// Same bounding-box pass as InteriorComponent.SetActualPosition, but over sprites only.
        /// </summary>
        internal void SetActualPosition(Point location)
        {
            int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
            foreach (ComboSpriteComponent component in components)
            {
                component.SetActualLocation(location + position);
                if (component.ActualLocation.X < minX)
                    minX = component.ActualLocation.X;
                if (component.ActualLocation.Right > maxX)
                    maxX = component.ActualLocation.Right;
                if (component.ActualLocation.Y < minY)
                    minY = component.ActualLocation.Y;
                if (component.ActualLocation.Bottom > maxY)
                    maxY = component.ActualLocation.Bottom;
            }
            Location.Location = new Point(minX, minY);
            Location.Size = new Point(maxX - minX, maxY - minY);
        }
        /// <summary>
        /// Same normalisation as in InteriorComponent, without a tile offset to consider.
        /// </summary>
        internal void AdjustToPositiveRelativePositions()
        {
            Point offset = new Point(int.MaxValue);
            foreach (ComboSpriteComponent component in components)
            {
                if (component.RelativeLocation.X < offset.X)
                    offset.X = component.RelativeLocation.X;
                if (component.RelativeLocation.Y < offset.Y)
                    offset.Y = component.RelativeLocation.Y;
            }
            if (offset != Point.Zero)
            {
                foreach (ComboSpriteComponent component in components)
                {
                    component.RelativeLocation -= offset;
                }
                position += offset;
            }
        }

        internal void AdjustSizeOfComponents()
        {
            foreach (ComboSpriteComponent component in components)
            {
                component.AdjustSizeToSprite();
            }

        }


        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public int GetAddress()
        {
            return UID;
        }

        /// <summary>
        /// Always uses Location.Bottom, even when collisionComp is set.
        /// </summary>
        public int GetMaxHeight()
        {
            return Location.Bottom;
        }

        public int GetLayer()
        {
            return (int)layer;
        }
        void IDraw.Draw(BaseGame game)
        {
            Draw(game);
        }

        public bool IsOnScreen()
        {
            return true;
        }
    }
}
