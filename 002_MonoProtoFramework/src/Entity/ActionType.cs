/*
 * Lists four kinds of action, numbered 0 to 3 in order.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.Entity
{
    public enum ActionType
    {
        DAMAGE, DOT, HEAL, STATUS
    }
}
