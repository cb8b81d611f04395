/*
 * Gathers the current map's grass and flower objects into two lists, then resets them for a new
 * round. PopulateDestructibles must run first to rebuild both lists from
 * GameStatePlayGame.currentMap. After that, ChooseDestructibles restores every grass object and
 * sets every flower's CollectLevel.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class DestructibleManager
    {
        public List<DestructibleObject> Grass = new List<DestructibleObject>();
        public List<ScriptableGameObject> Flowers = new List<ScriptableGameObject>();

        public DestructibleManager()
        {

        }

        public void PopulateDestructibles()
        {
            Grass.Clear();
            Flowers.Clear();

            foreach (ScriptableGameObject obj in GameStatePlayGame.currentMap.GameObjects)
            {
                // Any object flagged as a flower goes into Flowers, whether or not it is
                // destructible.
                if (obj.IsFlower)
                {
                    Flowers.Add(obj);
                }

                DestructibleObject dest = obj as DestructibleObject;
                if(dest != null)
                {
                    // A destructible flower is not treated as grass. Instead its destroyed flag is
                    // cleared here, because ChooseDestructibles only resets the objects in Grass.
                    if(!dest.IsFlower)
                    {
                        Grass.Add(dest);
                    }
                    else
                    {
                        dest.IsDestroyed = false;
                    }
                }
            }
        }

        internal void ChooseDestructibles()
        {
            for(int i = 0; i < Grass.Count; ++i)
            {
                Grass[i].ResetDestroyedState();
            }

            for(int i = 0; i < Flowers.Count; ++i)
            {
                // Each flower's collect level is set to 2000 through its flowerComp.
                Flowers[i].flowerComp.CollectLevel = 2000;
            }
        }
    }
}
