/*
 * Describes one light as a value type that draws a sprite from the "Lights" sheet, either
 * stretched into a rectangle or placed at a position with rotation and scale, with its color
 * multiplied by a world darkness factor. The constructor used sets the draw mode, and Draw uses
 * that mode to pick the rectangle overload or the position/rotation/scale overload. All instances
 * share one static sprite and one static color table, so each Draw call sets the sprite frame, and
 * where needed the color, before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public struct LightSource
    {
        private enum DrawModes
        {
            Rect,
            Vector
        }

        public enum LightGroup
        {
            Exterior,
            Interior
        }

        public enum LightColors
        {
            Lamp,
            FireFly,
            BlueRuneGlow
        }

        /// <summary>
        /// Backed by the po field, and only the constructors set it.
        /// </summary>
        public LightGroup Group
        {
            get
            {
                return po;
            }
            private set
            {
                po = value;
            }
        }

        public enum Shapes
        {
            Circle,
            DownCone,
            CircleCentralGlow,
            Cone,
            Solid,
            DoorwayCone,
            Max
        }

        DrawModes mode;

        /// <summary>
        /// Filled once by the static constructor with a preset color for each LightColors value;
        /// LightSource itself never reads it.
        /// </summary>
        public static Dictionary<LightColors, Color> Colors;

        /// <summary>
        /// Shared by every light, so its frame and Color are left over from whichever light drew
        /// last; Draw sets the frame each time before drawing.
        /// </summary>
        static MonoProtoFramework.NewSprites.NewSprite sprite = new MonoProtoFramework.NewSprites.NewSprite();

        LightGroup po;

        Rectangle rect;

        Vector2 position;
        Color color;

        Shapes shape;
        /// <summary>
        /// Only the DownCone shape reads it, as the pixel height of the cone drawn downward from
        /// the rectangle's center.
        /// </summary>
        int coneHeight;


        Vector2 scale;
        float rotation;

        bool ignoreWorldDarkness;

        static LightSource()
        {
            Colors = new Dictionary<LightColors, Color>();

            Colors.Add(LightColors.Lamp, new Color(200, 160, 0));
            Colors.Add(LightColors.FireFly, new Color(180, 130, 0));
            Colors.Add(LightColors.BlueRuneGlow, Color.CornflowerBlue);
        }

        /// <summary>
        /// Rectangle mode: the sprite is stretched into rect. Position, scale and rotation are
        /// zeroed because this mode does not read them.
        /// </summary>
        public LightSource(Rectangle rect, Color color, Shapes shape, LightGroup group, int coneHeight = 0, bool ignoreWorldDarkness = false) : this()
        {
            this.rect = rect;
            rect.Inflate(rect.Width / 3, rect.Height / 3);
            this.color = color;
            this.shape = shape;
            this.coneHeight = coneHeight;
            this.Group = group;

            rotation = 0;
            scale = Vector2.Zero;

            mode = DrawModes.Rect;
            position = Vector2.Zero;

            this.ignoreWorldDarkness = ignoreWorldDarkness;

        }

        /// <summary>
        /// Vector mode: the sprite is drawn at position with the given rotation and scale, and rect
        /// is left empty.
        /// </summary>
        public LightSource(Vector2 position, float rotation, Vector2 scale, Color color, Shapes shape, LightGroup group, bool ignoreWorldDarkness = false) : this()
        {
            this.color = color;
            this.shape = shape;
            this.Group = group;

            coneHeight = 0;

            rect = Rectangle.Empty;


            this.position = position;

            this.scale = scale;
            this.rotation = rotation;

            mode = DrawModes.Vector;

            this.ignoreWorldDarkness = ignoreWorldDarkness;
        }


        /// <summary>
        /// worldDarkness scales the color channels. For example, at 0.5 the Lamp color (200, 160,
        /// 0) is drawn as (100, 80, 0), with alpha also halved because XNA's Color times float
        /// scales all four channels.
        /// </summary>
        public void Draw(float worldDarkness)
        {
            if (ignoreWorldDarkness)
                worldDarkness = 1; //hacky but lights are fully visible no matter the darkness

            Rectangle drawn;
            switch (shape)
            {
                case Shapes.Cone:
                case Shapes.Circle:
                case Shapes.Solid:
                case Shapes.DoorwayCone:
                    drawn = rect;

                    switch (shape)
                    {
                        case Shapes.Cone:
                            sprite.SetSprite("Lights", "Cone2", false);
                            break;
                        case Shapes.Circle:
                            sprite.SetSprite("Lights", "Circle", false);
                            break;
                        case Shapes.Solid:
                            sprite.SetSprite("Lights", "Solid", false);
                            break;
                        case Shapes.DoorwayCone:
                            sprite.SetSprite("Lights", "DoorwayCone", false);
                            break;
                    }

                    if (mode == DrawModes.Rect)
                    {
                        sprite.Color = color * worldDarkness;
                        sprite.Draw(null, drawn);
                        break;
                    }

                    // For Cone the rotation origin is the middle of the frame's top edge, so the
                    // sprite swings about that point. For the other three shapes it is the frame's
                    // center.
                    Vector2 rotCenter = shape == Shapes.Cone ? sprite.SpriteFrame.Frame.Size.ToVector2() * new Vector2(0.5f, 0) : (sprite.SpriteFrame.Frame.Size / new Point(2)).ToVector2();

                    sprite.Draw(position, color * worldDarkness, rotation, rotCenter, scale);
                    break;
                case Shapes.CircleCentralGlow:
                    // Draws the circle sprite in two passes. In vector mode both passes are
                    // identical: each is drawn at position with a zero origin.
                    for (int i = 0; i < 2; i++)
                    {
                        drawn = rect;

                        if (i == 0)
                        {
                            sprite.Color = color * worldDarkness;
                        }
                        else
                        {
                            sprite.Color = color * worldDarkness;
                            drawn.Inflate(-rect.Width, -rect.Height);
                        }

                        sprite.SetSprite("Lights", "Circle", false);

                        if (mode == DrawModes.Rect)
                        {
                            sprite.Draw(null, drawn);
                        }
                        else
                        {
                            sprite.Draw(position, color * worldDarkness, rotation, Vector2.Zero, scale);
                        }
                    }
                    break;
                case Shapes.DownCone:
                    drawn = rect;
                    // The cone is as wide as rect, starts at rect's vertical center and extends
                    // coneHeight downward. For rect (0,0,40,20) and coneHeight 30, it covers
                    // (0,10,40,30) and is drawn at 75% of the light's brightness.
                    var tempRect = new Rectangle(rect.Center.X - rect.Size.X / 2, rect.Center.Y, rect.Size.X, coneHeight);
                    sprite.Color = color * 0.75f * worldDarkness;
                    sprite.SetSprite("Lights", "Cone", false);
                    sprite.Draw(null, tempRect);


                    sprite.Color = color * worldDarkness;
                    // The circle gets half of rect's height and is moved down by a quarter of the
                    // original height plus half the cone height. With the numbers above, drawn
                    // becomes (0, 0+5+15, 40, 10), that is (0,20,40,10).
                    drawn.Height = drawn.Height / 2;
                    drawn.Y += drawn.Height / 2 + coneHeight / 2;
                    sprite.SetSprite("Lights", "Circle", false);
                    sprite.Draw(null, drawn);
                    break;
                default:
                    break;
            }
        }
    }
}
