/*
 * Holds per-player buff flags and stat bonuses that buff effects switch on and off. It also draws
 * a debug panel listing every public field with its current value. DrawDebug reads the fields by
 * reflection, so a new public field appears in the panel with no other change.
 */
namespace TopDownEditor
{
    using MonoProtoFramework;
    using MonoProtoFramework.GUI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Reflection;

    public class BuffVariables
    {
        public bool LongerThrow;

        public bool NightVision;
        public bool TreeShakeSparkle;

        public bool SlowDay;

        public int BonusVirility;
        public int BonusIntelligence;
        public int BonusStrength;
        public int BonusToughness;
        public int BonusStamina;
        public int BonusBarter;
        public int BonusCharm;
        public int BonusAccuracy;
        public int BonusConstitution;
        public int BonusSpeed;





        /// <summary>
        /// Starts at 5. DigSpotEffect lowers it to 3 while active and sets it back to 5.
        /// </summary>
        public int BrassDigSpotChance = 5;

        internal void DrawDebug(BaseGame game)
        {
            Type t = typeof(BuffVariables);
            // The box height grows 30 pixels per field plus 40. With the 15 fields here that is
            // 490.
            UI_TileBox tb = new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth - 200, 50, 195, t.GetFields().Length * 30 + 40),
                GameStatePlayGame.ChatTileBoxSource);
            tb.Draw(game);
            Vector2 stringpos = new Vector2(BaseGame.GameWindowWidth - 190, 60);
            game.DrawStyledString("Buff info", stringpos, TextStyleEnum.DIALGUEBOLD,
                GUI.TextAlignment.LEFT);
            stringpos.Y += 25;

            // Each row draws the field name left-aligned and its value right-aligned near the
            // window edge, 15 pixels below the previous row.
            foreach (FieldInfo fi in t.GetFields())
            {
                game.DrawStyledString(fi.Name,
                    stringpos, TextStyleEnum.DIALGUESMALL,
                                           GUI.TextAlignment.LEFT, GlobalFonts.GUIFontSmall);
                game.DrawStyledString(fi.GetValue(this).ToString(),
                                            new Vector2(BaseGame.GameWindowWidth - 20, stringpos.Y), TextStyleEnum.DIALGUESMALL,
                                           GUI.TextAlignment.RIGHT, GlobalFonts.GUIFontSmall);

                stringpos.Y += 15;
            }
        }
    }
}
