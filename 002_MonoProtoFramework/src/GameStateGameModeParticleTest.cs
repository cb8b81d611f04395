/*
 * An interactive editor for particle emitters: one ParticleEngine, one draggable
 * GUI2DControlWidget per emitter, and debug-manager variables that mirror the selected emitter's
 * settings. Each Update first copies the debug variables into the selected emitter. It then
 * handles either name entry for save and load or the edit keys, moves emitters to their widgets
 * and updates the engine. Emitters and widgets are matched by index, so adding an emitter also
 * adds a widget. Initialise must run before Update or Draw.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using MonoProtoFramework.GUI;


namespace MonoProtoFramework
{
	class GameStateGameModeParticleTest : GameStateBase
	{
		ParticleEngine pengine;
		
		GUI2DControlWidget cp1, cp2, cp3, cp4;
		
		string emitternametosave = "";
		
		int currentemitter = 0;
		
		bool EnteringEmitterNameForSave = false;
		bool EnteringEmitterNameForLoad = false;
		
		public override void Initialise (BaseGame game)
		{
			pengine = new ParticleEngine();
			
			
			pengine.AddEmitter();
			pengine.Emitters[0].ToggleDebugInfo(true);
			pengine.SetParticleEditMode();
			
			
			controlwidgets = new List<GUI2DControlWidget>();
			
			controlwidgets.Add(new GUI2DControlWidget(new Rectangle((int)pengine.Emitters[0].LocationX, (int)pengine.Emitters[0].LocationY, 16,16)));
			
			// Update reads these names back through SyncVariable and UpdateVariable, so each name
			// must match those calls exactly.
			BaseGame.debugmanager.AddVariable("Frequency", new Debug.IntVariable(1, 1, 100, 1, "Frequency:{0}"));
			BaseGame.debugmanager.AddVariable("Decay Rate", new Debug.FloatVariable(0.033333335f, 0.000001f, 0.1f, 0.02f, 7, "Decay Rate:{0}"));
			BaseGame.debugmanager.AddVariable("Lifespan", new Debug.IntVariable(-1, -1, 1000000, 1, "Lifespan:{0}"));
			BaseGame.debugmanager.AddVariable("Particle Lifespan", new Debug.IntVariable(-1, -1, 3000, 1, "Particle Lifespan:{0}"));
			BaseGame.debugmanager.AddVariable("Speed", new Debug.IntVariable(50, 1, 10000, 10, "Speed:{0}"));
			BaseGame.debugmanager.AddVariable("Angle", new Debug.IntVariable(0, 0, 360, 1, "Angle:{0}"));
			BaseGame.debugmanager.AddVariable("AngleVariation", new Debug.IntVariable(0, 0, 180, 1, "Angle variation:{0}"));
			
			BaseGame.EnableDebug = true;
			
			
			
		}
		
		public override void Update (GameTime gameTime, BaseGame game)
		{
			
			
			// Runs every frame before any key handling, writing the debug variables' values into
			// the emitter chosen by currentemitter.
			pengine.Emitters[currentemitter].Frequency = BaseGame.debugmanager.SyncVariable("Frequency" , pengine.Emitters[currentemitter].Frequency);
			pengine.Emitters[currentemitter].DecayRate = BaseGame.debugmanager.SyncVariable("Decay Rate" , pengine.Emitters[currentemitter].DecayRate);			
			pengine.Emitters[currentemitter].ParticleLifespan = BaseGame.debugmanager.SyncVariable("Particle Lifespan" , pengine.Emitters[currentemitter].ParticleLifespan);
			pengine.Emitters[currentemitter].Speed = BaseGame.debugmanager.SyncVariable("Speed" , pengine.Emitters[currentemitter].Speed);
			pengine.Emitters[currentemitter].Angle = BaseGame.debugmanager.SyncVariable("Angle", pengine.Emitters[currentemitter].Angle);
			pengine.Emitters[currentemitter].AngleVariation = BaseGame.debugmanager.SyncVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);
			
			
			// While a name is being typed, the edit keys below are skipped, so typing N, E, S or L
			// does not add particles or emitters or start another entry.
			if ( EnteringEmitterNameForSave || EnteringEmitterNameForLoad)
			{
				bool CurrentInputState;
				
				// Save and load share this buffer, and it is not cleared after Enter, so the next
				// entry starts from the last name.
				emitternametosave = BaseGame.CheckForTextInput(emitternametosave, out CurrentInputState, 32);
				
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
				{
					if(EnteringEmitterNameForSave)
					{
						EnteringEmitterNameForSave = false;
						pengine.Emitters[currentemitter].SaveEmitter(emitternametosave);
					}
					else
					{
						EnteringEmitterNameForLoad = false;
						
						ParticleEmitter temp = ParticleEmitter.LoadEmitter(emitternametosave);
						
						
						// A null result leaves the current emitter in place. On success the debug
						// variables are refreshed from the loaded emitter, so they hold its
						// settings for the next sync, and it is moved to its widget's position so
						// it stays under its handle.
						if (temp != null)
						{
							pengine.Emitters[currentemitter] = temp;
							BaseGame.debugmanager.UpdateVariable("Frequency", pengine.Emitters[currentemitter].Frequency);
							BaseGame.debugmanager.UpdateVariable("Decay Rate", pengine.Emitters[currentemitter].DecayRate);			
							BaseGame.debugmanager.UpdateVariable("Particle Lifespan", pengine.Emitters[currentemitter].ParticleLifespan);
							BaseGame.debugmanager.UpdateVariable("Speed", pengine.Emitters[currentemitter].Speed);
							BaseGame.debugmanager.UpdateVariable("Angle", pengine.Emitters[currentemitter].Angle);
							BaseGame.debugmanager.UpdateVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);
	
							pengine.Emitters[currentemitter].LocationX = controlwidgets[currentemitter].XValue;
							pengine.Emitters[currentemitter].LocationY = controlwidgets[currentemitter].YValue;
						}
					}
				}
			}
			else
			{
				
				
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.N))
				{
					Console.WriteLine("Adding particles");
					pengine.AddParticles();
				}
				
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.E))
				{
					Console.WriteLine("Adding Emitters");
					// The new emitter is last in the list, so appending its widget keeps the index
					// pairing.
					pengine.AddEmitter();
					int newindex = pengine.Emitters.Count-1;
					controlwidgets.Add(new GUI2DControlWidget(new Rectangle((int)pengine.Emitters[newindex].LocationX, (int)pengine.Emitters[newindex].LocationY, 16,16)));
				}
				
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.S))
				{
					EnteringEmitterNameForSave = true;
				}
				
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.L))
				{
					EnteringEmitterNameForLoad = true;
				}

				// ']' steps back and '[' steps forward, wrapping at both ends; with 3 emitters,
				// ']' at index 0 selects 2. The debug variables are then refreshed from the newly
				// selected emitter.
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets))
				{
					currentemitter--;
					if (currentemitter < 0)
						currentemitter = pengine.Emitters.Count-1;
					
					BaseGame.debugmanager.UpdateVariable("Frequency", pengine.Emitters[currentemitter].Frequency);
					BaseGame.debugmanager.UpdateVariable("Decay Rate", pengine.Emitters[currentemitter].DecayRate);			
					BaseGame.debugmanager.UpdateVariable("Particle Lifespan", pengine.Emitters[currentemitter].ParticleLifespan);
					BaseGame.debugmanager.UpdateVariable("Speed", pengine.Emitters[currentemitter].Speed);
					BaseGame.debugmanager.UpdateVariable("Angle", pengine.Emitters[currentemitter].Angle);
					BaseGame.debugmanager.UpdateVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);
				}
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets))
				{
					currentemitter++;
					if (currentemitter > pengine.Emitters.Count-1)
						currentemitter=0;
					
					BaseGame.debugmanager.UpdateVariable("Frequency", pengine.Emitters[currentemitter].Frequency);
					BaseGame.debugmanager.UpdateVariable("Decay Rate", pengine.Emitters[currentemitter].DecayRate);			
					BaseGame.debugmanager.UpdateVariable("Particle Lifespan", pengine.Emitters[currentemitter].ParticleLifespan);
					BaseGame.debugmanager.UpdateVariable("Speed", pengine.Emitters[currentemitter].Speed);
					BaseGame.debugmanager.UpdateVariable("Angle", pengine.Emitters[currentemitter].Angle);
					BaseGame.debugmanager.UpdateVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);
				}
			}
			
			// A widget's position is copied to its emitter only while ValueUpdateLikely is set;
			// otherwise the emitter keeps its own position.
			for (int i = 0; i < controlwidgets.Count; i++)
			{
				controlwidgets[i].Update(gameTime, 0, 0);
			
				if (controlwidgets[i].ValueUpdateLikely)
				{
					pengine.Emitters[i].LocationX = controlwidgets[i].XValue;
					pengine.Emitters[i].LocationY = controlwidgets[i].YValue;
				}
			}
			
			pengine.Update(gameTime);
		}
		
		/// <summary>
		/// controlwidgets[i] moves pengine.Emitters[i]; both lists grow together when E is pressed.
		/// </summary>
		List<GUI2DControlWidget> controlwidgets;

		public override void UpdateDebug(GameTime gameTime)
		{
		}
		
		public override void Draw (GameTime gameTime, BaseGame game)
		{
			pengine.Draw(game, true);
			
			for (int i = 0; i < controlwidgets.Count; i++)
			{
				controlwidgets[i].Draw(gameTime, game, 0, 0);
			}
			
			if (EnteringEmitterNameForSave || EnteringEmitterNameForLoad)
			{
				// Drawn in black, then in white one pixel right and down, giving the prompt a dark
				// shadow.
				game.DrawString("Enter Emitter Name-->   "+emitternametosave, new Vector2(350,500), Color.Black);
				game.DrawString("Enter Emitter Name-->   "+emitternametosave, new Vector2(351,501), Color.White);
			}
			
		}
		
		
	}
}
