/*
 * Static entry points that each hand one wiki export request to its exporter's Export method,
 * holding no state and taking no arguments.
 */
namespace TopDownEditor.Wiki
{
    public static class WikiExportManager
    {
        public static void ExportItems()
        {
            WikiExportItems.Export();
        }

        public static void ExportIcons()
        {
            WikiExportIcons.Export();
        }

        public static void ExportNPCs()
        {
            WikiExportNPC.Export();
        }

        public static void ExportWorld()
        {
            WikiExportWorld.Export();
        }
    }
}
