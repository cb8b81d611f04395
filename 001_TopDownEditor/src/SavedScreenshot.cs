/*
 * Plain data record pairing a camera midpoint position with the list of frozen characters to draw.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SavedScreenshot
    {
        public Point MidCameraPosition;
        public List<ScreenshotFrozenCharacter> CharactersToDraw;
    }
}
