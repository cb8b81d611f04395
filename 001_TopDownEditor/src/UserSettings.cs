namespace TopDownEditor
{
    /// <summary>
    /// Player settings kept in the config file by ConfigSetup and changed in the options menu.
    /// </summary>
    public static class UserSettings
    {
        /// <summary>
        /// Which controls the interface shows: 0 follows the device used last, 1 always the
        /// gamepad, 2 always keyboard and mouse.
        /// </summary>
        public static int UIMode;
    }
}
