/*
 * Binds one reflected field to a behaviour data object so the tree editor can read, write and show
 * it. Value reads and writes through reflection on Data, and ToString gives "Name: value".
 * GetFieldString swaps the raw value for a display name looked up from the attributes on the
 * field, and measures the wrapped result. Draw draws that text, adds an item or NPC sprite beside
 * it and moves the caller's position down.
 */
using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Reflection;

namespace TopDownEditor
{
    class BehaviourTreeEditorField
    {
        /// <summary>
        /// Wrap width used for both measuring and drawing the field text.
        /// </summary>
        public const int FIELD_MAX_LINE_WIDTH = 400;
        public FieldInfo FieldInfo;
        public TopDownEditor.AI.BaseBehaviourData Data;

        public string Name { get { return FieldInfo.Name; } }
        public object Value
        {
            get
            {
                // Reflection on Data; setting a value of an incompatible type makes
                // FieldInfo.SetValue throw.
                return FieldInfo.GetValue(Data);
            }
            set
            {
                FieldInfo.SetValue(Data, value);
            }
        }

        public BehaviourTreeEditorField(FieldInfo fieldInfo, TopDownEditor.AI.BaseBehaviourData data)
        {
            FieldInfo = fieldInfo;
            Data = data;
        }

        public override string ToString()
        {
            // A null value shows as empty, and a Point such as (3,4) shows as "Name: 3,4".
            string valueString = (Value == null) ? "" : Value.ToString();
            switch (Value)
            {
                case Point pointValue:
                    valueString = string.Format("{0},{1}", pointValue.X, pointValue.Y);
                    break;
            }

            return Name + ": " + valueString;
        }

        public Vector2 MeasureToString()
        {
            string text = ToString();
            return GlobalFonts.GUIFont.MeasureString(text);
        }

        public string GetFieldString(out Vector2 fieldStringSize)
        {
            string text = ToString();
            fieldStringSize = Vector2.Zero;

            // The first match in the order item, book, NPC or sim, level, letter, text decides the
            // text; an Exclude attribute keeps the plain ToString text. Casting with (int)Value
            // unboxes, so any but the text case throws if the field is not an int.
            var itemAttribute = UtilityFunctions.TryGetAttribute<ItemAttribute>(FieldInfo);
            bool isNPC = UtilityFunctions.TryGetAttribute<NPCAttribute>(FieldInfo) != null;
            bool isSim = UtilityFunctions.TryGetAttribute<AllSimsAttribute>(FieldInfo) != null;
            bool isLevel = UtilityFunctions.TryGetAttribute<LevelAttribute>(FieldInfo) != null;
            bool isLetter = UtilityFunctions.TryGetAttribute<LetterAttribute>(FieldInfo) != null;
            bool isBook = UtilityFunctions.TryGetAttribute<BookAttribute>(FieldInfo) != null;
            bool isExclude = UtilityFunctions.TryGetAttribute<ExcludeAttribute>(FieldInfo) != null;
            bool isText = UtilityFunctions.TryGetAttribute<TextAttribute>(FieldInfo) != null;

            if (!isExclude)
            {
                if (itemAttribute != null)
                {
                    text = LootManager.FullItemLookup[(int)Value].Name;
                }
                else if (isBook)
                {
                    text = BookManager.Books[(int)Value].Title;
                }
                else if (isNPC || isSim)
                {
                    text = SimManager.PermanentSimLookup[(int)Value].Name;
                }
                else if (isLevel)
                {
                    // A level id missing from the current overview shows "Select Level" rather
                    // than failing the lookup.
                    if (!GameStateGameModeEditor.currentOverview.MapLookup.ContainsKey((int)Value))
                    {
                        text = "Select Level";
                    }
                    else
                    {
                        text = GameStateGameModeEditor.currentOverview.MapLookup[(int)Value].LevelName;
                    }
                }
                else if (isLetter)
                {
                    text = ((PlayerLetterType)(int)Value).ToString();
                }
                else if (isText)
                {
                    string value;

                    // For these two node types the text key is the NPC's name followed by the
                    // value, e.g. "Bob" and "Greeting" give "BobGreeting"; with no NPC found it is
                    // the value alone.
                    if(Data is AI.SimSayLine.BehaviourData simSayData)
                    {
                        var npc = SimManager.TryGettingNPC(simSayData.SimID);
                        string firstPart = (npc != null) ? npc.Name + Value : (Value?.ToString() ?? "");
                        value = firstPart;
                    }
                    else if(Data is AI.SimJustTalked.BehaviourData talkedData)
                    {
                        var npc = SimManager.TryGettingNPC(talkedData.SimID);
                        string firstPart = (npc != null) ? npc.Name + Value : (Value?.ToString() ?? "");
                        value = firstPart;
                    }
                    else
                    {
                        value = (string)Value;
                    }

                    //If new format text doesn't exist, use the old format.
                    if (!TextManager.DoesTextExist(value))
                    {
                        //Old format, text should just be the name.
                        value = (string)Value;
                    }

                    // The text is replaced with the group's first entry only when a key exists;
                    // otherwise the "Name: value" string stays.
                    if (TextManager.DoesTextExist(value))
                    {
                        text = TextManager.GiveMeSpecificTextFromGroup(value, 0);
                    }
                }
            }

            // Each axis keeps the larger of the cursor-based size, plus one line height, and the
            // measured size of the wrapped text.
            BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, text, FIELD_MAX_LINE_WIDTH, out fieldStringSize);
            fieldStringSize.Y += GlobalFonts.GUIFont.MeasureString(" ").Y; //Add in a bit of compensation for WrapTextAndGetCursorPos

            Vector2 wrapSize = GlobalFonts.GUIFont.MeasureString(BaseGame.WrapText(GlobalFonts.GUIFont, text, FIELD_MAX_LINE_WIDTH));
            if (fieldStringSize.X < wrapSize.X)
            {
                fieldStringSize.X = wrapSize.X;
            }
            if (fieldStringSize.Y < wrapSize.Y)
            {
                fieldStringSize.Y = wrapSize.Y;
            }

            return text;
        }

        internal void Draw(BaseGame game, ref Point position)
        {
            var itemAttribute = UtilityFunctions.TryGetAttribute<ItemAttribute>(FieldInfo);
            bool isNPC = UtilityFunctions.TryGetAttribute<NPCAttribute>(FieldInfo) != null;

            string text = GetFieldString(out var fieldStringSize);

            game.DrawStyledString(text, position.ToVector2(), TextStyleEnum.ShadowText, TextAlignment.RightAlignedMulti, null, FIELD_MAX_LINE_WIDTH, 0.7f);

            if(itemAttribute != null)
            {
                // The sprite sits 10 to the right of the text; the NPC drawing is lifted 64
                // instead of 5.
                LootManager.FullItemLookup[(int)Value].DrawInventorySprite(game, new Point(position.X + (int)fieldStringSize.X + 10, position.Y - 5));
            }
            else if(isNPC)
            {
                SimManager.PermanentSimLookup[(int)Value].AnimComp.EditorDraw(game, new Point(position.X + (int)fieldStringSize.X + 10, position.Y - 64));
            }

            // Moves the caller's position below this field with a 15 gap, so fields can be drawn
            // one after another.
            position.Y += (int)fieldStringSize.Y + 15;
        }
    }
}
