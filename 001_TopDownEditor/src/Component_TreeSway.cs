/*
 * Sways a sprite with the wind. Update pushes a spring by the wind strength at the rectangle's
 * centre. BeginDraw then restarts the sprite batch in a tree-sway mode set from the spring's
 * position, and EndDraw has to follow it to restart the batch normally.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class Component_TreeSway 
    {
        private Spring spring;

        public Component_TreeSway()
        {

        }

        public Component_TreeSway(Component_TreeSway clone)
        {

        }

        private void CreateSpring()
        {
            spring = new Spring();
            spring.Limit = 64;
            spring.Tension = 0.01f;
            spring.Dampening = 0.05f;
        }

        public void Update(Rectangle loc)
        {
            // The spring is made lazily here and in BeginDraw, so either method may be called
            // first.
            if (spring == null)
                CreateSpring();

            spring.Push(GameStatePlayGame.WindPowerStatic(loc.Center.ToVector2()));
            spring.Update();
        }

        public void BeginDraw(SpriteFrame frame)
        {
            if (spring == null)
                CreateSpring();

            // The sway amount is EndPos.X over -Limit, so an EndPos.X of 32 with Limit 64 gives
            // -0.5.
            MonoProtoFramework.Renderer.RestartSpriteBatch_TreeSway(spring.EndPos.X / -spring.Limit, frame.Frame.Width, frame.Frame.Height, frame.Frame.X, frame.Frame.Y, new Point(frame.Texture.Width, frame.Texture.Height));
        }

        public void EndDraw()
        {
            MonoProtoFramework.Renderer.RestartSpriteBatch();
        }


    }
}
