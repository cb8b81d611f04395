/*
 * A pickup item whose shown name is its stored book title.
 */
namespace TopDownEditor
{
    public class BookObject: PickupableObject
    {
        public string BookTitle;

        public override string DisplayName { get { return BookTitle; } }
    }
}
