/*
 * A map object that shows another level's map and its own drawable elements as an interior the
 * player can walk into. The destination level name is resolved to a map from whichever overview is
 * loaded, the play game's first, and Update resolves it again while it is missing. On each update
 * the interior draws only while the player's collision overlaps it, and it then marks itself as
 * the current interior. The editor side adjusts and repairs the elements' tile stamps and draws
 * them layer by layer.
 */
namespace TopDownEditor {
    using System;
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;

    [Serializable]
    public class ScriptObject_Interior : ScriptableGameObject, IDrawMap {
        public string DestinationLevel { get; set; }
        /// <summary>
        /// Not read from XML; SetDestinationLevel sets it, and copies share it rather than copying
        /// it.
        /// </summary>
        private TopDownMap linkedMap;

        internal override bool HasSecondThing() {
            return false;
        }

        internal override string GetObjectInfo() {
            return "Interior";
        }

        /// <summary>
        /// Grid aligned, updated and drawn by default.
        /// </summary>
        public ScriptObject_Interior() {
            GridAligned = true;
            Updateable = true;
            Drawable = true;
        }

        /// <summary>
        /// The sprites and tile stamps the interior is built from, placed relative to it. They are
        /// kept in their own text format (InteriorComponent.Save), not in the prefab XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Generic.List<InteriorComponent> DrawableElements = new System.Collections.Generic.List<InteriorComponent>();

        /// <summary>
        /// Elements are copied one by one, so editing the copy's stamps leaves the template's
        /// alone, while the linked map is shared.
        /// </summary>
        public ScriptObject_Interior(ScriptObject_Interior existing) {
            foreach (InteriorComponent element in existing.DrawableElements) {
                DrawableElements.Add(new InteriorComponent(element));
            }
            DestinationLevel = existing.DestinationLevel;
            linkedMap = existing.linkedMap;
            Copy(existing);
        }

        internal override bool ShouldSave() {
            return false;
        }

        /// <summary>
        /// Base setup runs first so that Location is ready before the elements are placed relative
        /// to it. The destination map is looked up again on every Init.
        /// </summary>
        public override void Init() {
            base.Init();
            SetDestinationLevel(this.DestinationLevel);
            foreach (InteriorComponent element in DrawableElements) {
                element.SetActualPosition(Location.Location);
            }
        }

        /// <summary>
        /// Sets the interior up, giving it a home unless homeID is -1.
        /// </summary>
        internal void Init(int homeID) {
            Init();
            if (homeID != -1) {
                HomeID = homeID;
            }
        }

        /// <summary>
        /// Moves each element's pieces so none sits left of or above the element's own position.
        /// </summary>
        internal void AdjustToPositiveRelativePositions() {
            foreach (InteriorComponent element in DrawableElements) {
                element.AdjustToPositiveRelativePositions();
            }
        }

