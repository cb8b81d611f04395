/*
 * Names three behaviour states: attacking, moving or idle. As a default field value, ATTACKING
 * comes first at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace MonoProtoFramework.Entity
{
    public enum BehaviourState
    {
        ATTACKING, MOVING, IDLE
    }
}
