/*
 * Declares the base type for world events, whose virtual hooks by default do nothing, report no
 * event type, never activate and stay off the map. It also declares RacingInfo, which holds one
 * animal's prize, odds, bet and finishing position. Three static reward lists are named for pigs,
 * chickens and sheep. Each RacingInfo removes its prize from the pool it is given, so several
 * built from one list get different prizes. Its Draw writes a status line level with the animal on
 * screen.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class WorldEvent
    {
        /// <summary>
        /// Defaults to Festival_Green; subclasses may set their own location.
        /// </summary>
        public LevelLookup LocationID = LevelLookup.Festival_Green;
        /// <summary>
        /// Can only be set from inside the assembly; Init clears it.
        /// </summary>
        public bool HasEnded { get; internal set; }

        internal virtual void Update()
        {
        }

        public virtual bool ShouldDrawOnMap()
        {
            return false;
        }

        internal virtual bool ShouldActivate()
        {
            return false;
        }
        /// <summary>
        /// Overrides call base.Init, so HasEnded is reset every time an event starts.
        /// </summary>
        internal virtual void Init()
        {
            HasEnded = false;
        }

        internal virtual WorldEventType GetEventType()
        {
            return WorldEventType.NONE;
        }

        internal virtual void Draw(BaseGame game)
        {
            
        }

        internal virtual void Cleanup()
        {
        }

        internal virtual int GetMapSprite()
        {
            return 23105;
        }

        internal virtual Point GetLocation()
        {
            return Point.Zero;
        }

        internal virtual AuctionEventData GetAuctionEventData()
        {
            return null;
        }
    }

    public class RacingInfo
    {
        /// <summary>
        /// These lists are static. If one is passed to RacingInfo directly, the chosen prize is
        /// removed from the shared list itself.
        /// </summary>
        public static readonly List<ItemLookup> PigRewards = new List<ItemLookup>() { ItemLookup.Pick_A_Pike_Pie, ItemLookup.Pumpkin_Pie, ItemLookup.Blueberry_Pie, ItemLookup.Strawberry_Pie, ItemLookup.Apple_Pie,
        ItemLookup.Flagfish_Pie, ItemLookup.Gooseberry_Pie, ItemLookup.Sky_In_The_Pie, ItemLookup.Mushroom_Pie, ItemLookup.Fishywish_Pie, ItemLookup.Gummyyum_Pie, ItemLookup.Blueberry_Jam, ItemLookup.Gooseberry_Jam, ItemLookup.Grape_Jam, ItemLookup.Moxy_Jam, ItemLookup.Nightberry_Jam, ItemLookup.Strawberry_Jam
        };
        public static readonly List<ItemLookup> ChickenRewards = new List<ItemLookup>() { ItemLookup.Bluefish_Toastie, ItemLookup.Ploughmans_Cob, ItemLookup.Apple_Bread, ItemLookup.Hot_Chicken_Sarnie, ItemLookup.Longbread, ItemLookup.Berry_Bright_Bread, ItemLookup.Angled_Wedge, ItemLookup.Creek_n_Coop, ItemLookup.Everyman_s_Salad, ItemLookup.Hokey_Hoagie, ItemLookup.Vera_s_Victory_Veggie, ItemLookup.Ambrosia, ItemLookup.Bush_Medley, ItemLookup.Edward_s_Munch, ItemLookup.Fruits_of_the_Orchard, ItemLookup.Glutton_Free_Cake, ItemLookup.Mother_s_Milk_Pudding, ItemLookup.Stinging_Sponge, ItemLookup.Stubby_Custard
        };
        public static readonly List<ItemLookup> SheepRewards = new List<ItemLookup>() { ItemLookup.Arrest_Stew, ItemLookup.Cursory_Glance, ItemLookup.Bacon_Surprise, ItemLookup.Farmers_Stew, ItemLookup.Hodgepodgestodge, ItemLookup.Pricklethick, ItemLookup.Risquebisque, ItemLookup.Serf_and_Turf, ItemLookup.Simpleton_s_Stew, ItemLookup.Stirling_Button_Moss_Stew, ItemLookup.Cock_A_Leeky_Soup, ItemLookup.Fish_Net_Stock, ItemLookup.Luke_s_Runner_s_Aid_Broth, ItemLookup.Night_Milk, ItemLookup.Peggy_Soup, ItemLookup.Sleepers_Zest, ItemLookup.Sleeping_Brew_Tea, ItemLookup.Soup_Herman, ItemLookup.Soup_Ollard, ItemLookup.Spicy_Clucking_Soup, ItemLookup.Sunset_Driveover, ItemLookup.The_Brothy_Grimm
        };

        public int Prize;
        public int Position;

        /// <summary>
        /// The amount bet on this animal. Draw shows the bet line only when it is above 0.
        /// </summary>
        public int PlayerBetOn;
        /// <summary>
        /// The odds shown on the betting screen ("Odds to 1"), 2 to 5.
        /// </summary>
        public int Odds;

        public RacingInfo(List<ItemLookup> prizePool, Random random)
        {
            // An empty pool throws here: Next(0) returns 0, and index 0 is out of range.
            ItemLookup il = prizePool[random.Next(prizePool.Count)];
            prizePool.Remove(il);
            // Stores the item enum's integer value.
            Prize = (int)il;
            // From the shared generator, so the seeded race random draws the same prizes as before.
            Odds = BaseGame.randgenerator.Next(2, 6);

            // Draw reads -1 as not yet run, 0 as did not finish, and any positive value as the
            // finishing place.
            Position = -1;
        }

        internal void Draw(BaseGame game, ScriptSim_Animal animal)
        {
            // Turns the animal's world centre Y into screen Y by subtracting the camera top; X is
            // fixed at 700.
            int y = animal.moveComp.Location.Center.Y - BaseGame.CameraWindowRect.Y;
            if(Position==-1)
            {
                if(PlayerBetOn > 0)
                {
                    game.DrawStyledString(("Bet " + PlayerBetOn + " on " + animal.Name), new Vector2(700, y),
                        TextStyleEnum.NORMALSilverAux, GUI.TextAlignment.BOTTOMCENTER, null, 0, 1f);
                }
                return;
            }
            else
            {
                if(Position==0)
                {
                    game.DrawStyledString((animal.Name+" did not finish"), new Vector2(700, y), 
                        TextStyleEnum.NORMALSilverAux, GUI.TextAlignment.BOTTOMCENTER, null,0,1f);
                }
                else
                {
                    game.DrawStyledString((animal.Name + " finished in position " + Position), new Vector2(700, y),
                        TextStyleEnum.NORMALSilverAux, GUI.TextAlignment.BOTTOMCENTER, null, 0, 1f);
                }
            }
        }
    }
}
