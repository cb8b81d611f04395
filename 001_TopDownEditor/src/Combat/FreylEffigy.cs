/*
 * Grows vines at three opponent nodes that hold whatever character stands there for 300 active
 * frames, then ends. Each Vine owns a front and a back animated sprite. On every Update it renews
 * the hold on its node's character and repositions its sprites. Only the top vine plays sounds, so
 * the three do not overlap.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class FreylEffigy : Effigy
    {
        const int TIME_LIMIT = 300;

        List<Vine> vines;

        public FreylEffigy() : base(Modes.Freyl)
        {
            vines = new List<Vine>(3);
            vines.Add(new Vine(Combat.Instance.GetNode(CharacterNode.Locations.OpponentTop)));
            vines.Add(new Vine(Combat.Instance.GetNode(CharacterNode.Locations.OpponentLeft)));
            vines.Add(new Vine(Combat.Instance.GetNode(CharacterNode.Locations.OpponentBottom)));
        }

        protected override void Update()
        {
            foreach (var v in vines) { v.Update(); }

            // Update runs for mainTime 0 through 300, so End is called on the 301st active frame.
            if (mainTime >= TIME_LIMIT)
            {
                End();
            }
        }

        protected override void AddDrawObjects(List<IDraw> list)
        {
            foreach (var v in vines)
            {
                list.Add(v.sprite);
                list.Add(v.spriteBack);
            }
        }

        class Vine
        {
            public SpriteIDraw sprite;
            public SpriteIDraw spriteBack;
            CharacterNode node;

            /// <summary>
            /// Guards the grow sound so it plays only once.
            /// </summary>
            bool sound;

            public Vine(CharacterNode node)
            {
                this.node = node;

                sprite = new SpriteIDraw("Combat/UI/Effigy", "freyl_vines_front_0", 2)
                {
                    layer = DrawLayer.PLAYER
                };
                sprite.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                sprite.sprite.SetAnimation("Combat/UI/Effigy", "freyl_vines_front", false);
                // The front and back layers get opposite heights, 20 and -20.
                sprite.height = 20;

                spriteBack = new SpriteIDraw("Combat/UI/Effigy", "freyl_vines_back_0", 2)
                {
                    layer = DrawLayer.PLAYER
                };
                spriteBack.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                spriteBack.sprite.SetAnimation("Combat/UI/Effigy", "freyl_vines_back", false);
                spriteBack.height = -20;
            }

            public void Update()
            {
                // Skipped when the node is empty; it is called every frame, so the hold is
                // refreshed for as long as the effigy is active.
                node.GetCharacterAtNode(true)?.Hold(2);

                // Both layers sit 38 pixels above the node's base position.
                sprite.sprite.Update(node.BasePosition + new Vector2(0, -38));
                spriteBack.sprite.Update(node.BasePosition + new Vector2(0, -38));

                if (!sound && node.Location == CharacterNode.Locations.OpponentTop)
                {
                    SoundManager.Play("Combat_Freyl_Grow");
                    sound = true;
                }

                if (node.Location == CharacterNode.Locations.OpponentTop)
                {
                    // The stab sound is tied to frame 4 of the front animation.
                    if (sprite.sprite.AnimationHitFrame(4))
                    {
                        SoundManager.Play("Combat_Freyl_Stab");
                    }
                }
            }
        }
    }
}
