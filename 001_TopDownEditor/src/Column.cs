/*
 * Holds one table column's settings: a type, a name that falls back to the type's text with
 * underscores turned into spaces, a pixel width and a tooltip.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    class Column
    {
        public ColumnType type;
        private string name;
        public int Width = 160;
        public string Tooltip = "";
        public Column()
        {

        }

        public Column(string name)
        {
            this.name = name;
            // Names up to 150 pixels wide keep the 160 default; wider names get their width plus a
            // 10-pixel margin.
            Width = System.Math.Max(MonoProtoFramework.BaseGame.GetStringWidth(name) + 10, 160);
        }

        public string Name {
            get {
                if (name == null)
                {
                    name = type.ToString().Replace("_", " ");
                }
                   
                return name;
            }
            set {
                name = value;
            }
        }
    }
}
