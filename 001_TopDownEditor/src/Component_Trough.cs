using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using MonoProtoFramework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    /// <summary>
    /// Trough driven by the hourly time tick and a per-update animation loop; the food comes from
    /// the shared glutton trough larder in the player's save data.
    /// </summary>
    public class Component_Trough
    {          
        private int timesToFire = 0;
        private int AnimFrame = 0;
        private int FrameCount = 0;        
        private int itemToFire = 0;

        /// <summary>
        /// Read through the save data every time, so a replaced save picks up its own larder with
        /// nothing cached here.
        /// </summary>
        private NewLarder linkedLarder { get { return GameStatePlayGame.saveData.PlayerData.GluttonTroughLarder; } }
        private InteractableObject interactable;
        private int updatesPerFrame = 3;
        private int itemrating = 1;

        /// <summary>
        /// Needed for instantiation by script editor
        /// </summary>
        public Component_Trough()
        {
                       
        }

        public Component_Trough(InteractableObject interactable)
        {
            this.interactable = interactable;            
        }        

        /// <summary>
        /// At hour 8 with food stored, pigs eat; in the level this queues one animated firing per
        /// pig, otherwise food is eaten straight out of the larder with no animation.
        /// </summary>
        internal void ReactToTimeChange(bool inLevel)
        {            
            // time to feed the pigs!
            if (GameStatePlayGame.TimeOfDay == 8 && !linkedLarder.IsCompletelyEmpty())
            {
                // One block leaves the larder at once in FireTrough; each later pig takes its
                // block when the previous firing finishes in Update.
                if (inLevel)
                {
                    // HomeID and LevelID are used to find out if those sims are permanent, not particularly sensible thing, the Larder should be connected to one
                    int numPigs = 0;
                    for (int i = 0; i < SimManager.PermanentSims.Count; i++)
                    {
                        if (SimManager.PermanentSims[i].GetTypeName() == "Pig" && SimManager.PermanentSims[i].AssociatedHome == 0 && SimManager.PermanentSims[i].AssociatedLevel == 0)
                        {
                            numPigs++;
                        }
                    }
                    // With zero matching pigs timesToFire is 0, so Update never animates, yet
                    // FireTrough below has already removed one item.
                    timesToFire = numPigs;
                    FireTrough();
                }
                else
                {
                    // if these pigs aren't in view they're eating without animation and just disappearing
                    for (int i = 0; i < SimManager.PermanentSims.Count; i++)
                    {
                        // this can't be emptied out, so we need to manually check that it's filled before every block of pig food is removed
                        if (linkedLarder.IsCompletelyEmpty())
                        {
                            // Checked before every pig, because GetRandomItem and RemoveOneItem
                            // are called with no check of their own here.
                            break;
                        }

                        // HomeID and LevelID are used to find out if those sims are permanent, not particularly sensible thing, the Larder should be connected to one
                        if (SimManager.PermanentSims[i].GetTypeName() == "Pig" && SimManager.PermanentSims[i].AssociatedHome == 0 && SimManager.PermanentSims[i].AssociatedLevel == 0)
                        {
                            int randomItem = linkedLarder.GetRandomItem();
                            // The rating is read before removal, so the pig eats the same item and
                            // rating that is then taken out.
                            SimManager.PermanentSims[i].ReactToEating(LootManager.GetNewPickupableBasedOnID(randomItem, linkedLarder.GetHighestRating(randomItem)), false, true);
                            linkedLarder.RemoveOneItem(randomItem, linkedLarder.GetHighestRating(randomItem));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays the sound and takes one item at its highest rating out of the larder; the caller
        /// must make sure the larder is not empty.
        /// </summary>
        private void FireTrough()
        {
            SoundManager.PlayTracked("Trough", interactable.Location.Center.ToVector2());
            // choose the first block of slop
            itemToFire = linkedLarder.GetRandomItem();
            itemrating = linkedLarder.GetHighestRating(itemToFire);
            linkedLarder.RemoveOneItem(itemToFire, itemrating);
        }

        /// <summary>
        /// FrameCount counts updates; every updatesPerFrame updates AnimFrame advances, and
        /// negative FrameCount values add pauses.
        /// </summary>
        internal void Update(Point location)
        {
            if (timesToFire > 0)
            {
                FrameCount++;

                // Example: at frame 3 FrameCount becomes -220, so the next advance needs 220 + 3 =
                // 223 updates.
                if (FrameCount >= updatesPerFrame)
                {
                    FrameCount = 0;
                    AnimFrame++;
                    // when it hits 8 it'll go back to 0 and finish firing

                    if (AnimFrame < 3)
                    {
                        // slow initial frames
                        FrameCount = -10;
                    }
                    // put in an extra long pause for the item on top get eaten
                    else if (AnimFrame == 3)
                    {
                        // The longest hold, while the item on top is eaten.
                        FrameCount = -220;
                    }                    
                    else if (AnimFrame == 7)
                    {
                        // Frame 7 is tested before frame 5 in this chain, but the two values can
                        // never clash, so the order does not matter.
                        FrameCount = -20;
                    }
                    else if (AnimFrame == 5)
                    {
                        // create the item that's supposed to be eaten from the trough
                        PickupableObject potentialpickup = LootManager.GetNewPickupableBasedOnID(itemToFire);
                        
                        // The pickup is added to the map before its location is set and before it
                        // is thrown.
                        GameStatePlayGame.currentMap.AddDynamicGameObject(potentialpickup);
                        potentialpickup.UpdateLocation(location + new Point(30, 10));

                        ParticleEmitter parEmitter = new SpriteParticleEmitter(
                            new Vector2(location.X + 20, location.Y + 10),
                            new Vector2(0, -1),
                            10, 25, 270, 10, 100, new List<int> { 3016, 3017, 3018, 3019 }, 40, true);
                        parEmitter.EmitterRate = 5;
                        GameStatePlayGame.pengine.AddEmitter(parEmitter);

                        // subtle randomisation in the direction of the vector
                        Vector2 realDirection = new Vector2(0 + BaseGame.randgenerator.Next(-15, 15) * 0.05f, -1 + BaseGame.randgenerator.Next(-5, 5) * 0.05f);
                        // The jitter leaves x in about -0.75..0.7 and y in about -1.25..-0.8, so
                        // normalizing keeps the throw upward at unit length.
                        realDirection.Normalize();
                        // Next(60) / 10 is integer division, so the speed is a whole number from 6
                        // to 11.
                        potentialpickup.Throw(realDirection, 6 + BaseGame.randgenerator.Next(60) / 10);
                    }

                    
                }

                // Reached after frame 7's pause runs out; a firing is counted as done, and the
                // next pig's block is taken only if food is left.
                if (AnimFrame > 7)
                {
                    timesToFire--;

                    if (timesToFire > 0 && !linkedLarder.IsCompletelyEmpty())
                    {
                        FireTrough();
                    }
                    else
                    {
                        // Set to zero so an empty larder ends all remaining firings, even if pigs
                        // are still waiting.
                        timesToFire = 0;
                    }

                    FrameCount = 0;
                    AnimFrame = 0;
                }
            }
        }

        /// <summary>
        /// Animated frame while firing, one static sprite while food is stored, another when the
        /// larder is empty.
        /// </summary>
        internal void Draw(BaseGame game, Rectangle location)
        {
            if (timesToFire > 0)
            {
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, GetFrame(), location.Location);
            }
            else if(!linkedLarder.IsCompletelyEmpty())
            {
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6151, location.Location);
            }
            else
            {
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6153, location.Location);
            }            
        }

        /// <summary>
        /// Sprite IDs for each animation frame; anything out of range falls back to frame 0's
        /// sprite.
        /// </summary>
        private int GetFrame()
        {
            switch (AnimFrame)
            {
                case 0:
                    return 6152;
                case 1:
                    return 6151;
                case 2:
                    return 6150;
                case 3:
                    return 6149;
                case 4:
                    return 6145;
                case 5:
                    return 6146;
                case 6:
                    return 6147;
                case 7:
                    return 6148;
                default:
                    return 6152;
            }
        }
    }
}
