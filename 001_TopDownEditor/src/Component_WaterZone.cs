/*
 * Holds the polygon that outlines a water zone. The parameterless constructor keeps an empty
 * Polygon. Passing true creates a 64x64 square at the origin with type 256 and colour white. The
 * copy constructor builds a new Polygon from the existing zone's polygon.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using TopDownEditor;

namespace TopDownEditor
{
    public class Component_WaterZone
    {
        public Polygon polygon = new Polygon();

        public Component_WaterZone() { }

        public Component_WaterZone(bool createPolygon)
        {
            if(createPolygon)
            {
                polygon = new Polygon(new Rectangle(0, 0, 64, 64));
                polygon.Type = 256;
                polygon.Color = Color.White;
            }
        }

        public Component_WaterZone(Component_WaterZone existing)
        {
            polygon = new Polygon(existing.polygon);
        }
    }
}
