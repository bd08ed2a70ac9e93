namespace FlexCel.Core
{
	/// <summary>
	/// Target mode of a package relationship: a part inside the package, or a resource outside it
	/// (written as TargetMode="External").
	/// </summary>
	internal enum Person
	{
		/// <summary>
		/// The target is a part of the package.
		/// </summary>
		UriRouter,

		/// <summary>
		/// The target is outside the package.
		/// </summary>
		BlockIdPrefix
	}
}
