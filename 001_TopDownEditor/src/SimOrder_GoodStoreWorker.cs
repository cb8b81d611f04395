/*
 * Holds a shop worker in place, facing up (0, -1), by clearing its destination and resetting its
 * facing on every update. While the visited shop has an open customer request and the worker is
 * not speaking, it draws a bobbing bubble with animated dots beside the worker.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class SimOrder_GoodStoreWorker : SimOrder
    {
        ScriptSim_NPC npc;

        public override SimActivity GetActivity() { return SimActivity.NONE; }
       

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            npc = sim as ScriptSim_NPC;
            
            sim.moveComp.FacingDirection = new Vector2(0, -1);
        }

        public override void Update()
        {
            sim.ClearDestination(); // they are given a random destination in movecomp Script_UpdateTick when HasReachedDest is true.           
            sim.moveComp.FacingDirection = new Vector2(0, -1);            
        }

        internal override void Draw(BaseGame game)
        {    
            if(sim.visitingShop != null && sim.visitingShop.ShopData.CurrentCustomerRequest != CustomerRequest.NONE && sim.talkComponent.HasNoDialogue())
            {                
                // The bubble sits 40 pixels right of and 64 pixels above the worker's centre, and
                // bobs by up to 4 pixels.
                var drawPosition = new Point((int)sim.moveComp.Centre.X + 40, (int)sim.moveComp.Centre.Y - 64 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5f) * 4f));
                UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7905, drawPosition, Color.White);

                // The dot count grows with GameStatePlayGame.Counter: one dot below 33, two below
                // 66, and three otherwise. For example, a counter of 50 shows "..".
                game.DrawStyledString(GameStatePlayGame.Counter < 33? "." : GameStatePlayGame.Counter < 66? ".." : "...", drawPosition.ToVector2() + new Vector2(-10, -30), TextStyleEnum.FIRMHEADER, TextAlignment.L_CENTERED);
            }
        }
    }
}
