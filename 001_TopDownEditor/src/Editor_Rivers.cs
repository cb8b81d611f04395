/*
 * Editor mode for placing and reshaping water polygons kept in three lists: rivers, lakes and
 * waterfalls. The lists are shared with the caller, so additions and removals here change the
 * caller's data. Each frame, Update either runs selection (hover highlight, click to open, key
 * shortcuts) or, when a polygon is open, waits for Enter to close it or Delete to remove it. Every
 * polygon is then updated, and CanEdit is called when its Update reports true.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor {
	class Editor_Rivers : EditorMode {
		
		List<Polygon> rivers;
		List<Polygon> lakes;
		List<Polygon> waterfalls;
		/// <summary>
		/// Null means selection mode; otherwise it holds the open polygon, which may come from any
		/// of the three lists.
		/// </summary>
		Polygon editRiver;
		
		public Editor_Rivers(List<Polygon> rivers, List<Polygon> lakes, List<Polygon> waterfalls) {
			this.rivers = rivers;
			this.lakes = lakes;
			this.waterfalls = waterfalls;
			
			IsMainViewVisible = true;
			ShowObjectHighlight = false;
		}
		
		public override void Update() {
			if(editRiver == null)
				UpdateSelect();
			else
				UpdateMask();
			
			foreach(Polygon mask in rivers)
				if(mask.Update(GameStateGameModeEditor.ReadOnlyMode, true))
					GameStateGameModeEditor.CanEdit();
			foreach(Polygon mask in lakes)
				if(mask.Update(GameStateGameModeEditor.ReadOnlyMode, true))
					GameStateGameModeEditor.CanEdit();
			foreach(Polygon mask in waterfalls)
				if(mask.Update(GameStateGameModeEditor.ReadOnlyMode, true))
					GameStateGameModeEditor.CanEdit();
				
			BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);
			ExitModeCheck();
		}
		
		public enum MaskFilter {
			All,
			OnScreen,
			NearScreen,
		}
		
		void UpdateSelect() {
			
			// Index 0 is rivers, 1 is lakes and 2 is waterfalls; the same index picks each list's
			// resting colour below.
			for(int i = 0; i < 3; i++) {
				List<Polygon> list = i == 2 ? waterfalls : i == 0 ? rivers : lakes;
				
				foreach(var mask in list) {
					if(mask.PointInside(BaseGame.MouseRelativePosition.Location.ToVector2(), true)) {
						if(BaseGame.mouseInput.MouseLeftButtonJustPressed) {
							OpenMask(mask);
							// Returning here skips the remaining polygons and the creation keys
							// for this frame.
							return;
						}
						else
							mask.Color = Color.Lime;
					}
					else
                		mask.Color = i == 1 ? Color.CornflowerBlue : i == 0 ? Color.Yellow : Color.White;
				}
			}

			if(BaseGame.IsKeyJustDown_Old(Keys.F))
				NewWaterfall();
			
            if(BaseGame.IsKeyJustDown_Old(Keys.L))
            	NewLake();
            
            if(BaseGame.IsKeyJustDown_Old(Keys.OemPlus))
            	NewRiver();
            
        }
        
		void NewRiver() {
            // The new shape is centred on the camera; a midpoint of (100,200) gives the rectangle
            // (84,184,32,32).
            Point point = BaseGame.camera.MidPoint.ToPoint();
			Polygon river = new Polygon(new Rectangle(point.X-16, point.Y-16, 32, 32), 
				0, true, true, false);
			river.Color = Color.Yellow;
			rivers.Add(river);
			OpenMask(river);
		}
		
		void NewLake() {
            Point point = BaseGame.camera.MidPoint.ToPoint();
			 Polygon lake = new Polygon(new Rectangle(point.X-32, point.Y-32, 64, 64), 
				0, false, false, false);
			// Once selection mode resumes, UpdateSelect recolours an unhovered lake to
			// CornflowerBlue.
			lake.Color = Color.Cyan;
			lakes.Add(lake);
			OpenMask(lake);
		}
		
		void NewWaterfall() {
            Point point = BaseGame.camera.MidPoint.ToPoint();
			 Polygon waterfall = new Polygon(new Rectangle(point.X-32, point.Y-32, 64, 96), 
				0, false, false, false);
			waterfall.Color = Color.White;
			waterfalls.Add(waterfall);
			OpenMask(waterfall);
		}
		
		void UpdateMask() {
			if(BaseGame.IsKeyJustDown_Old(Keys.Enter)) {
				CloseMask();
				return;
			}
			
			if(BaseGame.IsKeyJustDown_Old(Keys.Delete)) {
				// The polygon sits in only one list, so removing it from the other two has no
				// effect.
				rivers.Remove(editRiver);
				lakes.Remove(editRiver);
				waterfalls.Remove(editRiver);
				CloseMask();
			}
		}
		
		void OpenMask(Polygon mask) {
			// Snapping to an 8-unit grid happens before editing starts.
			mask.SnapTo(8);
			mask.Color = Color.Fuchsia;
			mask.BeginEdit();
			editRiver = mask;
		}
		
		void CloseMask() {
			editRiver?.EndEdit();
			editRiver = null;
		}
		
		
		internal override void DrawOverlay(BaseGame game) {
			
			foreach(var mask in rivers)
				mask.Draw(game, GameStateGameModeEditor.ReadOnlyMode, true, true);
			
			foreach(var mask in lakes)
				mask.Draw(game, GameStateGameModeEditor.ReadOnlyMode, true, true);
			
			foreach(var mask in waterfalls)
				mask.Draw(game, GameStateGameModeEditor.ReadOnlyMode, true, true);
		}
	}
}
