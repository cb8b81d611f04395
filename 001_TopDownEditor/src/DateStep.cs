/*
 * Abstract base for one stage of a date. It stores the NPC's ID rather than the sim, the stage's
 * index in the owning DateSequence and the level the stage needs, while subclasses supply the
 * description, the per-update logic and the following rule. XmlInclude lists the subclasses so
 * that a DateStep-typed field can serialize as any of them.
 */
using System.Xml.Serialization;
using MonoProtoFramework;

namespace TopDownEditor
{
    [XmlInclude(typeof(CookMealDateStep))]
    [XmlInclude(typeof(VisitPlaceDateStep))]
    [XmlInclude(typeof(GoToShowDateStep))]
    [XmlInclude(typeof(GetGiftDateStep))]
    [XmlInclude(typeof(PlayMusicDateStep))]
    public abstract class DateStep
    {
        public bool Finished;
        public int NPCID;
        [XmlIgnore]
        private ScriptSim_NPC _npc;

        public int CurrentStepInDate { get; set; }

        public int NextStep
        {
            get
            {
                return CurrentStepInDate + 1;
            }
        }

        [XmlIgnore]
        public ScriptSim_NPC NPC
        {
            get
            {
                if (_npc == null)
                {
                    // Resolved from PermanentSimLookup on first use and then cached.
                    _npc = SimManager.PermanentSimLookup[NPCID] as ScriptSim_NPC;
                }

                return _npc;
            }
        }

        public int AssociatedLevel = -1;

        public DateStep() { }

        public DateStep(ScriptSim_NPC npc)
        {
            NPCID = npc.UniqueID;
        }

        public DateStep(ScriptSim_NPC npc, DateStep step) : this(npc)
        {
            // The index follows the previous step's index, or is 0 for the first step.
            CurrentStepInDate = step != null ? step.NextStep : 0;
        }

        internal abstract string GetShortDescription();

        internal abstract void Update();

        internal abstract bool ShouldFollow();

        protected bool IsInRightLevel()
        {
            // -1 matches any map.
            return AssociatedLevel == -1 || GameStatePlayGame.GetCurrentMapID() == AssociatedLevel;
        }

        internal virtual void Draw(BaseGame game)
        {
        }

        internal virtual void End()
        {
        }
    }
}
