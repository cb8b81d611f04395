/*
 * Drives a held tool for the player. Each update, SpecificUpdate advances a swing angle while the
 * right trigger is held; when the swing passes its limit, it performs the tool's action and
 * restarts the swing. Draw renders the tool sprite beside the player at that angle. Digging,
 * mining, plant gathering and shearing swing by lowering the angle, and watering swings by raising
 * it. inUseAngle is the state the two share, and the action labels depend only on the tool type.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class SlotMappingTool : SlotMappingBase
    {
        public enum ToolType
        {
            Digger,
            Miner,
            Waterer,
            PlantGather,
            Shearer
        }

        /// <summary>
        /// Dig-style swing: the angle starts at -10 and drops 5 per update while the trigger is
        /// held. Once below -120, which takes 23 updates (-10 - 23*5 = -125), the action fires and
        /// the swing restarts.
        /// </summary>
        static float TOOL_ACTION_SPEED = -5;
        static float START_ANGLE = -10;
        static float MAX_BEFORE_RESET = -120;

        /// <summary>
        /// Watering tilts the other way: from -5 the angle rises 4 per update and pours once above
        /// 30, which takes 9 updates (-5 + 9*4 = 31).
        /// </summary>
        static float TOOL_ACTION_SPEED_WATERING = 4;
        static float START_ANGLE_WATERING = -5;
        static float MAX_BEFORE_RESET_WATERING = 30;
        /// <summary>
        /// Reach in pixels from the player's centre, used both by the nearby dig-spot probe and by
        /// the debug circle.
        /// </summary>
        public static int DIG_RADIUS = 40;

        /// <summary>
        /// What digging turns up: a bone or an old jar, as DigAtLocation finds. The shovel does not
        /// change the odds.
        /// </summary>
        internal static ItemLookup GetRandomDigSpotItem(ItemLookup shovel)
        {
            // Next(2) gives 0 or 1 with equal chance, so the two items are an even split.
            return BaseGame.randgenerator.Next(2) == 0 ? ItemLookup.Bone : ItemLookup.Glass_Jar;
        }
        /// <summary>
        /// Current swing offset in degrees, added to the facing angle when drawn. It starts at 0,
        /// and each branch of SpecificUpdate returns it to that branch's resting angle when the
        /// trigger is released.
        /// </summary>
        float inUseAngle = 0;

        ToolType typeOfTool = ToolType.Waterer;

        /// <summary>
        /// Drawn size of the tool; the parameterless constructor keeps 32 by 32 and the Waterer
        /// type.
        /// </summary>
        Point size = new Point(32, 32);

        Rectangle waterPos = new Rectangle(0, 0, 30, 15);

        public SlotMappingTool()
        {
            Init();
        }

        public SlotMappingTool(string name, int inSprite, SlotMappingTool.ToolType tool)
            :base(name, inSprite)
        {
            typeOfTool = tool;
            var spr = BaseGame.allSprites.GetExpandedSprite(inSprite);
            // Size follows the sprite's source rectangle scaled like other pickupable objects; for
            // example, a 16 by 16 source at a scale of 2 would draw at 32 by 32.
            size.X = (int)(spr.sourcerect.Width * SimplePickupableObject.OBJECT_SCALE);
            size.Y = (int)(spr.sourcerect.Height * SimplePickupableObject.OBJECT_SCALE);

            Init();
        }

        internal override string GetRightBumperAction()
        {
            switch (typeOfTool)
            {
                case ToolType.Digger:
                    return "Tap";
            }
            return "";
        }

        internal override string GetRightTriggerAction()
        {
            switch (typeOfTool)
            {
                case ToolType.Digger:
                    return "Dig";
                case ToolType.Miner:
                    return "Dig";
                case ToolType.Waterer:
                    return "Water";
                case ToolType.PlantGather:
                    return "Gather";
                case ToolType.Shearer:
                    return "Shear";
                default:
                    return "";
            }
        }

        private void Init()
        {
            type = AbilityType.Tool;
        }

        public override void Draw(BaseGame game, PlayerEntity parent)
        {
            var finalAngle = parent.MovementComp.FacingDirection.GetAngleForVectorInDegrees() + inUseAngle;

            var spr = GetSprite();

            if (typeOfTool != ToolType.Waterer)
                game.DrawSprite(spr,
                          new Rectangle((int)parent.MovementComp.Centre.X,
                                        (int)parent.MovementComp.Centre.Y + 10,
                                        size.X,
                                        size.Y),
                          Color.White,
                          finalAngle - 90,
                          spr.GetMiddleOrigin());
            else
            {
                bool flip = false;
                // The watering can ignores the facing direction except for left versus right.
                // Facing between 135 and 225 degrees, it is flipped and the swing mirrored, so its
                // drawn rotation is inUseAngle or its negative.
                float angle = 90 + inUseAngle;
                var realAngle = parent.MovementComp.FacingDirection.GetAngleForVectorInDegrees();
                if (realAngle >= 135 && realAngle < 225)
                {
                    flip = true;
                    angle = 90 - inUseAngle;
                }
                game.DrawSprite(spr,
                          new Rectangle((int)parent.MovementComp.Centre.X,
                                        (int)parent.MovementComp.Centre.Y + 10,
                                        size.X,
                                        size.Y),
                          Color.White,
                          angle - 90,
                          spr.GetMiddleOrigin(),flip);

            }
            // The debug view shows the digger's probe radius or the most recently watered
            // rectangle.
            if (GameStatePlayGame.DrawDebug)
            {
                if (typeOfTool == ToolType.Digger)
                {
                    game.DrawCircle(parent.MovementComp.Centre, DIG_RADIUS, Color.Yellow, 2);
                }
                else if (typeOfTool == ToolType.Waterer)
                {
                    game.DrawColoredRectangle(waterPos, Color.OrangeRed);
                }
            }
        }

        protected override void ReactToChargeRelease(PlayerEntity parent)
        {
        }

        protected override void DrawXPBarForMapping(BaseGame game, Rectangle uiRect)
        {
            // The bar sits 5 pixels under the slot, with its fill inset by one pixel and as wide
            // as the Explorer skill's progress; for example, 40 pixels of a 100-pixel slot at 40
            // percent.
            game.DrawRectOutline(Color.White, new Rectangle(uiRect.X, uiRect.Bottom + 5, uiRect.Width + 2, 10));
            var width = (int)(uiRect.Width * GameStatePlayGame.player.skillData.Explorer.PercentToLevel());
            game.DrawColoredRectangle(new Rectangle(uiRect.X + 1, uiRect.Bottom + 6, width, 8),
                Color.LightGoldenrodYellow);
        }

        protected override void SpecificUpdate(PlayerEntity parent)
        {
            if (typeOfTool == ToolType.Digger || typeOfTool == ToolType.Miner)
            {
                // The trigger counts as held while RightTriggerDownStart is not -1.
                if (RightTriggerDownStart != -1)
                {
                    inUseAngle += TOOL_ACTION_SPEED;

                    if (inUseAngle < MAX_BEFORE_RESET)
                    {
                        inUseAngle = START_ANGLE;
                        SoundManager.PlaySound("DigHitGround");

                        // Dirt flies from a point a third of the tool's width ahead of the centre
                        // and 20 pixels down. That point is mirrored to the left side when facing
                        // between 135 and 225 degrees.
                        var realAngle = parent.MovementComp.FacingDirection.GetAngleForVectorInDegrees();
                        Vector2 moveDir = new Vector2(size.X / 3, 20);
                        if (realAngle >= 135 && realAngle < 225)
                        {
                            moveDir.X = -moveDir.X;
                        }
                        GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(parent.MovementComp.Centre + moveDir,
                                                                                 new Vector2(0, -1), 0.5f, 10, -90, 80, 10, GameStatePlayGame.DIRT_COLOR, 200, true, false));


                        // Only a dig that DigAtLocation reports as successful grants one Explorer
                        // XP and restarts the XP bar timer.
                        if (parent.parent.DigAtLocation())
                        {
                            GameStatePlayGame.player.skillData.Explorer.GainXP(1, "");
                            XPBarStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        }
                    }
                }
                else
                {
                    // On release the swing is first put back to rest. Only a later update at rest
                    // lets the bumper or Q probe for a dig point within DIG_RADIUS, answered by a
                    // success sound or a plain one.
                    if (inUseAngle != START_ANGLE)
                    {
                        inUseAngle = START_ANGLE;
                    }
                    else if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.RightShoulder) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Q))
                    {
                        if (GameStatePlayGame.FindDigPointNearby(parent.MovementComp.Centre, DIG_RADIUS) != null)
                        {
                            SoundManager.PlaySound("DigHitGroundSuccess");
                        }
                        else
                        {
                            SoundManager.PlaySound("DigHitGround");
                        }
                    }
                }
            }
            else if (typeOfTool == ToolType.Waterer)
            {
                if (RightTriggerDownStart != -1)
                {
                    inUseAngle += TOOL_ACTION_SPEED_WATERING;

                    if (inUseAngle > MAX_BEFORE_RESET_WATERING)
                    {
                        // The watered area is the 30 by 15 rectangle placed 10 pixels below the
                        // player's feet. It sits 40 pixels right of the player's left edge, or 5
                        // pixels left of it when facing left.
                        waterPos.X = parent.MovementComp.Location.Left;
                        waterPos.Y = parent.MovementComp.Location.Bottom + 10;

                        var realAngle = parent.MovementComp.FacingDirection.GetAngleForVectorInDegrees();
                        Vector2 moveDir = new Vector2(size.X / 3, 20);
                        if (realAngle >= 135 && realAngle < 225)
                        {
                            moveDir.X = -moveDir.X;
                            waterPos.X -= 5;
                        }
                        else
                        {
                            waterPos.X += 40;
                        }
                        parent.parent.WaterLocation(waterPos);

                        GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(parent.MovementComp.Centre + moveDir,
                                                                                 new Vector2(0, -1), 0.5f, 4, 90, 35, 10, GameStatePlayGame.WATER_COLOR, 200, true, false));

                        // Holding the angle at the limit makes the next update reach 34, which
                        // passes 30 again, so watering repeats every update for as long as the
                        // trigger stays held.
                        inUseAngle = MAX_BEFORE_RESET_WATERING;
                    }
                }
                else
                {
                    if (inUseAngle != START_ANGLE_WATERING)
                    {
                        inUseAngle = START_ANGLE_WATERING;
                    }
                }
            }
            else
            {
                // Plant gathering and shearing reuse the dig swing timing and act once per
                // completed swing.
                if (RightTriggerDownStart != -1)
                {
                    inUseAngle += TOOL_ACTION_SPEED;

                    if (inUseAngle < MAX_BEFORE_RESET)
                    {
                        if (typeOfTool == ToolType.PlantGather)
                        {
                            SoundManager.PlaySound("Swish");
                            parent.parent.GatherPlants();
                        }
                        else if (typeOfTool == ToolType.Shearer)
                        {
                            SimManager.Shear();
                        }
                        inUseAngle = START_ANGLE;
                    }
                }
                else
                {
                    if (inUseAngle != START_ANGLE)
                    {
                        inUseAngle = START_ANGLE;
                    }
                }
            }
        }
    }
}
