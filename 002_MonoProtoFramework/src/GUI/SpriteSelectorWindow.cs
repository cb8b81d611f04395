/*
 * Two enums for a sprite list: how it draws sprites and how it is edited.
 */
namespace MonoProtoFramework.GUI
{
    public enum SpriteListRenderMode
    {
        WHOLE_TEXTURE,
        WHOLE_TEXTURE_AND_ANY,
        ANY_ON_TEXTURE,
        JUST_CURRENT,
        /// <summary>
        /// MAX comes after the four modes, so its value, 4, is their count.
        /// </summary>
        MAX
    }

    public enum SpriteListEditMode
    {
        SELECT,
        EDIT,
        GENERATE,
        GOTOSPRITE
    }
}
