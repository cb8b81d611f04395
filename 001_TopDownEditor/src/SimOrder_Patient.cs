using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor {
	/// <summary>
	/// Apothecary queuer whose ailment sets a buff and visible effects, which are undone or kept
	/// when served.
	/// </summary>
	internal class SimOrder_Patient : SimOrder_ShopQueuer {
		CharacterInfo head = null;
		int anim = 0;

		// Create the order
		public SimOrder_Patient(Shop shop) : base(shop, null) {
			this.shop = shop;
            ImmediatelyLeave = false;
			// Only queues at shops the player does not own run out of patience.
			usePatienceCountdown = !shop.IsPlayerOwned();
		}
				
		public override void Init(ScriptSimBase sim, Object inObject) {
			base.Init(sim, inObject);
			sim.CanConverse = false;
			SetupBasedOnOrder();
		}

		int waitCounter = -1;

		internal override void Draw(BaseGame game) {
			base.Draw(game);
			switch(myOrder.AilmentID) {
				// Roughly 1 chance in 100 per frame to spawn a particle.
				case 16: // Curse - need curse rain animation
					if(BaseGame.randgenerator.Next(100)==1) {
						GameStatePlayGame.AddFakeParticleScenery(new FakeParticle(27835, 7, 6, sim.moveComp.Location.Location, Vector2.Zero, true, false));
                    }
					break;
				case 17: // Frog - blood drip
					// Particles are ten times likelier while the sim is moving.
					if(BaseGame.randgenerator.Next((sim.moveComp.MovedThisFrame? 50 :500))==1) {
						GameStatePlayGame.AddFakeParticleScenery(new FakeParticle(29692, 15, 6, sim.moveComp.Location.Location, Vector2.Zero, true, false));
					}
					break;
				case 18:// whoopie cushion
					// Steps through 8 frames, one every 10 counter ticks.
					if(GameStatePlayGame.Counter % 10 == 0) {
						anim = anim + 1;
						if(anim>7) {
							anim = 0;
                        }
                    }
					UI_Helpers.DrawExpandedSprite(game, 29485 + anim, sim.moveComp.Location.Location + new Point(0, -10), Color.White);
					if(BaseGame.randgenerator.Next(sim.moveComp.MovedThisFrame? 50 :300) == 1) {
						GameStatePlayGame.AddFakeParticleScenery(new FakeParticle(29521, 7, 6, sim.moveComp.Location.Location, Vector2.Zero, true, false));
					}
					break;
				default:
					break;
			}
		}


		private void SetupBasedOnOrder() {
			myOrder = sim.myOrder;
			SetActiveBuffForPatient(myOrder);

			// Sims with fewer than two anim layers get no visual ailment.
			if(sim.AnimComp.CharInfoCount < 2) { return; }

			switch(myOrder.AilmentID) {
				case 14: // dropsy - blood wound
					sim.AnimComp.AddAnimInfo(CharacterManager.GetCharacter("BloodWound"));
					sim.AnimComp.AddAnimInfo(CharacterManager.GetCharacter("Stars"));
					break;
				case 15: // honey - yellow head
					sim.AnimComp.AddAnimInfo(CharacterManager.GetCharacter("HoneyHead"));
					break;
				case 20: // fish breath - bubble head
					if(sim.AnimComp.CharInfoCount > 1) {
						// Layer 1 is kept in head so it can be put back after a cure.
						head = sim.AnimComp.GetAnimInfo(1); // get out the current head
						sim.AnimComp.SetAnimInfo(CharacterManager.GetCharacter("BubbleHead"), 1);	// put on the new one, leaving other stuff
                    }
					break;
				case 23: // Speedy Lips
					if(sim.AnimComp.CharInfoCount > 1) {
						head = sim.AnimComp.GetAnimInfo(1); // get out the current head
						sim.AnimComp.SetAnimInfo(CharacterManager.GetCharacter("BigHead"), 1);	// put on the new one, leaving other stuff
					}
					break;
				default:
					break;
			}
		}

		internal override int GetLevelForOrder() {
			return this.shop.LevelID;
		}

		public override string ToString() {
			return "Patient - " + state.ToString();
		}

		protected override string GetAwaitingServiceLine() {
			return GetCachedLine("PATIENT_AWAITING_SERVICE");
		}

		internal override void DrawShopDebug(BaseGame game) {
			if(sim.IsOnScreen()) {
				game.DrawStringInBox(shop.Name+"-"+state.ToString(), game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f);
				if(state == SimOrder_ShopQueuer.OrderState.WAITING_SERVICE) {
					game.DrawStringInBox("Ailment " + myOrder.GetAilment(), game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 80), Color.White, Color.Black * 0.4f);
				}
			}
		}

		/// <summary>
		/// Create a custom buff based on the order for the customer
		/// </summary>
		/// <param name="myOrder"></param>
		void SetActiveBuffForPatient(CustomerOrder myOrder) {
			TraitEffect buff = new TraitEffect();
			// Lasts 10 in-game hours from the current time.
			buff.TimeLimit = new IngameTime(10, GameStatePlayGame.TimeOfDay); // 10 hours wasted on queues
			buff.details = new ItemTraitDetails();

			switch(myOrder.patientType) {
				case PatientType.MALADY:
				case PatientType.SYMPTOM:
					buff.details.itemTraits = GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(myOrder.AilmentID).GetIllnessTraits();
					// Only MALADY and SYMPTOM patients get illness traits; SHELF and CRAFT keep an
					// empty buff.
					npc.saveData.CurrentBuff = buff;
					break;
				case PatientType.SHELF:
					break;
				case PatientType.CRAFT:
					break;
			}

			Command.Print($"{sim.Name} setup as apoth patient of type {myOrder.patientType} - Traits to cure {buff.details.GetInfo()}");
		}

		protected override void ReactToFirstInLine() {
			shop.ShopData.SetCustomerIntent(CustomerRequest.PATIENT, myOrder, npc);
            if(shop.HasActiveWorker()) {
				// Blocks talking only while a worker is present, and ReactToChoiceEnd turns it
				// back on.
				sim.CanInteract = false; // can't talk while there is a worker visiting
			}
			base.ReactToFirstInLine();
		}

		// Reaction if they were accepted - remove ailment head
		protected override void ReactToChoiceEnd() {
            shop.ShopData.ClearCustomerIntent();
            sim.CanInteract = true;
            // Taken off the queue whether the order was accepted or not.
            shop.CustomerOrders.Remove(myOrder); // handed so remove from apoths wait queue

            // Begin course of cure/heal processing
            if (myOrder.Accepted) {
				// Their reaction to the job
				if(!myOrder.HasResponded) {
					sim.talkComponent.OverrideDialogue(GetCachedLine(myOrder.OnCompleteReactionTag));
				} else {
					sim.talkComponent.ClearDialogue();
				}
				
				// Remove any animals if they had one - if it is player owned they have a complete cure, otherwise they go back to current (incurable status)
				if((shop.IsPlayerOwned() && !myOrder.Cured) || (myOrder.AilmentID >=16 && myOrder.AilmentID <= 19) || myOrder.AilmentID == 21 || myOrder.AilmentID == 22) { 
					// return with their animal head for customers who cure and cursed customers who don't
				} else {
					switch(myOrder.AilmentID) {
						case 14: // Dropsy - blood wound
							// Layer 3 goes before layer 2 so the indices of the layers still to
							// remove do not shift.
							sim.AnimComp.RemoveAnimInfo(3);
							sim.AnimComp.RemoveAnimInfo(2);
							break;
						case 15: // honey - yellow head
							sim.AnimComp.RemoveAnimInfo(2); // remove that second animation they had
							break;
						case 20: // fish breath - bubble head
						case 23: // Speedy Lips - replace animal head
							if(head != null) {
								sim.AnimComp.SetAnimInfo(head, 1);
                            }
							break;
						default:
							break;
						}
				}
			} else {
				if(!myOrder.HasResponded) {
					sim.talkComponent.OverrideDialogue(GetCachedLine("ApothCustomerTryElsewhere"));
				} else {
					sim.talkComponent.ClearDialogue();
				}
			}
		}
	}
}
