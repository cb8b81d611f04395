/*
 * Holds a single string Tag marked with a LinkedTag attribute that gives one name and three "{0}"
 * format patterns.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor;

public class TestDataEditingClass
{
    [LinkedTag("NPCRidingPigReaction", "TAG_{0}Test", "TAG_{0}Test2", "TAG_{0}Test3")]
    public string Tag;
}
