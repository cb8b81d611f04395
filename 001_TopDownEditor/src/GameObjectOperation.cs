/*
 * Lists four operations on a game object: add, remove, scale and move.
 */
namespace TopDownEditor
{
    public enum GameObjectOperation
    {
        ADD,
        REMOVE,
        SCALE,
        MOVE
    }
}
