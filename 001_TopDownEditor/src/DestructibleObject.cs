/*
 * Represents a map object with an intact sprite and a destroyed sprite that the player can cut
 * once. GatherObject flips it to destroyed, records a CUT_GRASS event, emits particles and drops
 * it to the ground draw layer. ResetDestroyedState reverses the flag and the layer. Draw picks the
 * sprite from the flag and adds a tinted overlay in debug mode. These objects are never saved, and
 * their destroyed state is not serialized.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class DestructibleObject : ScriptableGameObject
    {
        /// <summary>
        /// Excluded from XML serialization, so the flag is never restored from file.
        /// </summary>
        [XmlIgnore]
        public bool IsDestroyed = false;
        public int SpriteIdx = 37;
        public int DestroyedSpriteIdx = 46;

        public DestructibleObject()
        {

        }       

        /// <summary>
        /// Copies both sprite indices and then the base object's data through Copy.
        /// </summary>
        public DestructibleObject(DestructibleObject existing)
        {
            SpriteIdx = existing.SpriteIdx;
            DestroyedSpriteIdx = existing.DestroyedSpriteIdx;
            Copy(existing);
        }

        internal override bool ShouldSave()
        {
            return false;
        }

        public override void Init()
        {
            base.Init();
            // The object is sized at twice the sprite's source rectangle, so a 16x16 sprite gives
            // a 32x32 object.
            UpdateSize(BaseGame.allSprites.sprites[SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[SpriteIdx].sourcerect.Height * 2);
        }

        public override bool EquivalentTo(object obj)
        {
            DestructibleObject other = obj as DestructibleObject;
            // Equal only when the other object is also destructible, the base comparison passes,
            // and both sprite indices match.
            return (other != null && base.EquivalentTo(obj) && SpriteIdx == other.SpriteIdx && DestroyedSpriteIdx == other.DestroyedSpriteIdx);
        }

        internal void ResetDestroyedState()
        {
            IsDestroyed = false;
            // Puts the object back on the PLAYER layer, undoing the GROUND layer that GatherObject
            // sets.
            drawLayer = DrawLayer.PLAYER;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Draw(BaseGame game)
        {
            // If either sprite index is past the end of the sprite list, nothing is drawn at all,
            // not even the debug overlay.
            if(SpriteIdx >= BaseGame.allSprites.sprites.Count || DestroyedSpriteIdx >= BaseGame.allSprites.sprites.Count)
            {
                return;
            }

            if(GameStatePlayGame.DrawDebug)
            {
                // In debug mode the bounds are tinted at 30% opacity: red when destroyed, green
                // when intact.
                game.DrawColoredRectangle(Location, IsDestroyed ? Color.Red * 0.3f : Color.Green * 0.3f );
            }

            if(!IsDestroyed)
            {
                game.DrawSprite(BaseGame.allSprites.sprites[SpriteIdx], Location, Color.White);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.sprites[DestroyedSpriteIdx], Location, Color.White);
            }
            
        }

        public override void Update()
        {
            
        }

        internal override void GatherObject()
        {
            // Only the first gather has an effect; later calls do nothing until
            // ResetDestroyedState runs.
            if (!IsDestroyed)
            {
                // Records the event with ID 0, so every cut shares one (CUT_GRASS, 0) key in the
                // player's event counts.
                GameStatePlayGame.player.eventsController.Add(EventType.CUT_GRASS, 0);
                GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(Location.Center.ToVector2(), new Vector2(0, -1), 0.5f, 20, 90, 90, 10, Color.White, 200, true, false, 0));
                IsDestroyed = true;
                drawLayer = DrawLayer.GROUND;
            }
        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        internal static Color GetDebugColor()
        {
            return Color.Brown;
        }

        internal override string GetObjectInfo()
        {
            return "Destructible";
        }
    }

    


}
