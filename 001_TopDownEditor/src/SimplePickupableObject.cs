/*
 * A world pickup standing in for the item of LootManager.FullItemList given by StandinForObjectID.
 * It draws that item's sprite at twice its size, outlines it when the player would highlight it,
 * fades it when sunk, and shows a pulsing sparkle while the player is within 500. Each update it
 * offers itself to the player while their movement rectangle overlaps it, and it is never saved
 * with the map. Init sets its size and sparkle position, so it must run after Location is set.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimplePickupableObject : ScriptableGameObject
    {

        public static float OBJECT_SCALE = 2f;

        [XmlIgnore]
        public int PickupID = -1;
        /// <summary>
        /// Index into LootManager.FullItemList and, once cast, the ItemLookup value; every draw and
        /// the info text read it.
        /// </summary>
        public int StandinForObjectID;
        /// <summary>
        /// The rating of the item picked up, 1 to 5.
        /// </summary>
        public int StarRating = 1;
        private Point highlightPoint;
        private int highlightSize = 12;
        private double pulseOffset = 0.2;

        internal override bool ShouldSave() { return false; }
        internal override string GetObjectInfo()
        {
            return "SimplePickup" + StandinForObjectID + " " + LootManager.FullItemList[StandinForObjectID].Name;
        }

        public SimplePickupableObject(int ObjectID)
        {
            this.StandinForObjectID = ObjectID;
            Setup();
        }

        public SimplePickupableObject()
        {
            Setup();
        }

        /// <summary>
        /// The item the pickup stands in for.
        /// </summary>
        public ItemLookup item
        {
            get { return (ItemLookup)StandinForObjectID; }
        }

        private void Setup()
        {
            this.Updateable = true;
            this.Drawable = true;
        }

        public SimplePickupableObject(SimplePickupableObject existing)
        {
            Copy(existing);
            this.StandinForObjectID = existing.StandinForObjectID;
            this.StarRating = existing.StarRating;
            Setup();
        }

        public override bool EquivalentTo(object obj)
        {
            SimplePickupableObject pbgco = obj as SimplePickupableObject;

            // Equivalence adds the item ID to the base test, while the hash stays the base one.
            return pbgco != null && base.EquivalentTo(obj) &&
                StandinForObjectID == pbgco.StandinForObjectID;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public override void Init()
        {
            base.Init();

            highlightPoint = this.Location.Center;
            pulseOffset = BaseGame.randgenerator.Next(100) / 100.0;
            var sprite = BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[StandinForObjectID].spriteIdx);
            // A 16 by 16 sprite, for example, becomes a 32 by 32 object.
            UpdateSize((int)(sprite.sourcerect.Width * OBJECT_SCALE), (int)(sprite.sourcerect.Height * OBJECT_SCALE));
        }


        public override void Draw(BaseGame game)
        {
            if (GameStatePlayGame.player != null)
            {
                if (GameStatePlayGame.player.ShouldHighlight(this))
                {
                    // The outline is the same sprite drawn 2 pixels larger on each side, tinted,
                    // beneath the main sprite.
                    Rectangle uprect = new Rectangle(Location.X - 2, Location.Y - 2, Location.Width + 4, Location.Height + 4);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[StandinForObjectID].spriteIdx), uprect, Color.LightSeaGreen);
                }
            }


            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[StandinForObjectID].spriteIdx), this.Location, Color.White * (this.HasSunk ? 0.2f : 1));

            if (GameStatePlayGame.IsObjectCloseToPlayer(this, 500))
            {
                int baseSize = highlightSize;
                // The scale swings between 0.8 and 1.4 at about 0.8 cycles per second, so the 12
                // pixel sparkle spans roughly 9 to 16 pixels around highlightPoint.
                float scale = 1.1f + (float)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 0.3f);
                Rectangle uprect = new Rectangle(highlightPoint.X - (int)(baseSize / 2 * scale), highlightPoint.Y - (int)(baseSize / 2 * scale), (int)(scale * baseSize), (int)(scale * baseSize));
                float opacity = (float)Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 0.5f + 0.5f;
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25119), uprect, Color.Yellow * opacity);
                // When the pulse is almost invisible, the sparkle jumps to a new spot within -12
                // to 11 pixels of the centre on each axis.
                if (opacity <= 0.01f)
                {
                    highlightPoint.X = this.Location.Center.X + BaseGame.randgenerator.Next(-highlightSize, highlightSize);
                    highlightPoint.Y = this.Location.Center.Y + BaseGame.randgenerator.Next(-highlightSize, highlightSize);
                }
            }
 

        }

        public override void Update()
        {
            // PickupAvailable is called on every update for as long as the overlap lasts.
            if (GameStatePlayGame.player.MovementComp.Intersects(this.Location))
            {
                GameStatePlayGame.player.PickupAvailable(this);
            }
        }

        internal override bool HasSecondThing()
        {
            return false;
        }
    }
}
