/*
 * Turns a combat room into a rest stop. The constructor repositions the player and pet nodes and
 * disables every node except the two pet nodes. All hits on the fire miss. On the first update in
 * which the player has reached its target, Update opens a pop-up offering to light the fire
 * (Light) or walk on (Leave). After Light, Update grows the light radius with the lighting
 * animation's frame and fades the looping sound in, then switches to the looping lit animation.
 * DrawChild adds light sources each frame once lit, and FinalDeadFunction stops the loop.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
    class Campfire : Character
    {
        /// <summary>
        /// Set once the pop-up has been created, so Update builds it only a single time.
        /// </summary>
        private bool asked = false;
        private bool lit = false;
        /// <summary>
        /// True once the lighting animation has finished; from then on the loop plays at full
        /// volume and lightSize stops following the frame.
        /// </summary>
        private bool fullyLit = false;

        /// <summary>
        /// Light scale taken from the lighting animation's current frame index; lightSizeOffset
        /// adds a flicker of 0 to 0.99, re-rolled on every fifth update.
        /// </summary>
        private float lightSize = 0;
        private float lightSizeOffset = 0;

        public Campfire(Combat combat, CharacterNode.Locations location) : base(Categories.Puzzle, CombatEntityType.FireStatue, combat, location, 64, null)
        {
            Sprite = new NewSprite(2).SetOrigin(new Vector2(32, 64));
            SpriteGroup = "Combat/Puzzles/Campfire";
            Sprite.SetAnimation(SpriteGroup, "campfire_idle", true);
            Sprite_Hit = new NewSprite(2);

            // move nearby nodes
            CharacterNode mid = combat.GetNode(CharacterNode.Locations.PlayerMiddle);
            // The argument is the target point minus the current base, an offset that lands the
            // node on (608, 360) when added to its base; the same form places the pet nodes and
            // this character's node below.
            mid.ResetBasePosition(-mid.BasePosition + new Vector2(608, 360));
            CharacterNode t = combat.GetNode(CharacterNode.Locations.PetTop);
            t.ResetBasePosition(-t.BasePosition + new Vector2(672, 370));
            // Pet nodes are made invisible rather than disabled, and the loop below skips them, so
            // pets keep these spots.
            t.Disabled = CharacterNode.DisabledModes.Invisible;
            t = combat.GetNode(CharacterNode.Locations.PetBottom);
            t.ResetBasePosition(-t.BasePosition + new Vector2(656, 340));
            t.Disabled = CharacterNode.DisabledModes.Invisible;

            Node.ResetBasePosition(-Node.BasePosition + new Vector2(640, 424));

            config.AlwaysReachedTarget = true;
            config.CanChangeNodes = false;

            combat.BanBagDrop = true;
            combat.BanStaminaBalls = true;

            foreach(CharacterNode node in combat.allNodes)
            {
                if (node.Location != CharacterNode.Locations.PetBottom && node.Location != CharacterNode.Locations.PetTop)
                {
                    node.Disabled = CharacterNode.DisabledModes.Disabled;
                }
            }

            IsEnemy = false;
        }

        public override void DoMove() { }

        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, 
            Character byChar = null, 
            TopDownEditor.Combat.Items.Item byItem = null, 
            HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            // Every hit misses, so attacks can never damage the fire.
            return CombatHitTypes.Miss;
        }

        /// <summary>
        /// Light-option callback: starts the one-shot lighting animation, closes the pop-up,
        /// notifies the player and starts the looping sound whose volume Update then drives.
        /// </summary>
        public void Light()
        {
            lit = true;
            Sprite.SetAnimation(SpriteGroup, "campfire_light", false);
            UIManagerBase.Instance.RequestCloseRoot();
            Combat.Player.SetCampfire();
            SoundManager.PlaySound("Combat_Campfire_Light");
            audioLoop = SoundManager.PlayLoopingSound("Combat_Campfire");
        }

        /// <summary>
        /// Continue-option callback: the player exits to the right and the pop-up closes.
        /// </summary>
        void Leave()
        {
            Combat.Player.Leave(TopDownEditor.Combat.Player.LeaveDirections.Right);
            UIManagerBase.Instance.RequestCloseRoot();
        }

        protected override string GetAnimation(Animations name) { return "campfire_idle"; }

        SoundEffectInstance audioLoop;
        /// <summary>
        /// Update may already have stopped and cleared the loop during a transition, hence the null
        /// check.
        /// </summary>
        public override void FinalDeadFunction()
        {
            if (audioLoop != null)
            {
                audioLoop.Stop();
                audioLoop = null;
            }
        }

        protected override void Update()
        {
            // Position is pinned on every update, whatever the base class did to it.
            Position = new Vector2(640, 470);
            if (!asked && Combat.Player.ReachedTarget)
            {
                // The root has no blur, does not pause time and shifts its children 96 pixels
                // down.
                UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Back, null);
                root.OffsetChildren = new Point(0, 96);
                root.BlurGameWorld = Blurer.Modes.None;
                root.IsPausingTime = false;

                new NewUI.PopUpBoxPrefab(root,
                    "UI_Combat_CampfireText",
                    "UI_Combat_LightCampfire",
                    Light, "UI_Continue", Leave);

                asked = true;
            }

            if (audioLoop != null)
            {
                if (Renderer.Instance.Transitioning)
                {
                    // During a transition the loop loses 0.05 volume per update and stops once at
                    // or below 0.05, so from full volume it ends after about 19 updates.
                    audioLoop.Volume = Math.Max(0, audioLoop.Volume - 0.05f);
                    if (audioLoop.Volume <= 0.05f)
                    {
                        audioLoop.Stop();
                        audioLoop = null;
                    }
                }
                else
                {
                    // Until fully lit, volume follows the lighting animation's progress: frame 3
                    // of 12 gives 0.25.
                    audioLoop.Volume = fullyLit ? 1f : MathHelper.Clamp((float)Sprite.Animation.CurrentFrame / Sprite.Animation.TotalFrames, 0, 1);
                }
            }

            if (!fullyLit)
            {
                if (lit)
                {
                    // Light scale equals the frame index, so it grows by one per frame of the
                    // lighting animation; it stays 0 before Light is called.
                    lightSize = Sprite.Animation.CurrentFrame;
                }
                if (Sprite.AnimationEnded())
                {
                    Sprite.SetAnimation(SpriteGroup, "campfire_lit", true);
                    fullyLit = true;
                }
            }

            if (BaseGame.UpdateFrames % 5 == 0)
            {
                lightSizeOffset = BaseGame.randgenerator.Next(100) / 100f;
            }
        }

        protected override void DrawChild()
        {
            if (!lit)
            {
                return;
            }

            // With lightSize 3 and offset 0.5 the size is 3.5, giving a 448 by 224 rectangle
            // centred 32 pixels above Position.
            float size = lightSize + lightSizeOffset;
            Rectangle light = new Rectangle(
                (int)Position.X - (int)(64 * size),
                (int)Position.Y - (int)(32 * size) - 32,
                (int)(128 * size),
                (int)(64 * size));
            GameStatePlayGame.AddNewLightSource(new LightSource(light,
                LightSource.Colors[LightSource.LightColors.Lamp], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));
            // The second, orange light is added only above width 64; Inflate(-64, -64) trims 64
            // from each side, so 448 by 224 becomes 320 by 96.
            if (light.Width > 64)
            { 
                light.Inflate(-64, -64);

                GameStatePlayGame.AddNewLightSource(new LightSource(light,
                    Color.Orange, LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));
            }
        }


    }
}
