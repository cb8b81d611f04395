/*
 * Lists the trait-filter choices ANY, KNOWN, NONE and UNKNOWN with implicit values 0 to 3. MAX
 * follows at 4, which equals the number of real choices, so it can serve as a bound when looping
 * through them.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace TopDownEditor
{
    public enum TraitFilter
    {
        ANY,                                                                    // 0
        KNOWN,                                                                  // 1
        NONE,                                                                   // 2
        UNKNOWN,                                                                // 3
        MAX                                                                     // 4
    }
}
