namespace TopDownEditor {
    using System;
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;

    [Serializable]
    public class ScriptObject_Interior : ScriptableGameObject, IDrawMap {
        public string DestinationLevel { get; set; }
        private TopDownMap linkedMap;

        internal override bool HasSecondThing() {
            return false;
        }

        internal override string GetObjectInfo() {
            return "Interior";
        }

        public ScriptObject_Interior() {
            GridAligned = true;
            Updateable = true;
            Drawable = true;
        }

        public ScriptObject_Interior(ScriptObject_Interior existing) {
            DestinationLevel = existing.DestinationLevel;
            // The copy shares the same loaded map as the source.
            linkedMap = existing.linkedMap;
            Copy(existing);
        }

        internal override bool ShouldSave() {
            // Interiors are never written out through this object.
            return false;
        }

        public override void Init() {
            base.Init();
            SetDestinationLevel(this.DestinationLevel);
        }

        public override bool EquivalentTo(object obj) {
            ScriptObject_Interior interior = obj as ScriptObject_Interior;
            return interior != null &&
                base.EquivalentTo(obj) &&
                this.DestinationLevel == interior.DestinationLevel;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        public override int GetMaxHeight() {
            if (linkedMap != null) {
                // Height spans the whole linked map, so depth sorting covers the interior.
                return Location.Y + (linkedMap.MapHeight * linkedMap.actualTileSize);
            } else {
                return base.GetMaxHeight();
            }
        }
        public override void Update() {
            if (DestinationLevel != null && linkedMap == null) {
                // The destination map is resolved lazily if it was not available at Init.
                linkedMap = GameStateGameModeEditor.currentOverview.GetMap(DestinationLevel);
            }
            // Drawn only while the player's collision overlaps this area; the last overlapping
            // interior this frame becomes the current one.
            Drawable = GameStatePlayGame.player.MovementComp.Collision.Intersects(Location);
            if (Drawable) {
                GameStatePlayGame.CurrentInterior = this;
            }
        }

        public override void Draw(BaseGame game) {
            if (GameStatePlayGame.DrawDebug) {
                game.DrawColoredRectangle(Location, GetDebugColor());
            }
            if (linkedMap != null) {
                linkedMap.DrawLayeredMap(game, this, Location.Location);
            }
        }

        public static Color GetDebugColor() {
            return Color.Magenta * 0.5f;
        }

        internal void SetDestinationLevel(string inLevel) {
            this.DestinationLevel = inLevel;
            // Play-mode overview takes precedence over the editor's overview when both exist.
            if (GameStatePlayGame.Overview != null) {
                this.linkedMap = GameStatePlayGame.Overview.GetMap(inLevel);
            } else if (GameStateGameModeEditor.currentOverview != null) {
                this.linkedMap = GameStateGameModeEditor.currentOverview.GetMap(inLevel);
            }
        }

        public void DrawAfterLayer(BaseGame game, int layer) {
        }

        public void DrawAfterRow(BaseGame game, int layer, int y, int x) {
        }

        public void DrawAfterDepthChange(BaseGame game, int layerDepth) {
        }

        public bool IsHeightOnscreen(int y) {
            return true;
        }

        public bool IsWidthOnscreen(int x) {
            return true;
        }

        public bool ShouldDrawLayer(int layer) {
            return true;
        }

        public bool ShouldDrawTileAtPositionOnLayer(int layer, int y, int x) {
            return true;
        }
    }
}
