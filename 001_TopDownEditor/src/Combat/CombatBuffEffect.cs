/*
 * Base class for a timed or permanent buff or debuff on a character. Update counts Duration down
 * by the elapsed seconds unless IsPermanent is set, and IsActive turns false once no time is left.
 * The virtual query hooks all return neutral values here (null, false, zero, or a healing factor
 * of 1), so a subclass overrides only the hooks it changes.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor.Combat
{
    class CombatBuffEffect
    {
        public readonly Character Character;
        public readonly CombatBuffType Type;
        public CombatStats Effects;
        public float Duration;

        /// <summary>
        /// A duration of 0, the constructor default, is inactive right away unless IsPermanent is
        /// set.
        /// </summary>
        public bool IsActive { get { return IsPermanent || Duration > 0; } }

        /// <summary>
        /// Counts Update calls, including for permanent buffs.
        /// </summary>
        public int Frames = 0;

        public bool IsPermanent = false;
        public bool IsDebuff = false;
        public bool AddedThisRoom = true;

        public int? RoomsDuration = null;

        public CombatBuffEffect(Character character, CombatBuffType type, float duration = 0f)
        {
            Character = character;
            Type = type;
            Duration = duration;
        }

        public virtual void Update(float deltaS)
        {
            if (!IsPermanent)
            {
                Duration -= deltaS;
            }
            Frames++;
        }

        public virtual float? CheckDamageReduction(Combat combat, Character damageSource, CombatMoveData move)
        {
            return null;
        }

        public virtual bool CheckMoveEffectFailed(Combat combat, CombatMoveType moveType)
        {
            return false;
        }

        public virtual CombatStats? GetBuffVsEnemy(Combat combat, Character enemy)
        {
            return null;
        }

        public virtual bool CheckBlockProjectile()
        {
            return false;
        }

        public virtual float GetHealingModifier() { return 1; }
        
        public virtual int GetReflectedDamage(Character damageSource)
        {
            return 0;
        }

        public virtual bool CheckStunAttacker(Character attacker) { return false; }

        public virtual bool ResistStatusEffect()
        {
            return false;
        }

        public virtual int AddParryFrames()
        {
            return 0;
        }
        public virtual int AddCounterDamage()
        {
            return 0;
        }

        public virtual int ModifyEffigyChargeMax()
        {
            return 0;
        }
    }
}
