/*
 * Rack of three pipettes with the rightmost one current. RaisePipette lifts it, the pipette calls
 * TakeCurrentPipette when its climb ends, and after the pour TrackSideways slides the whole rack
 * right by one spacing so the next pipette takes the same spot. Each frame the rack eases toward
 * its slide target.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Apothecary {

    public class PipetteHolder : UIElementBase {
        public Pipette CurrentPipette {
            get;
            private set;
        }

        public Pipette PipetteToDrag { get; private set; }

        int originalX;
        const int PipetteSpacing = 32;
        const int PipetteOffsetY = -19;

        List<Pipette> pipettes;
        float xSlideVelocity;
        float xSlide;
        float xSlideTarget;
        PotionBoiler potionBoiler;

        public PipetteHolder(Point location, PotionBoiler potionBoiler, Apothecary apothecary):base(apothecary, new Rectangle(location, new Point(128, 96))) {
            originalX = Offset.X;

            new UISprite(this, "UI_Apothecary", "tuberack_back");
            pipettes = new List<Pipette>(3);
            for (int i = 0; i < pipettes.Capacity; i++) {
                pipettes.Add(new Pipette(this, new Point((11) + i * PipetteSpacing, PipetteOffsetY), potionBoiler, apothecary));
            }
            CurrentPipette = pipettes.Last();
            // The front of the rack is drawn late, over the pipettes.
            new UISprite(this, "UI_Apothecary", "tuberack_front").DrawLate = true;

            this.potionBoiler = potionBoiler;
        }

        Point SlotOffset(int i) {
            return new Point(-48 + i * PipetteSpacing, 0);
        }

        protected override void Update() {
            xSlide = VectorMath.VelocityMove(xSlide, xSlideTarget, ref xSlideVelocity, 0.25f);
            Offset.X = originalX + (int)xSlide;
        }

        public void TrackSideways() {
            if (pipettes.Count > 0) {
                // Example: after the pipette at X 75 is used, the two left at 11 and 43 shift by
                // 32 to 43 and 75. With none left, CurrentPipette stays null.
                xSlideTarget += PipetteSpacing;
                CurrentPipette = pipettes.Last();
            }
        }

        public void TakeCurrentPipette() {
            PipetteToDrag = CurrentPipette;
            pipettes.Remove(CurrentPipette);
            // Stays null until TrackSideways runs, so RaisePipette does nothing while a pipette is
            // out.
            CurrentPipette = null;
        }

        public void RaisePipette() {
            if (CurrentPipette != null)
                CurrentPipette.Rise();
        }

    }
}
