using Steamworks;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// Older flat stock format; NewLarder.InitFromOldStock converts it.
    /// </summary>
    public class Larder
    {
        public List<Stock> stock = new List<Stock>();
    }
}
