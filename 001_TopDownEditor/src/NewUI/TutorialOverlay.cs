/*
 * Builds a tutorial overlay of localized control labels, each pairing text with one or more input
 * icons. Create uses the given root or makes a new one, and the constructor flags that root as a
 * tutorial overlay that leaves lower roots undimmed. The AddControlLabel overloads place
 * ControlLabel children at given offsets. Each ControlLabel shows one icon at a time and resizes
 * and recenters itself every update. When the visible icon reports Finished, the label switches to
 * the next icon, wrapping to the first. Pressing Back or Escape closes the root.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static TopDownEditor.Combat.Input;

namespace TopDownEditor.NewUI
{
    internal class TutorialOverlay : UIElementBase
    {
        public class ControlLabel : UIElementBase
        {
            /// <summary>
            /// The element starts with zero size because Update sets its width each frame. A null
            /// or empty key gives an empty label instead of a TextManager lookup. This constructor
            /// places the label at x 0, while the other two place it at x 4.
            /// </summary>
            public ControlLabel( UIElementBase parent, Point offset, string key, UIManagerBase.Actions action, InputIcon.Alts alt, InputIcon.MouseMotions mouse ) : base( parent, new Rectangle( offset, Point.Zero ), selectable: false )
            {
                label = new UILabel( this, key?.Length > 0 ? TextManager.Get( key ) : "", new Point( 0, 0 ), UILabel.TextHAlignments.Right).Align( Aligns.Right ) as UILabel;
                AddIcon( action, alt, mouse );
            }
            public ControlLabel( UIElementBase parent, Point offset, string key, CombatActions action, InputIcon.Alts alt, InputIcon.MouseMotions mouse ) : base( parent, new Rectangle( offset, Point.Zero ), selectable: false )
            {
                label = new UILabel( this, key?.Length > 0 ? TextManager.Get( key ) : "", new Point( 4, 0 ), UILabel.TextHAlignments.Right).Align( Aligns.Right ) as UILabel;
                AddIcon( action, alt, mouse );
            }
            public ControlLabel( UIElementBase parent, Point offset, string key, InputIcon.Alts alt, InputIcon.MouseMotions mouse ) : base( parent, new Rectangle( offset, Point.Zero ), selectable: false )
            {
                label = new UILabel( this, key?.Length > 0 ? TextManager.Get( key ) : "", new Point( 4, 0 ), UILabel.TextHAlignments.Right).Align( Aligns.Right ) as UILabel;
                AddIcon( alt, mouse );
            }

            /// <summary>
            /// Only icons[currentIcon] is shown, but the width reserves room for the widest icon,
            /// so the label stays put as icons change. For example, a label 60 wide with icons 20
            /// and 30 wide at originalOffset.X 200 gives width 90 and X 155, centred on 200. This
            /// relies on icons holding at least one entry, which each constructor provides.
            /// </summary>
            protected override void Update()
            {
                int iconOffset = 0;
                for ( int i = 0; i < icons.Count; i++ )
                {
                    icons[ i ].Visible = i == currentIcon;
                    iconOffset = System.Math.Max( iconOffset, icons[ i ].Offset.Width );
                }
                Offset.Width = label.RenderedWidth + iconOffset;
                Offset.X = originalOffset.X - Offset.Width / 2;

                if ( icons[ currentIcon ].Finished )
                {
                    NextIcon();
                }
            }

            /// <summary>
            /// The list is created on first use. Each AddIcon returns this so calls can be chained.
            /// Icons added this way are alternatives shown one after another, not together.
            /// </summary>
            public ControlLabel AddIcon( UIManagerBase.Actions action, InputIcon.Alts alt, InputIcon.MouseMotions mouse )
            {
                if ( icons == null )
                {
                    icons = new List<InputIcon>();
                }
                icons.Add( new InputIcon( this, action, alt, mouse, new Point( 0, -2 ) ).Align( Aligns.Left ) as InputIcon );
                return this;
            }

            public ControlLabel AddIcon( CombatActions action, InputIcon.Alts alt, InputIcon.MouseMotions mouse )
            {
                if ( icons == null )
                {
                    icons = new List<InputIcon>();
                }
                icons.Add( new InputIcon( this, action, alt, mouse, new Point( 0, -2 ) ).Align( Aligns.Left ) as InputIcon );
                return this;
            }

            public ControlLabel AddIcon( InputIcon.Alts alt, InputIcon.MouseMotions mouse )
            {
                if ( icons == null )
                {
                    icons = new List<InputIcon>();
                }
                icons.Add( new InputIcon( this, alt, mouse, new Point( 0, -2 ) ).Align( Aligns.Left ) as InputIcon );
                return this;
            }

            public ControlLabel AddIcon( Buttons button, InputIcon.MouseMotions mouse )
            {
                if ( icons == null )
                {
                    icons = new List<InputIcon>();
                }
                icons.Add( new InputIcon( this, button, mouse, new Point( 0, -2 ) ).Align( Aligns.Left ) as InputIcon );
                return this;
            }

            /// <summary>
            /// The new icon is parented to the most recently added icon and aligned to its right,
            /// so it appears beside that icon instead of joining the cycle. It needs at least one
            /// icon to exist already.
            /// </summary>
            public ControlLabel AddSimultaneousIcon( InputIcon.Alts alt )
            {
                new InputIcon( icons.Last(), alt, InputIcon.MouseMotions.None, new Point( 0, 0 ) ).Align( Aligns.Right );
                return this;
            }
            /// <summary>
            /// Resolves the UI action to its mapped button through the manager, then attaches that
            /// button icon in the same way as the Alts overload.
            /// </summary>
            public ControlLabel AddSimultaneousIcon( UIManagerBase.Actions lookup )
            {
                Buttons lookupButton = UIManagerBase.Instance.ButtonMapping( lookup );
                new InputIcon( icons.Last(), lookupButton, InputIcon.MouseMotions.None, new Point( 0, 0 ) ).Align( Aligns.Right );
                return this;
            }

            /// <summary>
            /// The index wraps to 0 past the last icon; with a single icon it restarts that same
            /// icon. Restart is called on the icon about to be shown.
            /// </summary>
            private void NextIcon()
            {
                currentIcon++;
                if ( currentIcon >= icons.Count )
                {
                    currentIcon = 0;
                }
                icons[ currentIcon ].Restart();
            }

            /// <summary>
            /// Stays null until the first AddIcon call.
            /// </summary>
            private List<InputIcon> icons = null;
            private UILabel label = null;
            private int currentIcon = 0;
        }

        /// <summary>
        /// Sets these flags on the root that contains this overlay.
        /// </summary>
        public TutorialOverlay( UIElementBase parent ) : base( parent, selectable: false )
        {
            Root.TutorialOverlay = true;
            Root.DimLowerRoots = false;
        }
        protected override void Update()
        {
            if ( ActionDownOnly( UIManagerBase.Actions.Back ) || ActionDownOnly( UIManagerBase.Actions.Escape ) )
            {
                Manager.RequestCloseRoot();
            }
        }

        /// <summary>
        /// A call with exactly three arguments binds to this overload rather than the next one,
        /// because C# prefers the candidate that needs no default parameters. Both overloads
        /// produce the same label.
        /// </summary>
        public ControlLabel AddControlLabel( Point offset, string key, UIManagerBase.Actions action )
        {
            return new ControlLabel( this, offset, key, action, InputIcon.Alts.None, InputIcon.MouseMotions.None );
        }

        public ControlLabel AddControlLabel( Point offset, string key, UIManagerBase.Actions action, InputIcon.Alts alt = InputIcon.Alts.None, InputIcon.MouseMotions mouse = InputIcon.MouseMotions.None )
        {
            return new ControlLabel( this, offset, key, action, alt, mouse );
        }

        public ControlLabel AddControlLabel( Point offset, string key, CombatActions action, InputIcon.Alts alt = InputIcon.Alts.None, InputIcon.MouseMotions mouse = InputIcon.MouseMotions.None )
        {
            return new ControlLabel( this, offset, key, action, alt, mouse );
        }

        public ControlLabel AddControlLabel( Point offset, string key, InputIcon.Alts alt, InputIcon.MouseMotions mouse = InputIcon.MouseMotions.None )
        {
            return new ControlLabel( this, offset, key, alt, mouse );
        }

        /// <summary>
        /// Lets a mouse motion be given without an alt.
        /// </summary>
        public ControlLabel AddControlLabel( Point offset, string key, UIManagerBase.Actions action, InputIcon.MouseMotions mouse = InputIcon.MouseMotions.None )
        {
            return new ControlLabel( this, offset, key, action, InputIcon.Alts.None, mouse );
        }


        /// <summary>
        /// With no root given, a fresh root comes from AddNewRoot; the overlay attaches to
        /// whichever root is used.
        /// </summary>
        public static TutorialOverlay Create( UIRoot root = null )
        {
            TutorialOverlay inst = new TutorialOverlay( root != null ? root : UIManagerBase.Instance.AddNewRoot( false, true, true ) );
            return inst;
        }
    }
}
