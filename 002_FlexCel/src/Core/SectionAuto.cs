namespace FlexCel.Core
{
	/// <summary>
	/// A setting of an object's anchor that the drawing records keep and hand back unchanged
	/// (<see cref="TClientAnchor.Parmcount"/>). LoginName1 is the value of a new anchor.
	/// </summary>
	internal enum SectionAuto
	{
		/// <summary>The value of a new anchor.</summary>
		LoginName1 = 0
	}
}
