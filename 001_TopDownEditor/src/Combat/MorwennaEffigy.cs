/*
 * Sends a stampede of 32 farm animals across the screen from left to right. Each animal damages
 * and permanently weakens the opponents in its lane as it passes. Update advances every Animal and
 * drops those past the right edge of the camera window. It uses the average position of the rest
 * to place a looping tracked sound, whose volume also scales a periodic camera shake. The effigy
 * ends once every animal has left and the volume has faded to zero, stopping the sound first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class MorwennaEffigy : Effigy
    {
        const int TIME_LIMIT = 300;

        bool mode;
        int damage;
        List<Animal> animals;

        SoundManager.TrackedSound sound;
        float volume;
        float pan;
        /// <summary>
        /// Keeps its last value once no animals remain, so the sound fades out where the herd left
        /// the screen.
        /// </summary>
        Vector2 averagePosition = Vector2.Zero;

        public MorwennaEffigy() : base(Modes.Morwenna)
        {
            animals = new List<Animal>(32);
            for (int a = 0; a < 32; a++)
            {
                animals.Add(new Animal(a));
            }
            // The stampede sound starts silent; Update ramps its volume.
            this.sound = SoundManager.PlayTracked("Combat_Morwenna_Stampede", Vector2.Zero, 0f, 0f, true);
        }

        protected override void Update()
        {
            // Returns once End has run.
            if (!Active)
            {
                return;
            }

            bool playing = false;

            if (animals.Count > 0)
            {
                Vector2 totalPosition = Vector2.Zero;
                float count = 0;

                // Walks backwards so RemoveAt does not skip an animal; removed animals are left
                // out of the average.
                for (int a = animals.Count - 1; a >= 0; a--)
                {
                    animals[a].Update();

                    // An animal is removed once it is 32 pixels past the camera window's right
                    // edge.
                    if (animals[a].position.X > BaseGame.CameraWindowRect.Right + 32)
                    {
                        animals.RemoveAt(a);
                    }
                    else
                    {
                        totalPosition += animals[a].position;
                        count++;
                    }
                }
                if (count > 0)
                {
                    this.averagePosition = totalPosition / count;
                }
            }

            if (animals.Count > 0)
            {
                // Volume rises by 0.01 per frame while any animal remains and falls the same way
                // afterwards, so it takes 100 frames to go from 0 to full or back.
                volume = Math.Min(volume + 0.01f, 1f);
            }
            else
            {
                volume = Math.Max(volume - 0.01f, 0f);
            }

            // Shakes every tenth game frame, with strength 2 at full volume.
            if (BaseGame.UpdateFrames % 10 == 0)
            {
                BaseGame.camera.Shake(2 * volume);
            }

            this.sound.Volume = volume;
            this.sound.Position = averagePosition;

            // Both conditions are required so the sound finishes fading before it is stopped and
            // the effigy ends.
            if (volume == 0 && animals.Count == 0)
            {
                this.sound.Instance.Stop();
                End();
            }
        }

        protected override void AddDrawObjects(List<IDraw> list)
        {
            foreach (var a in animals)
            {
                list.Add(a.sprite);
            }
        }

        /// <summary>
        /// One stampeding animal with a random kind, lane, speed and vertical target. It hits each
        /// opponent node in its lane once, when its X passes a point 20 pixels before that node.
        /// </summary>
        class Animal
        {
            public SpriteIDraw sprite;
            public Vector2 position;

            float speed;
            int damage;
            int lane;
            /// <summary>
            /// Counts the nodes already hit in this lane, so each node is hit at most once per
            /// animal.
            /// </summary>
            int passedNode;
            float targetY;
            float velocityY;

            public Animal(int number)
            {
                // Lane 0 targets the top opponent node, lane 1 both the left and right nodes, and
                // lane 2 the bottom node.
                lane = BaseGame.randgenerator.Next(3);

                sprite = new SpriteIDraw()
                {
                    layer = DrawLayer.PLAYER
                };
                // Next(5) gives pigs a 2 in 5 chance (10 damage), rams and ewes 1 in 5 each (15
                // damage), and chickens 1 in 5 (5 damage).
                switch (BaseGame.randgenerator.Next(5))
                {
                    case 0:
                    case 1:
                        sprite.sprite.SetAnimation("brown_pig_sheet.png", "run_right", true, false, 6);
                        sprite.sprite.SetOrigin(new Vector2(24, 34));
                        damage = 10;
                        break;
                    case 2:
                        sprite.sprite.SetAnimation("sheep_walk.png", "ram_run_right", true, false, 6);
                        sprite.sprite.SetOrigin(new Vector2(20, 34));
                        damage = 15;
                        break;
                    case 3:
                        sprite.sprite.SetAnimation("sheep_walk.png", "ewe_run_right", true, false, 6);
                        sprite.sprite.SetOrigin(new Vector2(20, 34));
                        damage = 15;
                        break;
                    default:
                        sprite.sprite.SetAnimation("chicken_sheet.png", "run_right", true, false, 6);
                        sprite.sprite.SetOrigin(new Vector2(16, 24));
                        damage = 5;
                        break;
                }
                position = Vector2.Zero;
                position.X = Combat.Instance.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition.X - 400 - (number * 32);
                position.Y = Combat.Instance.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition.Y;
                // The vertical target is the lane node's Y plus a random offset from -32 to 31.
                targetY = Combat.Instance.GetNode(lane == 0 ? CharacterNode.Locations.OpponentTop : (lane == 1 ? CharacterNode.Locations.OpponentLeft : CharacterNode.Locations.OpponentBottom)).BasePosition.Y - 32 + BaseGame.randgenerator.Next(64);

                // Speed ranges from 4.0 to 5.9 pixels per frame.
                speed = 4 + BaseGame.randgenerator.Next(20) / 10f;
            }

            public void Update()
            {
                position.X += speed;
                // Animals run level with the player's middle node until they reach the camera
                // window's left edge, then steer toward their lane.
                if (position.X > BaseGame.CameraWindowRect.X)
                {
                    position.Y = VectorMath.VelocityMove(position.Y, targetY, ref velocityY);
                }

                this.sprite.sprite.Update(position);

                sprite.sprite.Update(position);

                switch (lane)
                {
                    case 0:
                        if (passedNode == 0 && position.X > Combat.Instance.GetNode(CharacterNode.Locations.OpponentTop).BasePosition.X - 20)
                        {
                            passedNode = 1;
                            Hit(CharacterNode.Locations.OpponentTop);
                        }
                        break;

                    case 1:
                        if (passedNode == 0 && position.X > Combat.Instance.GetNode(CharacterNode.Locations.OpponentLeft).BasePosition.X - 20)
                        {
                            passedNode = 1;
                            Hit(CharacterNode.Locations.OpponentLeft);
                        }
                        // The middle lane reaches the right node only after the left one, so one
                        // animal there can hit two opponents.
                        if (passedNode == 1 && position.X > Combat.Instance.GetNode(CharacterNode.Locations.OpponentRight).BasePosition.X - 20)
                        {
                            passedNode = 2;
                            Hit(CharacterNode.Locations.OpponentRight);
                        }
                        break;

                    case 2:
                        if (passedNode == 0 && position.X > Combat.Instance.GetNode(CharacterNode.Locations.OpponentBottom).BasePosition.X - 20)
                        {
                            passedNode = 1;
                            Hit(CharacterNode.Locations.OpponentBottom);
                        }
                        break;
                }
            }

            void Hit(CharacterNode.Locations node)
            {
                CombatAbilityResults results = new CombatAbilityResults() { Damage = damage };
                // Empty nodes are skipped.
                Character c = Combat.Instance.GetNode(node).GetCharacterAtNode(true);
                // The buff is added only when the hit does not miss; every landed hit passes a new
                // permanent -2 Toughness and -2 Strength buff to the buff manager.
                if (c != null && c.Hit(null, results, CombatWeaponTypes.Blunt, null, null, HitKnockbacks.Normal, 0f, 1f, false, false) != CombatHitTypes.Miss)
                {
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(c, new CombatStats() { Toughness = -2, Strength = -2 }, CombatBuffType.MorwennaEffigy));
                }
            }
        }
    }
}
