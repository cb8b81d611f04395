namespace MonoProtoFramework
{ 
    public enum TilePosition 
    {
		/// <summary>
		/// The nine edge and centre pieces run row by row from the top left, each row ordered left,
		/// middle, right.
		/// </summary>
		TopLeft, Top, TopRight, 
		MiddleLeft, Middle, MiddleRight, 
		BottomLeft, Bottom, BottomRight,
		CornerTopLeft, CornerTopRight, CornerBottomLeft, CornerBottomRight,
		/// <summary>
		/// TileMax equals the number of positions, 13, so it can size an array holding one entry
		/// per tile.
		/// </summary>
		TileMax,
		/// <summary>
		/// No position could be worked out (e.g. no middle tile next to the cell).
		/// </summary>
		None
 	}
}
