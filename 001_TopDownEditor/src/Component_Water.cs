/*
 * Spawns and animates small water-surface sprites at a scripted object's location. Each Update
 * adds one WaterSurface until MaxWaterBits exist, then updates every surface with the shared
 * direction and the parent's location, both passed by reference. Draw calls Update only in the
 * editor with a map loaded and player-movement preview off, then draws all surfaces.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class Component_Water
    {   
        private Vector2 BaseWaterDirection = Vector2.Zero;
        private StickDirection waterstick;
        private List<WaterSurface> waterSurfaces = new List<WaterSurface>();

        private ScriptableGameObject parent;
        private int MaxWaterBits = 18;

        public Vector2 WaterDir { get { return BaseWaterDirection; } }

        internal void Init(ScriptableGameObject inParent, int sprite)
        {
            this.parent = inParent;
            return;         
        }

        public void Update()
        {
            if (waterSurfaces.Count < MaxWaterBits)
            {                                            
                if (BaseGame.randgenerator.Next(2) == 0)
                {
                    // The sprite is chosen at random from two, and Next(5, 10) + 2 gives 7 to 11
                    // as the third argument.
                    waterSurfaces.Add(new WaterSurface(2465, parent.Location, BaseGame.randgenerator.Next(5, 10) + 2));
                }
                else
                {
                    waterSurfaces.Add(new WaterSurface(2472, parent.Location, BaseGame.randgenerator.Next(5, 10) + 2));
                }
            }            
            foreach (WaterSurface wbit in waterSurfaces)
            {
                wbit.Update(ref BaseWaterDirection, ref parent.Location);
            }
        }

        public void Draw(BaseGame game)
        {
            if (!GameStateGameModeEditor.PreviewingPlayerMovement && GameStateGameModeEditor.currentMap != null)
            {
                Update();
            }
            foreach (WaterSurface wbit in waterSurfaces)
            {
                wbit.Draw(game);
            }            
        }

        /// <summary>
        /// Stores the new direction and its stick-direction equivalent.
        /// </summary>
        public void SetWaterDir(Vector2 waterDir)
        {
            this.BaseWaterDirection = waterDir;
            this.waterstick = BaseGame.GetDirectionFromVector(waterDir);
        }
    }
}
