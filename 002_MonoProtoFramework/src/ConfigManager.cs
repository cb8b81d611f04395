/*
 * Stores one ConfigSettings object as an indented XML file named after a config name in
 * BaseGame.DataPath, using one XmlSerializer shared by all instances. LoadConfig fills
 * currentSettings and falls back to a default object when the file is absent. SaveConfig writes
 * currentSettings back to disk and shows a banner.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace MonoProtoFramework
{
    public class ConfigManager
    {
        public ConfigSettings currentSettings;
        static XmlSerializer deserializer = new XmlSerializer(typeof(ConfigSettings));

        public void SaveConfig(string name)
        {

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(GetFilePath(name), settings))
            {
                deserializer.Serialize(writer, currentSettings, null);
            }
            BaseGame.AddBanner("Config " + name + " is saved");
        }

        string GetFilePath(string name)
        {
            return Path.Combine(BaseGame.DataPath, name + ".xml");
        }

        public void LoadConfig(string name) {
            // A missing file is not an error: the caller gets new defaults, and the next
            // SaveConfig creates the file.
            if (!File.Exists(GetFilePath(name))) {
                currentSettings = new ConfigSettings();
                return;
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            using(XmlReader reader = XmlReader.Create(GetFilePath(name), settings)) {
                currentSettings = (ConfigSettings)deserializer.Deserialize(reader, (string)null);
            }
        }
    }
}
