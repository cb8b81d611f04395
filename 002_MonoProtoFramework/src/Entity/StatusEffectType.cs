/*
 * Lists three kinds of status effect, numbered 0 to 2.
 */
using System.Xml.Serialization;

namespace MonoProtoFramework.Entity
{
    public enum StatusEffectType
    {
        MANA, DMG_OUT, DMG_IN
    }
}
