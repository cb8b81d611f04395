/*
 * Keeps named numbers for a config and feeds them through the game's debug manager. On the first
 * Get of a name, a debug variable is registered, seeded from the stored value or else the default.
 * Every Get then reads the variable back and writes that into Values, so Values follows the last
 * value handed out.
 */
using System.Collections.Generic;
using MonoProtoFramework.Debug;

namespace MonoProtoFramework
{
    /// <summary>
    /// Named tuning values of one config file. Each Get registers the value as a debug variable
    /// (Alt+V edits it) and returns the variable's current value, which is also kept here so
    /// that saving the config stores it.
    /// </summary>
    public class ConfigSettings
    {
        /// <summary>
        /// Int, float and double settings are all held here as a double.
        /// </summary>
        public class ConfigValue
        {
            public string Name;
            public double Value;
        }

        public List<ConfigValue> Values = new List<ConfigValue>();

        private ConfigValue Find(string name)
        {
            // Gives the first entry with this name, or null if there is none; if a name appears
            // twice, only that first entry is read or updated.
            return Values.Find(v => v.Name == name);
        }

        private double Stored(string name, double defaultValue)
        {
            ConfigValue found = Find(name);
            return found != null ? found.Value : defaultValue;
        }

        private void Store(string name, double value)
        {
            ConfigValue found = Find(name);
            if (found == null)
                Values.Add(new ConfigValue { Name = name, Value = value });
            else
                found.Value = value;
        }

        public int GetInt(string name, int defaultValue, int min, int max, int interval)
        {
            // Only the first call for a name registers the variable, so a later default, range or
            // interval for the same name is ignored.
            if (!BaseGame.debugmanager.HasVariable(name))
                BaseGame.debugmanager.AddVariable(name, new IntVariable((int)Stored(name, defaultValue), min, max, interval, name + " {0}"));
            int value = BaseGame.debugmanager.SyncVariable(name, defaultValue);
            // Adds the name on its first Get, so a setting missing from the loaded file still ends
            // up in Values.
            Store(name, value);
            return value;
        }

        public double GetDouble(string name, double defaultValue, double min, double max, double interval, int rounding = 1)
        {
            if (!BaseGame.debugmanager.HasVariable(name))
                BaseGame.debugmanager.AddVariable(name, new DoubleVariable(Stored(name, defaultValue), min, max, interval, rounding, name + " {0}"));
            double value = BaseGame.debugmanager.SyncVariable(name, defaultValue);
            Store(name, value);
            return value;
        }

        public float GetFloat(string name, float defaultValue, float min, float max, float interval, int rounding = 1)
        {
            if (!BaseGame.debugmanager.HasVariable(name))
                BaseGame.debugmanager.AddVariable(name, new FloatVariable((float)Stored(name, defaultValue), min, max, interval, rounding, name + " {0}"));
            float value = BaseGame.debugmanager.SyncVariable(name, defaultValue);
            Store(name, value);
            return value;
        }
    }
}
