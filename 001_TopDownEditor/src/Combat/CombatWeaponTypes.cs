using System;

namespace TopDownEditor.Combat
{
    public enum CombatWeaponTypes
    {
        /// <summary>
        /// None is the default value of 0.
        /// </summary>
        None, //Used for things in the object tiles that are considered an enemy?
        Slash,
        LightSlash,
        Blunt, //Type supplied to Hit by enemies
        Arrow,
        Fire,
        Glass,
        Explosion,
        Magic,
        Bio, Bite, Sharp
    }
}
