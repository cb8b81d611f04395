/*
 * Runs a scripted cutscene in which five spirit objects circle a fixed world point until the
 * player makes a choice, after which one spirit is picked at random. The picked spirit flies to
 * the centre while the others fade out. A stat dialog then opens, and the sequence finishes once
 * the UI has no root left. Update drives all of this through one phase counter, and ChooseSpirit
 * is the callback that moves it out of the waiting phase.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Prefabs;

namespace TopDownEditor
{
    public class MarriageSpecialSequence : SpecialSequence
    {
        /// <summary>
        /// Fade level for the spirits that were not picked; it drops by 0.01 per update during the
        /// fly-in.
        /// </summary>
        public float ThingsToDrawAlpha = 1;
        /// <summary>
        /// Shared angle offset for the orbit; it grows by 2 on each update.
        /// </summary>
        int circlingChange = 0;
        private List<PlaceableAnimatedObject> ThingsToDraw = new List<PlaceableAnimatedObject>();
        private List<ScreenshotFrozenCharacter> CharactersToDraw = new List<ScreenshotFrozenCharacter>();

        public MarriageSpecialSequence(
            List<PlaceableAnimatedObject> ThingsToDraw,
            List<ScreenshotFrozenCharacter> CharactersToDraw)
        {
            this.ThingsToDraw = ThingsToDraw;
            this.CharactersToDraw = CharactersToDraw;
        }

        /// <summary>
        /// Phase counter: 0 means not started, 1 means waiting for the chooser, 2 to 99 is the
        /// fly-in, and 100 or more is the dialog and finish phase.
        /// </summary>
        int completingsequence = 0;

        int pickedThing = -1;
        Point startPoint;

        /// <summary>
        /// Callback for the chooser. Next(5) yields 0 to 4, so ThingsToDraw must hold at least five
        /// entries. The increment moves the phase from 1 to 2.
        /// </summary>
        public void ChooseSpirit()
        {
            GameStatePlayGame.saveData.PlayerData.AncientSpiritChoice = BaseGame.randgenerator.Next(5);
            completingsequence++;
            pickedThing = GameStatePlayGame.saveData.PlayerData.AncientSpiritChoice;
            startPoint = ThingsToDraw[pickedThing].Location.Location;
        }

        public override void Update()
        {
            for (int i = 0; i < this.CharactersToDraw.Count; i++)
            {
                this.CharactersToDraw[i].UpdateAnims();
            }

            for (int i = 0; i < this.ThingsToDraw.Count; i++)
            {
                this.ThingsToDraw[i].Update();
            }
            
            if (this.completingsequence == 0)
            {
                // Shows the chooser only once, because the phase leaves 0 right away.
                Marriage.DisplayChooser(ChooseSpirit);
                this.completingsequence = 1;
            }

            Vector2 MarriageCenter = new Vector2(5845,3908);

            if (completingsequence >= 100)
            {
                ThingsToDrawAlpha = 0;
                // Waits until every dialog, including the stat dialog, has closed.
                if (UIManagerBase.Instance.HasCurrentRootOrRootToAdd == false)
                {
                    this.Finished = true;
                }
            }
            else if ( this.completingsequence > 1)
            {
                completingsequence++;

                ThingsToDrawAlpha -= 0.01f;

                // The lerp target travels from the start point to the centre. For example, at
                // phase 50 it lies halfway between them.
                MoveThingToPosition(ThingsToDraw[pickedThing], Vector2.Lerp(startPoint.ToVector2(),
                    MarriageCenter, completingsequence * 0.01f));

                if (completingsequence == 100)
                {                    
                    // Runs exactly once, on the update where the phase reaches 100.
                    Marriage.Open(null, GetThingToSay(), false);
                }
            }            
            
            int radius = 210;

            circlingChange += 2;

            for (int i = 0; i < this.ThingsToDraw.Count; i++)
            {
                if (this.completingsequence <= 1)
                {
                    // The five things are spaced 72 apart on the circle, with a sine wobble of ±20
                    // on the 210 radius.
                    MoveThingToPosition(ThingsToDraw[i],
                        VectorMath.GetPositionOnCircle(MarriageCenter, circlingChange + i * 360 / 5,
                        radius + (int)(Math.Sin(i + BaseGame.UpdateFrames * 0.05f) * 20)));
                }

                if (pickedThing != i)
                {
                    ThingsToDraw[i].Alpha = ThingsToDrawAlpha;
                }
            }
        }

        /// <summary>
        /// Eases the thing 5% of the way to the target each call. A gap of 100 closes by 5.
        /// </summary>
        private void MoveThingToPosition(PlaceableAnimatedObject thing, Vector2 position)
        {
            Vector2 thingpos = thing.Location.Location.ToVector2();
            thing.UpdateLocation((thingpos + (position - thingpos) * 0.05f ).ToPoint());
        }

        /// <summary>
        /// Among the things above the centre, returns the one highest up. It returns 0 if none are
        /// above.
        /// </summary>
        private int GetClosestThingToTop()
        {
            Point center = new Point(5845, 3908);

            int closestDistance = this.ThingsToDraw[0].Location.Location.Y - center.Y;
            int closestId = 0;
            for (int i = 0; i < this.ThingsToDraw.Count; i++)
            {
                if (this.ThingsToDraw[i].Location.Location.Y < center.Y
                    && this.ThingsToDraw[i].Location.Location.Y - center.Y < closestDistance)
                {
                    closestDistance = this.ThingsToDraw[i].Location.Location.Y - center.Y;
                    closestId = i;
                }
            }

            return closestId;
        }

        public override void DrawOverlay(BaseGame game)
        {
            if (this.completingsequence != 0)
            {
            }
        }

        private string GetThingToSay()
        {
            // The key suffix is the picked index, 0 to 4.
            return "MarriageStat" + this.pickedThing;
        }
    }
}
