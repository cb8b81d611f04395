/*
 * Keeps flow directions for static water tiles, saved per map as a "<MapName>_WATER.txt" file in
 * the map folder with one "x|y|dx|dy" line per tile. LoadData fills a position-keyed table, and
 * when the editor has a map open it also builds a per-prefab table for every water object,
 * defaulting to zero. The editor changes that prefab table through AddNewEntry and MoveWaterDir
 * and draws it; SaveData writes only the prefab table. ApplyToWater pushes the position-keyed
 * values into the water components of the current play map. LoadData must run first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.IO;

namespace TopDownEditor
{
    public class WaterDirectionManager
    {
        /// <summary>
        /// This is the suffix appended to the map name for the water direction file
        /// </summary>
        public static string WATER_END_FILENAME = "_WATER.txt";

        //Dictionary of a position on the map (for static water) and the Vector2 for the direction the water is flowing
        Dictionary<Point, Vector2> WaterObjectDirections;
        
        //When in editor mode, all water objects are stored here and modified then saved to WaterObjectDirections
        Dictionary<PrefabObject, Vector2> PrefabWaterDirections;

        public void LoadData(TopDownMap map)
        {
            //Load the static water objects
            WaterObjectDirections = new Dictionary<Point, Vector2>();
            // The file sits next to the map, named after the map with the water suffix.
            string filepath = System.IO.Path.Combine(map.GetMapPath(), map.MapName + WaterDirectionManager.WATER_END_FILENAME);
            if (System.IO.File.Exists(filepath))
            {
                using (StreamReader sr = new StreamReader(filepath))
                {
                    string curline;
                    while ((curline = sr.ReadLine()) != null)
                    {
                        string[] lines = curline.Split('|');
                        // Lines without exactly four fields are skipped.
                        if (lines.Length == 4)
                        {
                            // Dictionary.Add throws on a repeated position, so each tile may
                            // appear only once in the file.
                            WaterObjectDirections.Add(new Point(UtilityFunctions.ParseInt(lines[0]), UtilityFunctions.ParseInt(lines[1])), new Vector2(UtilityFunctions.ParseFloat(lines[2]),UtilityFunctions.ParseFloat(lines[3])));
                        }
                    }
                }
            }
            //Load the water objects in the map too
            if(GameStateGameModeEditor.currentMap != null)
            {
                PrefabWaterDirections = new Dictionary<PrefabObject, Vector2>();
                foreach (IPrefab prefab in GameStateGameModeEditor.currentMap.PrefabObjects)
                {
                    foreach (PrefabObject obj in prefab.GetPrefabs())
                    {
                        //Search through prefabs to get all the static water objects
                        PlaceableAnimatedObject waterObject = (obj.GetGameObject() as PlaceableAnimatedObject);
                        // Only animated objects flagged as water get an entry.
                        if(waterObject != null && waterObject.IsWater)
                        {
                            //This is static water in a prefab, try to load angle data
                            if(WaterObjectDirections.ContainsKey(obj.Location))
                            {
                                // A saved direction is found by the object's location, the same
                                // key written by SaveData.
                                PrefabWaterDirections.Add(obj, WaterObjectDirections[obj.Location]);
                            }
                            else
                            {
                                // Water with no saved line starts with no flow.
                                PrefabWaterDirections.Add(obj, Vector2.Zero);
                            }
                        }
                    }
                }
            }
        }

        public void SaveData(TopDownMap map)
        {
            // Overwrites the whole file from the prefab table, so tiles missing from it are
            // dropped.
            using (StreamWriter sw = new StreamWriter(System.IO.Path.Combine(map.GetMapPath(), map.MapName + WaterDirectionManager.WATER_END_FILENAME))){
                foreach(var pair in PrefabWaterDirections)
                {
                    sw.WriteLine(pair.Key.Location.X + "|" + pair.Key.Location.Y + "|" + pair.Value.X + "|" + pair.Value.Y);
                }
            }
        }

        internal void DrawWater(BaseGame game, PrefabObject prefab)
        {
            if (PrefabWaterDirections.ContainsKey(prefab))
            {
                // Arrow starts 64 px into the tile and is ten times the direction. Example: (1,
                // 0.5) ends 10 px right and 5 px down.
                Vector2 location = prefab.Location.ToVector2() + new Vector2(64);
                game.DrawLine(Color.Red, location, location + PrefabWaterDirections[prefab]*10, 2);
                game.DrawStyledString(PrefabWaterDirections[prefab].ToString(), location, TextStyleEnum.C11, TextAlignment.MIDDLE);
            }
        }

        internal void AddNewEntry(PrefabObject newobj)
        {
            // Throws if the object already has an entry.
            PrefabWaterDirections.Add(newobj, Vector2.Zero);
        }

        internal void MoveWaterDir(PrefabObject selectedPrefab, float xDelta, float yDelta)
        {
            //Adjust the value of water since we find it where it's easiest
            if(PrefabWaterDirections.ContainsKey(selectedPrefab))
            {
                // The stored value is replaced with a new sum, so the edit takes effect in the
                // table.
                PrefabWaterDirections[selectedPrefab] = new Vector2(PrefabWaterDirections[selectedPrefab].X + xDelta, PrefabWaterDirections[selectedPrefab].Y + yDelta);
            }
        }

        internal Vector2 GetWaterDir(PrefabObject prefabObject)
        {
            if(PrefabWaterDirections.ContainsKey(prefabObject))
            {
                return PrefabWaterDirections[prefabObject];
            }
            // Objects that are not water report no flow.
            return Vector2.Zero;
        }
        
        public void ApplyToWater()
        {
            foreach(ScriptableGameObject gameobj in GameStatePlayGame.currentMap.GameObjects)
            {
                // Matches play objects to saved directions by their location point; objects
                // without an entry keep their current direction.
                if(gameobj is PlaceableAnimatedObject && WaterObjectDirections.ContainsKey(gameobj.Location.Location))
                {
                    PlaceableAnimatedObject pao = gameobj as PlaceableAnimatedObject;
                    if(pao.IsWater)
                    {
                        pao.waterComp.SetWaterDir(WaterObjectDirections[gameobj.Location.Location]);
                    }
                }
            }
        }
    }
}
