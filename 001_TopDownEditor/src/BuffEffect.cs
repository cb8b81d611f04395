/*
 * Base class for a timed buff. Update switches the effect on once, and Finished reports when
 * TimeLimit has passed and switches it off, so a caller updates each tick and drops the buff once
 * Finished returns true. The remaining virtual members are neutral defaults that TraitEffect
 * overrides.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Xml.Serialization;
namespace TopDownEditor
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read TraitEffect instances held through a
    /// BuffEffect-typed member.
    /// </summary>
    [XmlInclude(typeof(TraitEffect))]
    public class BuffEffect
    {
        public IngameTime TimeLimit;
        [XmlAttribute]
        public int PickupID;
        public bool CanReplace =true;
        public BuffEffectType BuffEffectType;

        public BuffEffect()
        {
            TimeLimit = new IngameTime(12);
        }

        /// <summary>
        /// Because it is private, XmlSerializer doesn't save it; a reloaded buff starts inactive,
        /// and the next Update enables its player effect again.
        /// </summary>
        bool effectActive;


        internal void Update(bool forPlayer)
        {
            // The flag is set even when forPlayer is false, so the player effect is only enabled
            // if the first Update is for the player.
            if (!effectActive)
            {
                if (forPlayer)
                {
                    EnablePlayerEffect();
                }
                effectActive = true;
            }
        }

        internal bool Finished(bool forPlayer)
        {
            if (TimeLimit.HasTimePassed())
            {
                if (forPlayer)
                {
                    DisablePlayerEffect();
                }
                return true;
            }

            return false;
        }

        public virtual void DisablePlayerEffect()
        {

        }

        public virtual void EnablePlayerEffect()
        {

        }

        internal virtual int GetStatEffect(StatType stat)
        {
            return 0;
        }

        internal virtual bool HasTrait(ItemTrait trait)
        {
            return false;
        }

        internal virtual int GetStarRating()
        {
            return 1;
        }

        internal virtual void RemoveTrait(ItemTrait trait)
        {
           
        }
    }
}
