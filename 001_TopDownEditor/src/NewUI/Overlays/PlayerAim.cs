/*
 * Shows an aiming circle for fishing, throwing or ranged use and works out where the player aims,
 * in which direction and with how much power. Open puts the aim on its own overlay root that
 * neither pauses time nor blurs the world, and End removes that root. Each Update takes either the
 * stored controller thumbstick offset or the mouse's world position relative to the player's base
 * point and limits it to a range that depends on the type. It then sets AimPos, Angle, Direction
 * and Power and moves the circle to AimPos.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Overlays
{
    class PlayerAim : UIElementBase
    {
        public const float THROW_POWER_MULTIPLIER = 14f;

        private Types type;

        private DrawablePolygon aimCircle;

        public Polygon Polygon
        {
            get
            {
                return aimCircle.polygon;
            }
        }

        public Vector2 Direction
        {
            get;
            private set;
        }

        public Vector2 AimPos
        {
            get;
            private set;
        }

        private Vector2 thumbstickOffset;

        private bool playerBaseCentre;

        /// <summary>
        /// Ranged aims from the player's centre; the other types aim from the centre lowered by the
        /// shadow height.
        /// </summary>
        public Vector2 PlayerBase
        {
            get
            {
                if (!playerBaseCentre)
                {
                    return new Vector2((float)(player.MovementComp.Location.Center.X), (float)(player.MovementComp.Location.Center.Y + player.MovementComp.Shadow.Height));
                }
                else
                {
                    return (player.MovementComp.Location.Center.ToVector2());
                }
            }
        }

        public float Power
        {
            get;
            private set;
        }

        /// <summary>
        /// Power scaled for throws, so a Power of 1 gives 14.
        /// </summary>
        public float PowerForThrow
        {
            get
            {
                return Power * THROW_POWER_MULTIPLIER;
            }
        }

        public float Angle
        {
            get;
            private set;
        }

        private ScriptableGameObject obj;

        public static PlayerAim Open(Types type, ScriptableGameObject obj)
        {
            var root = UIManagerBase.Instance.AddNewOverlayRoot(UIRoot.OverlayLayers.Layer_AimingGrapple);
            root.IsPausingTime = false;
            root.BlurGameWorld = Blurer.Modes.None;

            return new PlayerAim(root, type, obj);
        }

        public void End()
        {
            UIManagerBase.Instance.RemoveOverlayRoot(Root);
        }

        private PlayerEntity player = GameStatePlayGame.player;

        private PlayerAim(UIElementBase parent, Types type, ScriptableGameObject obj)
            : base(parent, false)
        {
            this.obj = obj;

            this.type = type;

            aimCircle = new DrawablePolygon(Polygon.CreateForOval(new Rectangle(0, 0, 64, 64), 18), 0, 1, 32, "dot");
            if (type == Types.Ranged)
            {
                aimCircle.DrawShadows = false;
            }
            // Controller aim starts at 160 times the facing direction, so the circle first appears
            // in front of the player.
            thumbstickOffset = player.MovementComp.FacingDirection * 8 * 20;
            playerBaseCentre = type == Types.Ranged;
        }

        protected override void Update()
        {
            if (!Visible) return;
            base.Update();
            // The range is 200 for fishing and throwing and 300 for ranged; for example, fishing
            // with a boost of 0.36 allows an aim up to 200 * 1.36 = 272 from the base.
            float distance = 25 * 8;

            if (type == Types.Ranged)
            {
                distance = 25 * 12;
            }
            float boost = (type == Types.Fishing ? FishingRangeBoost() : 0);
            float minPower = 0;
            if (type == Types.Ranged)
            {
                minPower = 0.1f;
            }


            if (MonoProtoFramework.BaseGame.LastUsedController)
            {
                // Both thumbsticks add to the stored offset every frame, scaled by 8 with y
                // negated, so the aim keeps moving while a stick is held.
                thumbstickOffset += (GameStatePlayGame.keybindings.PrimaryThumbstick() + GameStatePlayGame.keybindings.SecondaryThumbstick()) * new Vector2(8, -8);
                // The offset keeps its direction but its length is held between minPower and 1 +
                // boost times the range.
                if (Vector2.Distance(Vector2.Zero, thumbstickOffset) / distance > 1 + boost)
                {
                    thumbstickOffset.Normalize();
                    thumbstickOffset *= distance * (1 + boost);
                }
                else if (Vector2.Distance(Vector2.Zero, thumbstickOffset) / distance < minPower)
                {
                    thumbstickOffset.Normalize();
                    thumbstickOffset *= minPower * distance;
                }

                AimPos = PlayerBase + (thumbstickOffset);
                Power = MathHelper.Min(Vector2.Distance(Vector2.Zero, thumbstickOffset) / distance, 1 + boost);
                Angle = VectorMath.AngleBetween(PlayerBase, AimPos);
            }
            else
            {
                // The mouse's screen position is turned into world space by adding the camera's
                // top-left corner.
                var worldPosition = BaseGame.CameraWindowRect.Location.ToVector2() + BaseGame.mouseInput.MousePosition.Location.ToVector2();

                // Power is the mouse distance divided by the range, clamped, and the aim point is
                // placed at Power times the range along the angle, so a mouse beyond range keeps
                // the circle at the edge: a mouse 500 away with ranged gives Power 1 and an aim
                // 300 out.
                Power = MathHelper.Clamp(Vector2.Distance(PlayerBase, worldPosition) / distance, minPower, 1f + boost);
                float fuck = Power * distance;
                Angle = VectorMath.AngleBetween(PlayerBase, worldPosition);
                AimPos = PlayerBase + VectorMath.Move(Angle, fuck);
            }

            Direction = VectorMath.Move(Angle, 1);

            // Applied after AimPos, so it changes Power and PowerForThrow but not the circle: 0
            // becomes 0.2, 1 becomes about 1.018 and 1.1 stays 1.1.
            Power += (1 - (Power / 1.1f)) * 0.2f; //magic number go!!

            switch (type)
            {
                case Types.Fishing:
                    // The circle is centred on AimPos, with a radius of 48 for fishing and 24 for
                    // throwing and ranged.
                    int size = 48;
                    aimCircle.polygon.SetOval(new Rectangle((int)AimPos.X - size, (int)AimPos.Y - size, size * 2, size * 2));
                    break;
                case Types.Throwing:
                case Types.Ranged:
                    size = 24;
                    aimCircle.polygon.SetOval(new Rectangle((int)AimPos.X - size, (int)AimPos.Y - size, size * 2, size * 2));
                    break;
            }
            aimCircle.Update();
        }

        /// <summary>
        /// Fishing range boost taken from the level of item 29. It rises by 0.12 for every two
        /// levels, from 0.12 below level 2 up to 0.6 at level 8 or more.
        /// </summary>
        public float FishingRangeBoost()
        {
            int skillValue = LootManager.FullItemLookup[29].GetItemLevel();
            if (skillValue >= 8)
                return 0.6f;
            if (skillValue >= 6)
                return 0.48f;
            if (skillValue >= 4)
                return 0.36f;
            if (skillValue >= 2)
                return 0.24f;
            return 0.12f;
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            // The circle is drawn inside its own restarted sprite batch, and the batch is
            // restarted again afterward for the rest of the UI.
            Renderer.RestartSpriteBatch(true, null, null);
            aimCircle.Draw(game);
            Renderer.RestartSpriteBatch(false);
        }

        public enum Types
        {
            Fishing,
            Throwing,
            Ranged
        }

    }
}
