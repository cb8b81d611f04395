using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using MonoProtoFramework;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor
{
    /// <summary>
    /// The apothecary properties of a crafting item: the colour it gives a potion, the powder it
    /// grinds to, and how much it heats (or cools) a mix.
    /// </summary>
    public class ItemProperties
    {
        public const int MAX_TEMPERATURE_RANGE = 3;

        public int UID;
        /// <summary>
        /// A PotionIngredient.PotionColors value.
        /// </summary>
        public int potionColor = (int)PotionIngredient.PotionColors.None;
        /// <summary>
        /// A PowderMaterial value.
        /// </summary>
        public int PowderMaterial;
        public int TemperatureChange;
    }

    /// <summary>
    /// Every item's ItemProperties by item ID, read from Data\ItemProperties.xml when first used
    /// and written back by the item properties editor.
    /// </summary>
    public static class ItemPropertyManager
    {
        private const string Filename = "ItemProperties.xml";
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<ItemProperties>));

        public static Dictionary<int, ItemProperties> allItemPropertyMapping = new Dictionary<int, ItemProperties>();

        static ItemPropertyManager()
        {
            string path = Path.Combine(BaseGame.DataPath, Filename);
            if (File.Exists(path))
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    foreach (ItemProperties properties in (List<ItemProperties>)serializer.Deserialize(reader))
                    {
                        allItemPropertyMapping[properties.UID] = properties;
                    }
                }
            }
        }

        public static void SaveAllItemPropertyMappings()
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(BaseGame.DataPath, Filename)))
            {
                serializer.Serialize(writer, new List<ItemProperties>(allItemPropertyMapping.Values));
            }
        }

        public static PotionIngredient.PotionColors GetPotionColour(int itemID)
        {
            return allItemPropertyMapping.TryGetValue(itemID, out ItemProperties properties) ? (PotionIngredient.PotionColors)properties.potionColor : PotionIngredient.PotionColors.None;
        }

        public static PowderMaterial GetPowderMaterial(int itemID)
        {
            return allItemPropertyMapping.TryGetValue(itemID, out ItemProperties properties) ? (PowderMaterial)properties.PowderMaterial : default(PowderMaterial);
        }

        public static int GetTemperatureChange(int itemID)
        {
            return allItemPropertyMapping.TryGetValue(itemID, out ItemProperties properties) ? properties.TemperatureChange : 0;
        }
    }
}
