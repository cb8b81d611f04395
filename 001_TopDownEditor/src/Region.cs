namespace TopDownEditor
{
  /// <summary>
  /// Defines a region. 
  /// </summary>
  public class Region
  {
    /// <summary>
    /// Name and UID are the only data held here.
    /// </summary>
    public string Name;
    public int UID;
  }
}
