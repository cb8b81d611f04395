/*
 * An RGBA colour picker made of four sliders, one per channel, each bound to an IntVariable
 * ranging from 0 to 255 in steps of 1. Any slider's ValueChanged is forwarded to ChangedColor.
 * GetColor builds the colour from the four variables, and SetColor writes a colour into them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;
using System;
namespace MonoProtoFramework.GUI {
	public class GUIControlColor : GUIControlBase {
		private static int SLIDER_GAP = 30;
		private GUIControlSlider RedSlider;
		private GUIControlSlider BlueSlider;
		private GUIControlSlider GreenSlider;
		private GUIControlSlider AlphaSlider;

		private IntVariable redVariable;
		private IntVariable blueVariable;
		private IntVariable greenVariable;
		private IntVariable alphaVariable;

		public Action ChangedColor;

		public GUIControlColor(Rectangle area, string text) {
			// Without SetColor, the picker starts at opaque pure green.
			redVariable = new IntVariable(0, 0, 255, 1, "R {0}");
			blueVariable = new IntVariable(0, 0, 255, 1, "B {0}");
			greenVariable = new IntVariable(255, 0, 255, 1, "G {0}");
			alphaVariable = new IntVariable(255, 0, 255, 1, "A {0}");

			// The sliders are 6 pixels tall and stacked 30 pixels apart in the order red, blue,
			// green, alpha; UpdateLocation repeats this layout.
			RedSlider = new GUIControlSlider(new Rectangle(area.X, area.Y, area.Width, 6), 15, "Red", redVariable, false);
			BlueSlider = new GUIControlSlider(new Rectangle(area.X, area.Y + SLIDER_GAP, area.Width, 6), 15, "Blue", blueVariable, false);
			GreenSlider = new GUIControlSlider(new Rectangle(area.X, area.Y + (SLIDER_GAP * 2), area.Width, 6), 15, "Green", greenVariable, false);
			AlphaSlider = new GUIControlSlider(new Rectangle(area.X, area.Y + (SLIDER_GAP * 3), area.Width, 6), 15, "Alpha", alphaVariable, false);

			RedSlider.ValueChanged += ValueChanged;
			BlueSlider.ValueChanged += ValueChanged;
			GreenSlider.ValueChanged += ValueChanged;
			AlphaSlider.ValueChanged += ValueChanged;
		}

		/// <summary>
		/// A picker starting at the given colour.
		/// </summary>
		public GUIControlColor(Rectangle area, string text, Color color) : this(area, text) {
			SetColor(color);
		}

		public void SetColor(Color color) {
			redVariable.Value = color.R;
			blueVariable.Value = color.B;
			greenVariable.Value = color.G;
			alphaVariable.Value = color.A;

			RedSlider.SetVariable(redVariable);
			BlueSlider.SetVariable(blueVariable);
			GreenSlider.SetVariable(greenVariable);
			AlphaSlider.SetVariable(alphaVariable);
		}

		/// <summary>
		/// All four sliders share this handler. The event carries no colour itself, so the new
		/// value has to be read through GetColor.
		/// </summary>
		public void ValueChanged() {
			if (ChangedColor != null) {
				ChangedColor();
			}
		}

		public Color GetColor() {
			// The fields are kept in R, B, G order, but Color takes red, green, blue, alpha, so
			// the arguments are reordered here.
			return new Color(redVariable.Value, greenVariable.Value, blueVariable.Value, alphaVariable.Value);			
		}

		public override void Update() {
			RedSlider.Update();
			BlueSlider.Update();
			GreenSlider.Update();
			AlphaSlider.Update();
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			RedSlider.Draw(game);
			BlueSlider.Draw(game);
			GreenSlider.Draw(game);
			AlphaSlider.Draw(game);
		}

		public override void UpdateLocation(int x, int y) {
			RedSlider.UpdateLocation(x, y);
			BlueSlider.UpdateLocation(x, y + SLIDER_GAP);
			GreenSlider.UpdateLocation(x, y + (SLIDER_GAP * 2));
			AlphaSlider.UpdateLocation(x, y + (SLIDER_GAP * 3));
		}

		public override int GetHeight() {
			// Four slider rows of 30 pixels give 120.
			return SLIDER_GAP * 4;
		}
	}
}
