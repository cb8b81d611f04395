using MonoProtoFramework;

namespace TopDownEditor
{
    [Reflect]
    /// <summary>
    /// Allows a level change to only happen if certain actions pass their tests
    /// </summary>
    public abstract class ScriptedConditionBase
    {
        /// <summary>
        /// This is a pure test. Any side effects belong in actions.
        /// </summary>
        public abstract bool IsConditionMet();
        public abstract string GetDetails();
        internal abstract string GetSaveInfo();
        /// <summary>
        /// An empty string means there is no error.
        /// </summary>
        public virtual string GetError()
        {
            return "";
        }
    }
}
