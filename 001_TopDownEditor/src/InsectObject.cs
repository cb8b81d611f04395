/*
 * A pickup item whose shown name is its stored insect name.
 */
namespace TopDownEditor
{
    public class InsectObject:PickupableObject
    {
       public string InsectName;
       public override string DisplayName { get { return InsectName; } }
    }
}
