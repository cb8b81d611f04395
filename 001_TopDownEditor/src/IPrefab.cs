/*
 * Declares what an object placed in the editor must provide: a grid location, size and layer with
 * a derived rectangle, copying, ID and home changes, alignment and flipping, editor and collision
 * drawing, hit testing, writing itself to a text stream, and access to an optional light
 * component. Callers can work with any placed object through this set of members alone.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    public interface IPrefab
    {
        int PrefabID { get; set; }
        Point Location { get; set; }
        Point Size { get; set; }
        /// <summary>
        /// This property has only a getter, so implementations compute the rectangle rather than
        /// storing it as a settable value.
        /// </summary>
        Rectangle LocationRect { get; }
        int Layer { get; set; }
        bool IsGridAligned { get; }

        /// <summary>
        /// The flag lets a caller choose whether the copy keeps the save identifier.
        /// </summary>
        IPrefab CreateCopy(bool includeSaveID);
        void ChangePrefabID(int prefabID, int uniqueID);
        ScriptableGameObject GetGameObject();

        void UpdateSize();
        int GetAddress();

        void AdjustLocation(Point change);
        /// <summary>
        /// alignmentfixrequired defaults to true when a caller leaves it out.
        /// </summary>
        void AdjustLocation(int x, int y, bool alignmentfixrequired = true);
        void SetHomeID(int newHome);
        void AlignObject(int actualTileSize);
        void AdjustFlip();
        bool IsScaled();
        void DrawEditor(BaseGame game);
        void DrawCollision(BaseGame game);
        bool IntersectsSecondThing(Rectangle mouseRelativePosition);
        int GetSpriteIfPresent();
        void SetCustomData(int newCustomData);
        int GetHomeID();
        int GetCustomData();
        byte GetFlip();
        void ResetSize();
        void AdjustSize(Point size);
        void AdjustSize(int x, int y);
        bool IsDifferentLayerToDefault();
        /// <summary>
        /// Returns a sequence, so one implementer may yield several PrefabObject entries.
        /// </summary>
        IEnumerable<PrefabObject> GetPrefabs();
        void SaveToFile(StreamWriter file);
        bool IsLightComponentOnScreen();
        /// <summary>
        /// The counter is passed by ref, so an implementation can advance the caller's own counter
        /// across successive objects.
        /// </summary>
        void UpdateSaveID(ref int savedIDCounter);
        Microsoft.Xna.Framework.Rectangle GetLightComponentPosition();
        Component_Light GetLightComponent();
    }
}
