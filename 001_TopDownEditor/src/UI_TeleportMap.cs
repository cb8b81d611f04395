/*
 * Shows the world map for choosing a teleport destination by one of three transport methods,
 * chosen through the public transportMethod field. Each Draw clears the selection, highlights
 * every map node, puts an animated icon on nodes the current method can reach, and keeps the
 * hovered node only if it is reachable and not the current map. Update then acts on the selection
 * left by the previous Draw: when A or the primary mouse button is pressed, it finishes the screen
 * and starts the teleport that matches the method.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;

namespace TopDownEditor
{
	public class UI_TeleportMap : UI_Map
	{
	    
		public UI_TeleportMap(PlayerEntity parent, OverviewMapSelector overview) : base(parent, overview)
		{
			ShowWorldMap = true;
			// The local map view is switched off, so only the world map is offered.
			LocalMapOptionAvailable = false;
		}


		internal override void Update()
		{
			base.Update();

			BaseGame.ShowMouseCursor = true;
			CommonUpdate();

			if (buttonDownOnUI && IsExitKeyPressed()) Finished = true;

            // placeSelected comes from the last Draw, which leaves it at -1 unless the hovered
            // node is reachable by the current method and is not the current map.
            if (placeSelected != -1)
            {
                // Accept
                if (BaseGame.WasButtonPressed(Buttons.A) || GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    Finished = true;
                    switch (transportMethod)
                    {
                        case TransportMethod.GoddessTeleport:
                            GameStatePlayGame.InitiateGoddessTeleport(placeSelected);
                            break;
                        case TransportMethod.Rootway:
                            GameStatePlayGame.InitiateRootwayTeleport(placeSelected);
                            break;
                        case TransportMethod.Outhouse:
                            GameStatePlayGame.InitiateOuthouseTeleport(placeSelected);
                            break;
                    }
                }
            }
        }

		public TransportMethod transportMethod;

        /// <summary>
        /// Number of Draw calls for which each animation frame is shown.
        /// </summary>
        static int COUNTS_PER_FRAME = 30;
        int frame = 0;
        int count = 0;
        int placeSelected = -1;

		internal override void Draw(BaseGame game)
		{
            base.Draw(game);

			placeSelected = -1;

            // frame cycles 0 to 3, advancing once every 30 Draw calls.
            count++;
            if (count >= COUNTS_PER_FRAME)
            {
                count = 0;
                frame++;
                if (frame > 3) frame = 0;
            }

			foreach (MapNode mapNode in mapNodes)
			{
				// Reachable nodes get a light green highlight and others white; if several nodes
				// report a hover, the last one in the list wins.
				if (mapNode.DrawHighlight(game, worldMapOffset, associatedOverview, Color.Gold, CanTeleportToMapWithCurrentMethod(mapNode.MapID)?Color.LightGreen:Color.White)) placeSelected = mapNode.MapID;

				if (CanTeleportToMapWithCurrentMethod(mapNode.MapID))
				{
					switch (transportMethod)
					{
						case TransportMethod.GoddessTeleport:
                            // The sprite offset frame > 2 ? 1 : frame gives 0, 1, 2, 1, so the
                            // icon plays forward and back; the node position is halved and added
                            // to worldMapOffset.
                            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 5166 + (frame > 2 ? 1 : frame), worldMapOffset + mapNode.position.Location / new Point(2) + new Point(25, -5));
                            break;
                        case TransportMethod.Rootway:
                            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 5169 + (frame > 2 ? 1 : frame), worldMapOffset + mapNode.position.Location / new Point(2) + new Point(25, -5));
                            break;
                        case TransportMethod.Outhouse:
                            // Outhouse uses the same icon sprites as Rootway.
                            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 5169 + (frame > 2 ? 1 : frame), worldMapOffset + mapNode.position.Location / new Point(2) + new Point(25, -5));
                            break;						
					}
				}
			}

            if (placeSelected != -1)
			{
				DrawLocationInfoBox(game, placeSelected);

                // Hovering an unreachable node or the current map still shows its info box, but
                // the selection is cleared so Update cannot teleport there.
                if (CanTeleportToMapWithCurrentMethod(placeSelected) && GameStatePlayGame.GetCurrentMapID() != placeSelected)
                {
                    UI_Helpers.DrawControlIndicator(game, BaseGame.LastUsedController ? "A" : "LMB", "Teleport", new Point(50, BaseGame.CameraWindowRect.Height - 60));
                }
                else placeSelected = -1;
            }

			DrawControls(game);
			DrawHeader(game);
		}

		/// <summary>
		/// Each method checks its own list: statue places the player has visited, rootway levels or
		/// toilet levels; any other method allows nothing.
		/// </summary>
		bool CanTeleportToMapWithCurrentMethod(int mapID)
		{
			switch (transportMethod)
			{
				case TransportMethod.GoddessTeleport:
					return GameStatePlayGame.saveData.PlayerData.GoddessStatuePlacesVisited.Contains(mapID);
                case TransportMethod.Rootway:
					return GameStatePlayGame.RootwayLevels.Contains(mapID);
                case TransportMethod.Outhouse:
                    return GameStatePlayGame.ToiletLevels.Contains(mapID);
                default:
					return false;
			}
		}
	}
}
