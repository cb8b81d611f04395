/*
 * Menu entry that edits a VariableBase. editingindex is -1 when idle. Right steps it through the
 * variable's components, from 0 up to ValuesToSet - 1, and left steps it back. While it is 0 or
 * more, up and down change that component instead of moving the menu highlight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.Debug
{
	public class MenuVariable : MenuItem
	{
		private VariableBase variable;

		private int editingindex = -1;


		public MenuVariable (string name, VariableBase var)
		{
			Name = name;
			variable = var;

		}

		internal override void InterpretLeft ()
		{
			if(editingindex > -1)
			{
				editingindex--;
			}
			if(editingindex == -1)
			{
				Editing = false;
			}
		}

		internal override void InterpretRight ()
		{
			// Stops at the last component, e.g. a Vector2Variable goes -1, 0, 1, and further right
			// presses stay at 1.
			if(editingindex < variable.ValuesToSet - 1)
			{
				editingindex ++;
			}
			if(editingindex > -1)
			{
				Editing = true;
			}
		}

		internal override void ValueDown ()
		{
			if(editingindex == -1)
				return;
			
			// Right Shift takes the small step and Right Control the large one. If both are held,
			// Shift wins.
			if(BaseGame.IsKeyDown(Keys.RightShift, false))
			{
				variable.DecSmall(editingindex);
			}
			else if(BaseGame.IsKeyDown(Keys.RightControl, false))
			{
				variable.DecLarge(editingindex);
			}
			else
			{
				variable.DecNormal(editingindex);
			}
		}

		internal override void ValueUp ()
		{
			if(editingindex == -1)
				return;
			
			if(BaseGame.IsKeyDown(Keys.RightShift, false))
			{
				variable.IncSmall(editingindex);
			}
			else if(BaseGame.IsKeyDown(Keys.RightControl, false))
			{
				variable.IncLarge(editingindex);
			}
			else
			{
				variable.IncNormal(editingindex);
			}
		}
			
		internal override void Draw(BaseGame game, int posx, int posy){
			base.Draw (game, posx, posy);
			Vector2 textposition = new Vector2(posx + 2,posy + 2);
			game.DrawString(variable.GetStringToDraw(), textposition, this.GetTextColor());
		}

		/// <summary>
		/// Returning true while editing keeps the enclosing MenuSection from moving its highlight.
		/// </summary>
		internal override bool InterpretUp()
		{
			if (editingindex == -1)
				return false;
			
			ValueUp();
			return true;
		}
			
		internal override bool InterpretDown()
		{
			if (editingindex == -1)
				return false;
			
			ValueDown();
			return true;
		}

	}
}
