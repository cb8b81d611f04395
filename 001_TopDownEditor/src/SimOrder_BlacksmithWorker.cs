/*
 * Keeps a blacksmith worker standing still and facing (0, 1) on every tick. While the shop has a
 * customer request running and the worker is not speaking, it draws a bobbing thought bubble with
 * animated dots beside the worker.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Newtonsoft.Json;
using BaseGame = MonoProtoFramework.BaseGame;

namespace TopDownEditor
{
    internal class SimOrder_BlacksmithWorker : SimOrder
    {
        ScriptSim_NPC npc;

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            npc = sim as ScriptSim_NPC;
            sim.moveComp.FacingDirection = new Vector2(0, 1);
        }
        public override void Update()
        {
            // Clearing the destination on every tick pins the worker in place even if something
            // else assigned one.
            sim.ClearDestination();
            sim.moveComp.FacingDirection = new Vector2(0, 1);
        }

        internal override void Draw(BaseGame game)
        {
            // Draw a thought bubble while a customer request is running
            if (sim.visitingShop == null // Shop is closed
                    || sim.visitingShop.ShopData.CurrentCustomerRequest == CustomerRequest.NONE)
                // No order running
            {
                return;
            }

            if (!sim.talkComponent.HasNoDialogue())
            {
                return; // Not returning here would show this even if speaking
            }

            // Where we want to draw this?
            Point drawPos = new Point((int)sim.moveComp.Centre.X + 40,
                (int)sim.moveComp.Centre.Y - 64 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));
            // The bubble sits 40 pixels right of and 64 pixels above the sim's centre and bobs by
            // up to 4 pixels.
            UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7905, drawPos, Color.White);

            // The dots follow GameStatePlayGame.Counter: below 33 shows one, below 66 shows two,
            // otherwise three, e.g. 50 gives "..".
            game.DrawStyledString(GameStatePlayGame.Counter < 33 ? "." :
                    GameStatePlayGame.Counter < 66 ? ".." : "...",
                new Vector2(drawPos.X-10,drawPos.Y-30) 
            );
            
        }
    }
}
