/*
 * Names the camera manager's modes and the playback directions; the LOOP values make a recorded
 * playback wrap around at its end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    public enum CameraManagerMode
    {
        SHOW_CAMERAS,
        PLAYBACK,
        RECORD,
        EDIT_PATH,
        EDIT_NAME
    }

    public enum CameraPlaybackMode
    {
        PLAY,
        PAUSE,
        REVERSE,
        PLAY_LOOP,
        REVERSE_LOOP
    }
}
