/*
 * Animates a small stack of coins near the player when money changes. Reset picks the stack size
 * and direction from the amount, Update advances one frame of either a drop-in or a fall-away
 * animation, and Draw renders each Coin. Update does nothing until Reset sets a nonzero cointotal,
 * and the animation ends itself after cointotal * 8 + 16 frames by clearing the coins. Coin
 * positions are offsets around startPoint that Coin.Draw moves to the player's screen position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    class CoinDrop
    {
        /// <summary>
        /// Index 0 is the bottom of the stack, and each higher index rests 6 pixels above the one
        /// below it.
        /// </summary>
        List<Coin> coins = new List<Coin>();
        /// <summary>
        /// Coin count for the current change, 1–5 after Reset; 0 means idle.
        /// </summary>
        int cointotal;
        int count;
        bool removingCoins;
        public Point startPoint;

        internal void Update()
        {
            if (cointotal == 0)
            {
                return;
            }

            // End of the animation; with 3 coins the list is cleared once count passes 40. The
            // rest of this frame still runs, on the empty list.
            if (count > cointotal * 8 + 16)
            {
                //finish
                cointotal = 0;
                coins.Clear();
            }

            if (removingCoins)
            {
                for (int i = 0; i < coins.Count; i++)
                {
                    // Coins fall away one at a time, bottom first, with one more every 8 frames.
                    // Integer division keeps the limit at 0 until count reaches 13, when coin 0
                    // starts; coin 1 follows at 21. Each falling coin moves down 3 pixels and
                    // fades by 0.05 per frame.
                    if (i < ((count - 5) / 8))
                    {
                        coins[i].location.Y += 3;
                        if (coins[i].alpha > 0)
                        {
                            coins[i].alpha -= 0.05f;
                        }
                        else
                        {
                            coins[i].alpha = 0;
                        }
                    }
                }
            }
            else
            {
                // In the drop-in animation, a new coin appears every 6 frames until the stack is
                // full, starting higher for each coin already present.
                if (count % 6 == 0 && cointotal > coins.Count)
                {
                    coins.Add(new Coin() { location = startPoint - new Point(0, coins.Count * 6) });
                }

                //update
                for (int i = 0; i < coins.Count; i++)
                {
                    // Each coin drops until it reaches its resting height, 32 pixels below
                    // startPoint minus 6 per index, so the stack builds upward. Larger stacks fall
                    // and fade in faster.
                    if (coins[i].location.Y < startPoint.Y + 32 - (i * 6))
                    {
                        coins[i].location.Y += 3 + cointotal;
                        if (coins[i].alpha < 1)
                        {
                            coins[i].alpha += 0.2f * cointotal;
                        }
                        else
                        {
                            coins[i].alpha = 1;
                        }
                    }
                }
            }

            count++;
        }

        internal void Draw(BaseGame game)
        {
            for (int i = 0; i < coins.Count; i++)
            {
                coins[i].Draw(game);
            }
        }

        internal void Reset(int coinChange)
        {
            // The sign chooses the animation; the size of the amount only picks the stack size.
            removingCoins = coinChange < 0; 

            coins.Clear();

            if (removingCoins)
            {
                coinChange = -coinChange;
            }

            // Bands of 10: a change of -25 becomes 25 and gives 3 coins, 40 or more caps at 5, and
            // a change of 0 still shows 1 coin.
            if (coinChange < 10)
            {
                cointotal = 1;
            }
            else if (coinChange < 20)
            {
                cointotal = 2;
            }
            else if (coinChange < 30)
            {
                cointotal = 3;
            }
            else if (coinChange < 40)
            {
                cointotal = 4;
            }
            else
            {
                cointotal = 5;
            }
            // For a loss, the full stack starts at rest and fully visible, so Update only has to
            // make the coins fall. For a gain, the list stays empty and Update adds the coins.
            if (removingCoins)
            {
                for (int i = 0; i < cointotal; i++)
                {
                    coins.Add(new Coin() { location = startPoint + new Point(0, 32 - (i * 6)), alpha = 1 });
                }
            }
            count = 0;
        }
    }

    public class Coin
    {
        public Point location;
        public float alpha;

        internal void Draw(BaseGame game)
        {
            // Draws the coin relative to the player's centre in screen space, shifted 40 right and
            // 110 up, with the coin's alpha. The number is a sprite ID passed to the UI helper.
            UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, 25087, location + GameStatePlayGame.player.MovementComp.Centre.ToPoint() - BaseGame.CameraWindowRect.Location - new Point(-40,110), alpha);
        }
    }
}
