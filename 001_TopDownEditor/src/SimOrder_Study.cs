/*
 * Sends a sim to a free STUDY marker of its home, then keeps it facing up and studying. Init
 * claims the marker, Update walks there and switches to STUDY on arrival, and Draw shows a bobbing
 * disc over the head whose black fill shrinks through each 1000-update cycle driven by PrayCount.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TopDownEditor
{
    public class SimOrder_Study : SimOrder
    {
        private enum StudyState
        {
            HEAD_TO_POINT,
            STUDY
        }

        StudyState state;

        /// <summary>
        /// Counts study updates from 0 to 999 and wraps; Draw uses it as progress.
        /// </summary>
        int PrayCount;

        public SimOrder_Study()
        {
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.STUDY;
        }

        internal override void FamilyOrderCompleteAwards()
        {
            // Rewards through the KidsStudy order effect, passing whether the player holds the
            // Bugpass item.
            TopDownEditor.NewUI.Screens.FamilyOrders_Orders.OrderEffects[TopDownEditor.NewUI.Screens.FamilyOrders_Orders.Orders.KidsStudy].
                RewardCompletion(sim, GameStatePlayGame.HasFairweatherItem(FairweatherItemID.Bugpass));
        }

        public override string ToString()
        {
            return "Study";
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // If this is null, HEAD_TO_POINT never advances and nothing is drawn for it.
            occupiedMarker = GameStatePlayGame.FindMarkerNotOccupied(MarkerType.STUDY, sim.AssociatedHome);

            OccupyMarker();
        }

        internal override void DrawDebug(BaseGame game)
        {
            if (occupiedMarker != null)
            {
                // Debug view: a 4x4 plum box at the marker and a white line to it from the sim's
                // centre.
                game.DrawColoredRectangle(new Rectangle(occupiedMarker.Location.Location, new Point(4, 4)), Color.Plum);
                game.DrawLine(Color.White, sim.moveComp.Centre, occupiedMarker.Location.Location.ToVector2(), 2);
            }
        }

        internal override void Draw(BaseGame game)
        {
            if (state == StudyState.STUDY)
            {
                // Absolutely terrible effect

                float decimalcount = (float)this.PrayCount / 1000;


                // The anchor sits 55 units above the sim's top and bobs by up to 4 units at 5
                // radians per second of game time.
                Point drawcent = new Point(sim.moveComp.Location.Center.X, sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));
                Point sexe = UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, (int)SpriteName.Prairie_ParticleExpandingDisc, drawcent);

                // Crops the top d*h/2 off the disc's upper half, where d is the PrayCount fraction
                // and h the drawn height; with PrayCount 500 and h 40, d is 0.5, so 10 pixels are
                // cut and 10 remain.
                Rectangle r = new Rectangle(BaseGame.allSprites.sprites[(int)SpriteName.Prairie_ParticleExpandingDisc].sourcerect.X,
                        BaseGame.allSprites.sprites[(int)SpriteName.Prairie_ParticleExpandingDisc].sourcerect.Y + (int)((float)decimalcount * (float)sexe.Y / 2),
                        BaseGame.allSprites.sprites[(int)SpriteName.Prairie_ParticleExpandingDisc].sourcerect.Width,
                        (sexe.Y / 2) - (int)((float)decimalcount * (float)sexe.Y / 2));

                Rectangle sourcerect = SpriteSheets.GetSource((int)SpriteName.Prairie_ParticleExpandingDisc, SpriteTypes.Standard);

                // The destination is shifted down by d*h and doubled in size, and the same crop is
                // passed in, so the black band shrinks to nothing as PrayCount nears 1000.
                SpriteSheets.DrawFrame((int)SpriteName.Prairie_ParticleExpandingDisc, SpriteTypes.Standard,
                        new Rectangle((drawcent - (sexe / new Point(2))) + new Point(0, (int)(decimalcount * sexe.Y)), r.Size * new Point(2)),
                        Color.Black, 0, null, SpriteEffects.None, SeasonEnum.SUMMER, true, new Rectangle(0, (int)((float)decimalcount * (float)sexe.Y / 2), sourcerect.Width, (sexe.Y / 2) - (int)((float)decimalcount * (float)sexe.Y / 2)));

                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, (int)SpriteName.Prairie_ParticleConfusion, drawcent + new Point(0, -6));
            }
        }

        public override void Update()
        {
            switch (state)
            {
                case StudyState.HEAD_TO_POINT:
                    if (occupiedMarker != null)
                    {
                        sim.Move(occupiedMarker.Location.Center);
                        if (sim.HasReachedDestination())
                        {
                            // Facing up is set on arrival and again on every study update.
                            sim.moveComp.SetFacing(new Vector2(0, -1));
                            state = StudyState.STUDY;
                        }
                    }
                    break;

                case StudyState.STUDY:
                    {
                        sim.moveComp.SetFacing(new Vector2(0, -1));
                        PrayCount++;
                        if (PrayCount >= 1000)
                            PrayCount = 0;
                    }
                    break;


            }
        }
    }
}
