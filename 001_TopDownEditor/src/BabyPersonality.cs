/*
 * A personality that adds nothing to SimPersonality, so it behaves exactly as the base does.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    class BabyPersonality : SimPersonality
    {
        public BabyPersonality() : base()
        {
        }
    }
}
