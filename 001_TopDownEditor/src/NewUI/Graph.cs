/*
 * Plots a series of labelled integer values, some of which may be missing, as a dotted brown line
 * inside a frame. The constructor builds the frame and the min/max labels once. SetData can be
 * called again and again: it hides what the last call drew, then reuses or grows pools of key
 * labels and dot sprites. GetGraphY depends on the min and max that SetData computes first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI {
	/// <summary>
	/// Only supports information starting at 0 or above
	/// </summary>
	class Graph : UIElementBase {

		private UILabel label;
		private List<UILabel> bottomLabels;
		private List<UISprite> dots;
		private UILabel topLeftLabel, bottomLeftLabel;

		private Color brown = new Color(105, 72, 33);
		private int min, max;
		/// <summary>
		/// Margins in pixels. The bottom margin leaves room for key labels under the plot.
		/// </summary>
		private int bottomOffset = 40;
		private int topOffset = 16;
		private int sideOffset = 24;

		public Graph(UIElementBase parent, Rectangle rect) : base(parent, rect, false) {
			label = new UILabel(this, "Label").Align( Aligns.BottomMiddle ) as UILabel;
			bottomLabels = new List<UILabel>();
			dots = new List<UISprite>( 256 );

			topLeftLabel = new UILabel(this, "",new Point(0, 8), UILabel.TextHAlignments.Right);
			bottomLeftLabel = new UILabel(this, "", new Point(0, -bottomOffset + 8), UILabel.TextHAlignments.Left).Align( Aligns.BottomLeft ) as UILabel;

			UISprite leftBorder = new UISprite(this, "Pixel", "Pixel", new Point(sideOffset, topOffset));
			leftBorder.SetColor( brown );
			leftBorder.SetHeight( Offset.Height - bottomOffset - topOffset );
			UISprite bottomBorder = new UISprite( this, "Pixel", "Pixel", new Point( sideOffset, -bottomOffset + 1 ) ).Align( Aligns.BottomLeft ) as UISprite;
			bottomBorder.SetColor( brown );
			bottomBorder.SetWidth( Offset.Width - sideOffset * 2 );
		}

		public void SetData( string label, List<KeyValuePair<string, int?>> data ) {
			this.label.SetText( label );


			foreach ( UILabel bottomLabel in bottomLabels ) {
				bottomLabel.Visible = false;
			}
			foreach ( UISprite dot in dots ) {
				dot.Visible = false;
			}

			// max starts at 0 rather than int.MinValue, so the top of the scale never falls below
			// 0. If no value is present, min stays int.MaxValue.
			max = 0;
			min = int.MaxValue;
			foreach ( var pair in data ) {
				if ( pair.Value.HasValue ) {
					min = Math.Min( min, pair.Value.Value );
					max = Math.Max( max, pair.Value.Value );
				}
			}

			topLeftLabel.SetText( StringCache.Get( max ) );
			bottomLeftLabel.SetText( StringCache.Get( min ) );
			// Subtracting each label's rendered width from sideOffset right-aligns the value
			// labels against the left border.
			topLeftLabel.Offset.X = sideOffset - topLeftLabel.RenderedWidth;
			bottomLeftLabel.Offset.X = sideOffset - bottomLeftLabel.RenderedWidth;



			Vector2 last = Vector2.Zero;
			Vector2 firstPoint = Vector2.Zero;
			int dotCount = 0;
			bool firstSet = false;
			bool middleSet = false;
			for ( int i = 0; i < data.Count; i++ ) {
				var pair = data[i];
				if ( i >= bottomLabels.Count ) {
					bottomLabels.Add( new UILabel( this, "", new Point( 0, -16 ), UILabel.TextHAlignments.Center ).Align( Aligns.BottomMiddle ) as UILabel );
				}

				int x = sideOffset;
				// Spreads points evenly between the side margins, multiplying before dividing so
				// there is only one rounding. With width 200 and 5 entries the span is 152, giving
				// x = 24, 62, 100, 138, 176. A single entry divides by 1 and lands at sideOffset.
				x += i * (Offset.Width - sideOffset * 2) / Math.Max( 1, data.Count - 1 );

				// The labels are aligned bottom-middle, so their X is measured from the center.
				bottomLabels[i].Offset.X = x - Offset.Width / 2;
				// Only the first key, the middle key (when there are more than 5 entries, e.g.
				// index 3 of 7) and the last key are shown. The rest stay hidden from the reset
				// above.
				if ( i == 0 ) {
					bottomLabels[i].SetText( pair.Key );
					bottomLabels[i].Visible = true;
				}
				if ( !middleSet && data.Count > 5 && i == data.Count / 2 ) {
					bottomLabels[i].SetText( pair.Key );
					bottomLabels[i].TextHAlignment = UILabel.TextHAlignments.Center;
					bottomLabels[i].Align( Aligns.BottomMiddle );
					bottomLabels[i].Visible = true;

					middleSet = true;
				}
				if ( data.Count > 1 && i == data.Count - 1 ) {
					bottomLabels[i].SetText( pair.Key );
					bottomLabels[i].Visible = true;
				}

				// Missing values get no dot. The line runs straight from the previous present
				// value to the next one.
				if ( pair.Value.HasValue ) {
					last = new Vector2( x, GetGraphY( pair.Value.Value ) );
					if ( firstSet ) {
						Vector2 from = firstPoint;
						// Steps of 0.99 px leave no pixel gaps, and the walk stops within 0.5 px
						// of the target.
						while ( Vector2.Distance( last, from ) > 0.5f ) {
							from += VectorMath.Move( VectorMath.AngleBetween( from, last ), 0.99f );
							if ( dotCount >= dots.Count ) {
								dots.Add( new UISprite( this, "Pixel", "DoublePixel" ) { LockCustomColor = brown } );
							}
							dots[dotCount].Offset.Location = from.ToPoint();
							dots[dotCount].Visible = true;

							dotCount++;
						}
					}
					firstSet = true;
					firstPoint = last;
				}
			}
		}

		private int GetGraphY( int dataValue ) {
			float part = max == min ? 0f : (float) (dataValue - min) / (float) (max - min);

			int graphHeight = Offset.Height - bottomOffset;

			// With height 120, graphHeight is 80, so min sits at y 80 and max at y 16. When max
			// equals min, every point sits on the bottom line.
			return graphHeight - (int) (part * (graphHeight - topOffset));
		}
	}
}
