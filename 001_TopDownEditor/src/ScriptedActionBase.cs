using MonoProtoFramework;
using Newtonsoft.Json;
using TopDownEditor;

namespace TopDownEditor
{
    /// <summary>
    /// Base class for a storyline action
    /// </summary>
    [Reflect]
    public abstract class ScriptedActionBase
    {
        /// <summary>
        /// Called by storyline at the correct time
        /// </summary>
        /// <param name="uid">Unique ID for event</param>
        public abstract void DoStuff(int uid);

        /// <summary>
        /// Returns string for saving
        /// </summary>
        /// <returns></returns>
        public abstract string GetSaveInfo();
        /// <summary>
        /// Return short description of action
        /// </summary>
        /// <returns></returns>
        public abstract string GetDetails();
    }
}
