using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of records kept as they were read; all behaviour comes from RedVal.
	/// </summary>
	internal class TextLayer: RedVal<XshdColor>
	{
		/// <summary>
		/// Size in bytes of the records of the list as they are written.
		/// </summary>
		internal long DataSize { get { return snapshot; } }
	}
}
