/*
 * Stores known InfoType values as bits in one int. Contains is true only when every bit of the
 * given value is set.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class KnownNPCInfo
    {
       public int info1ToSave;

        public bool Contains(InfoType info)
        {
            return (info1ToSave & (int)info)==(int)info;
        }

        internal void Add(InfoType infoType)
        {
            info1ToSave |= (int)infoType;
        }
    }
}
