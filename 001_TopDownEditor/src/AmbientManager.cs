/*
 * Builds a static map from integer keys to ambience names, with key 0 holding DEFAULT_AMBIENCE.
 * AmbienceLookup stays null until Setup runs.
 */
namespace TopDownEditor
{
    using System.Collections.Generic;
    using MonoProtoFramework;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MonoProtoFramework.GUI;
    using Microsoft.Xna.Framework.Graphics;

    class AmbientManager
    {
        public static string DEFAULT_AMBIENCE = "farmambient";

        public static Dictionary<int,string> AmbienceLookup;

        public static void Setup()
        {
            // Setup creates a fresh dictionary on each call, so calling it again rebuilds the map
            // instead of failing on a duplicate Add key.
            AmbienceLookup = new Dictionary<int, string>();
            AmbienceLookup.Add(0, DEFAULT_AMBIENCE);
            AmbienceLookup.Add(1, "moorambient");
            AmbienceLookup.Add(2, "[AMBIENT] TirNaNog");
            AmbienceLookup.Add(3, "[AMBIENT] BriarWind");
            AmbienceLookup.Add(4, "[AMBIENT] Evergreen");

        }
    }
}
