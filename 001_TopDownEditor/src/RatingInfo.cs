/*
 * Records which of ratings 1 to 4 are known for a UID, as bits in Info. Both fields are written as
 * XML attributes.
 */
using MonoProtoFramework;
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class RatingInfo
    {
        [XmlAttribute]
        public int UID;
        [XmlAttribute]
        public int Info;

        public RatingInfo()
        {
        }

        /// <summary>
        /// Ratings outside 1 to 4 return false.
        /// </summary>
        internal bool KnowsRatingInfo(int rating)
        {
            switch (rating)
            {
                case 1:
                    return ((RatingInfoMask)Info).HasFlag(RatingInfoMask.FIRST);
                case 2:
                    return ((RatingInfoMask)Info).HasFlag(RatingInfoMask.SECOND);
                case 3:
                    return ((RatingInfoMask)Info).HasFlag(RatingInfoMask.THIRD);
                case 4:
                    return ((RatingInfoMask)Info).HasFlag(RatingInfoMask.FOURTH);
            }

            return false;
        }

        internal void SetKnowsInfo(int ratinginfo)
        {
            // Adds 2^(rating-1) to Info; for example, rating 3 adds 4. This sets the bit only when
            // that bit was clear before.
            Info += (int)Math.Pow(2, ratinginfo - 1);
        }
    }
}
