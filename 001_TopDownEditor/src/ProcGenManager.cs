/*
 * Builds and saves a random map out of square grass sections. CreateMap picks a section grid and
 * sizes the map to fit it. PopulateSections then fills every section with an edged grass patch and
 * one randomly placed prefab. After that, prefabs are loaded into objects, collision is generated
 * and the map is saved.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    class ProcGenManager
    {
        internal static TopDownMap CreateMap()
        {
            TopDownMap map = new TopDownMap();
            map.MapName = "Made up map";

            map.LayerDepthInfo[0] = 3;
            map.LayerDepthInfo[1] = 4;

            // Next(2, 10) excludes 10, so each axis gets 2 to 9 sections; 3 by 5 sections gives a
            // 48 by 80 tile map.
            Point size = new Point(BaseGame.randgenerator.Next(2, 10), BaseGame.randgenerator.Next(2, 10));
            map.SetWidthAndHeight(size.X * 16, size.Y * 16);

            PopulateSections(map, size, 16);

            map.LoadPrefabsIntoObjects(null, GameStatePlayGame.GamePrefabManager);
            map.GenerateCollision();

            map.SaveMap();

            return map;
        }

        private static void PopulateSections(TopDownMap map, Point sectioncount, int sectionsize)
        {
            List<ProceduralSection> sections = GenerateSections(sectioncount);

            // i walks section columns and k walks section rows; each call fills one square block.
            for(int i = 0; i < sectioncount.X; i++)
            {
                for(int k = 0; k < sectioncount.Y; k++)
                {
                        PopulateSection(map, i, k, sectionsize);
                }
            }
        }

        private static List<ProceduralSection> GenerateSections(Point sectioncount)
        {
            return null;
        }

        private static void PopulateSection(TopDownMap map, int x, int y, int sectionsize)
        {
            int grasstile = BaseGame.allSprites.tileRects[0].GetTile(TilePosition.Middle);

            for (int i = 0; i < sectionsize; i++)
            {
                for (int k = 0; k < sectionsize; k++)
                {
                    // The left and right columns are tested first, so the four corners take
                    // MiddleLeft or MiddleRight rather than Top or Bottom. Other tiles on the
                    // first and last rows use Top and Bottom, and the inside uses Middle.
                    if (i == 0)
                    {
                        grasstile = BaseGame.allSprites.tileRects[0].GetTile(TilePosition.MiddleLeft);
                    }
                    else if (i == sectionsize - 1)
                    {
                        grasstile = BaseGame.allSprites.tileRects[0].GetTile(TilePosition.MiddleRight);
                    }
                    else
                    {
                        if (k == 0)
                        {
                            grasstile = BaseGame.allSprites.tileRects[0].GetTile(TilePosition.Top);
                        }
                        else if (k == sectionsize - 1)
                        {
                            grasstile = BaseGame.allSprites.tileRects[0].GetTile(TilePosition.Bottom);
                        }
                        else
                        {
                            grasstile = BaseGame.allSprites.tileRects[0].GetTile(TilePosition.Middle);
                        }
                    }

                    // Section (x, y) covers tiles from x*sectionsize to
                    // x*sectionsize+sectionsize-1 on layer 0; with size 16, section (2, 1) starts
                    // at tile (32, 16).
                    map.SetTileID(x * sectionsize + i, y * sectionsize + k, 0, grasstile);
                }
            }
            // The prefab lands on a random tile inside this section, scaled from tiles by
            // ACTUAL_TILE_SIZE.
            map.AddPrefabObject(new PrefabObject(265, new Point((x * sectionsize + BaseGame.randgenerator.Next(sectionsize)) * TopDownMap.ACTUAL_TILE_SIZE, (y * sectionsize + BaseGame.randgenerator.Next(sectionsize)) * TopDownMap.ACTUAL_TILE_SIZE)));
        }
    }

    class ProceduralSection
    {
    }
}