        /// <summary>
        /// Swaps placeholder tiles in the elements' stamps for the tiles that replace them.
        /// </summary>
        internal void FixPlaceholder(System.Collections.Generic.Dictionary<int, int> placeholderToCurrentTiles) {
            foreach (InteriorComponent element in DrawableElements) {
                int[,] tiles = element.tileComponent?.tileCollection;
                // A component with no stamp is skipped by the null check in the loop condition,
                // and each stamp is changed in place.
                for (int x = 0; tiles != null && x < tiles.GetLength(0); x++) {
                    for (int y = 0; y < tiles.GetLength(1); y++) {
                        if (placeholderToCurrentTiles.TryGetValue(tiles[x, y], out int current)) {
                            tiles[x, y] = current;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when an element's stamp uses a placeholder or dead tile. Each tile used is counted
        /// in tileAnalysis under level -1, the interiors.
        /// </summary>
        internal bool CheckForPlaceholderOrDead(System.Collections.Generic.Dictionary<int, int> placeholderToCurrentTiles, System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, int>> tileAnalysis) {
            bool found = false;
            foreach (InteriorComponent element in DrawableElements) {
                int[,] tiles = element.tileComponent?.tileCollection;
                for (int x = 0; tiles != null && x < tiles.GetLength(0); x++) {
                    for (int y = 0; y < tiles.GetLength(1); y++) {
                        int tile = tiles[x, y];
                        // Negative tile numbers are skipped: they are neither counted nor checked.
                        if (tile < 0) {
                            continue;
                        }
                        if (!tileAnalysis.ContainsKey(tile)) {
                            tileAnalysis.Add(tile, new System.Collections.Generic.Dictionary<int, int>());
                        }
                        // A tile used twice across the interiors ends with tileAnalysis[tile][-1]
                        // == 2. The flag is or-ed in rather than returned early, so the scan goes
                        // on and every tile is still counted.
                        tileAnalysis[tile][-1] = (tileAnalysis[tile].TryGetValue(-1, out int count) ? count : 0) + 1;
                        found |= placeholderToCurrentTiles.ContainsKey(tile) || BaseGame.allSprites.GetExpandedSprite(tile).Dead;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Requires the same base equivalence plus the same destination level; an object of another
        /// type is never equivalent.
        /// </summary>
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
                // At Y 100 with a map 20 tiles high and 32-pixel tiles, the height reaches 100 +
                // 640 = 740.
                return Location.Y + (linkedMap.MapHeight * linkedMap.actualTileSize);
            } else {
                return base.GetMaxHeight();
            }
        }
        public override void Update() {
            if (DestinationLevel != null && linkedMap == null) {
                SetDestinationLevel(DestinationLevel);
            }
            // When several interiors overlap the player, the last one updated ends up as
            // CurrentInterior.
            Drawable = GameStatePlayGame.player.MovementComp.Collision.Intersects(Location);
            if (Drawable) {
                GameStatePlayGame.CurrentInterior = this;
            }
        }

        public override void Draw(BaseGame game) {
            if (GameStatePlayGame.DrawDebug) {
                game.DrawColoredRectangle(Location, GetDebugColor());
            }
            // Draws the linked map at the interior's location, passing this object as the
            // IDrawMap, whose members below let every layer and tile through.
            if (linkedMap != null) {
                linkedMap.DrawLayeredMap(game, this, Location.Location);
            }
            foreach (InteriorComponent element in DrawableElements) {
                element.Draw(game);
            }
        }

        /// <summary>
        /// The interior editor's view: the elements on the given layers drawn at drawPosition, the
        /// others faded when alphaNonActive, the active component outlined and, with collision, the
        /// elements' collision boxes.
        /// </summary>
        internal void Draw(BaseGame game, Point drawPosition, int activeElement, int activeComponent, System.Collections.Generic.List<DrawLayer> layers, bool alphaNonActive, bool collision) {
            // Elements whose layer is not listed are skipped, so only the listed ones are moved to
            // drawPosition.
            for (int i = 0; i < DrawableElements.Count; i++) {
                InteriorComponent element = DrawableElements[i];
                if (!layers.Contains(element.layer)) {
                    continue;
                }
                element.SetActualPosition(drawPosition);
                if (alphaNonActive && i != activeElement) {
                    element.DrawAlpha(game);
                } else {
                    element.Draw(game);
                }
                // An active index out of range simply draws no outline.
                if (i == activeElement && activeComponent >= 0 && activeComponent < element.components.Count) {
                    game.DrawRectOutline(Color.Gold, element.components[activeComponent].ActualLocation, 1);
                }
                if (collision && element.collisionComp != null) {
                    element.collisionComp.Init(element.Location.Location);
                    game.DrawColoredRectangle(element.collisionComp.collision, Color.Red * 0.4f);
                }
            }
        }

        public static Color GetDebugColor() {
            return Color.Magenta * 0.5f;
        }

        /// <summary>
        /// When neither overview is loaded, the previous linked map is kept.
        /// </summary>
        internal void SetDestinationLevel(string inLevel) {
            this.DestinationLevel = inLevel;
            if (GameStatePlayGame.Overview != null) {
                this.linkedMap = GameStatePlayGame.Overview.GetMap(inLevel);
            } else if (GameStateGameModeEditor.currentOverview != null) {
                this.linkedMap = GameStateGameModeEditor.currentOverview.GetMap(inLevel);
            }
        }

        /// <summary>
        /// These hooks do nothing and the checks all return true, so the linked map is drawn in
        /// full.
        /// </summary>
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
