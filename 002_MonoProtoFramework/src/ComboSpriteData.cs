/*
 * Saves and loads a named list of ComboSprite objects as an indented XML file whose path is the
 * filename plus ".xml". Sprite positions are adjusted before writing, and sprite sizes are set up
 * after reading.
 */
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
	public class ComboSpriteData
	{
		public string filename = "";
		public List<ComboSprite> comboSprites = new List<ComboSprite> ();

		/// <summary>
		/// One static serializer is shared by Save and Load for both writing and reading.
		/// </summary>
		private static XmlSerializer deserializer = new XmlSerializer (typeof(ComboSpriteData)); // Specify the type here

		public ComboSpriteData ()
		{
		}

		public void Save()
		{
			foreach (ComboSprite comboSprite in comboSprites)
			{
				// This runs before serializing, so the file holds each sprite's adjusted
				// positions.
				comboSprite.AdjustToPositiveRelativePositions ();
			}
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(filename + ".xml", settings))
			{
				deserializer.Serialize (writer, this);
			}
		}

		public static ComboSpriteData Load(string filename)
		{
			// A missing file shows a red on-screen message and returns empty data that keeps the
			// filename, so a later Save creates the file.
			if (!File.Exists (filename + ".xml")) {
				BaseGame.AddTempText (new MovingText("Combo sprite file " + filename + " not found", new Vector2(500, 100), TextDirection.DOWN, 2, true, Color.Red, null));
				ComboSpriteData csd = new ComboSpriteData ();
				csd.filename = filename;
				return csd;
			} else {
				XmlReaderSettings settings = new XmlReaderSettings();
				using (XmlReader reader = XmlReader.Create(filename + ".xml", settings))
				{
					ComboSpriteData comboSpriteData = (ComboSpriteData)deserializer.Deserialize(reader);
					foreach (ComboSprite comboSprite in comboSpriteData.comboSprites)
					{
						// This runs on each deserialized sprite before the data is returned.
						comboSprite.SetupSizeOfSprites ();
					}
					return comboSpriteData;
				}
			}
		}
	}
}
