namespace FlexCel.Core
{
	/// <summary>
	/// Characters the formula parser treats apart when it reads a name.
	/// </summary>
	internal static class XlfException
	{
		/// <summary>
		/// U+061F, the Arabic question mark: it is allowed inside names, as '?' is.
		/// </summary>
		internal const int Definitions = 1567;
	}
}
