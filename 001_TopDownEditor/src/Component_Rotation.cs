/*
 * Spins a sprite and plays a wind-driven looping sound while the game is not in the editor. Each
 * Draw call adds the base speed plus the wind speed times WindSpeedInfluence to the angle. The
 * sprite is then drawn at twice its source size, rotating about the centre of its source
 * rectangle. Outside the editor, the same call restarts the tracked sound when it is not playing
 * and sets the sound's position, pitch and volume from the wind.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class Component_Rotation
    {
        public float RotationSpeed = 0.1f;
        public float WindSpeedInfluence;
        /// <summary>
        /// The angle advances per Draw call, not per elapsed time, and is not copied by the copy
        /// constructor.
        /// </summary>
        float CurrentRotation;

        public Component_Rotation()
        {

        }
        public Component_Rotation(Component_Rotation existing)
        {
            RotationSpeed = existing.RotationSpeed;
            WindSpeedInfluence = existing.WindSpeedInfluence;
        }

        MonoProtoFramework.SoundManager.TrackedSound sound;
        internal void Draw(MonoProtoFramework.BaseGame game, Point location, int spriteIdx)
        {
            CurrentRotation += RotationSpeed;

            CurrentRotation += GameStatePlayGame.Weather.WindSpeed * WindSpeedInfluence;

            // The angle is only wrapped when it goes above 360.
            if (CurrentRotation > 360)
            {
                CurrentRotation -= 360;
            }
            game.DrawSprite(MonoProtoFramework.BaseGame.allSprites.sprites[spriteIdx],
                new Rectangle(location, new Point(MonoProtoFramework.BaseGame.allSprites.sprites[spriteIdx].sourceSize.X * 2, MonoProtoFramework.BaseGame.allSprites.sprites[spriteIdx].sourceSize.Y * 2)), Color.White, CurrentRotation,
                MonoProtoFramework.BaseGame.allSprites.sprites[spriteIdx].sourceSize.ToVector2() / new Vector2(2), false);

            if (GameStateGameModeEditor.IsInEditor)
                return;

            if (sound == null || sound.Instance.State != Microsoft.Xna.Framework.Audio.SoundState.Playing)
            {
                sound = MonoProtoFramework.SoundManager.PlayTracked("MillExterior",
                    null, 1, 0, true);
            }
            if (sound != null)
            {
                sound.Position = location.ToVector2() + new Vector2(0, 200);
                // Maps wind 0..1 onto pitch -1..1. Wind 0 gives -1, 0.5 gives 0, and anything at 1
                // or above gives 1.
                sound.Instance.Pitch = MathHelper.Clamp(-1 + (GameStatePlayGame.Weather.WindSpeed * 2.0f), -1, 1);
                // Volume is twice the wind speed, capped at 1, so a wind of 0.25 gives half
                // volume.
                sound.Volume = MathHelper.Clamp(GameStatePlayGame.Weather.WindSpeed * 2.0f, 0.0f, 1.0f);
            }
        }
    }
}
