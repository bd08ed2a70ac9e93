using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The conditional formats of a sheet, in the order they were added: each one a set of ranges
	/// with its rules (<see cref="Counted"/>).
	/// </summary>
	internal class SliceQualifier
	{
		private readonly List<Counted> FFormats;

		internal SliceQualifier()
		{
			FFormats = new List<Counted>();
		}

		/// <summary>
		/// The number of conditional formats.
		/// </summary>
		internal int h3e7b7e731a0d429cbe63171117d32988
		{
			get { return FFormats.Count; }
		}

		/// <summary>
		/// Conditional format <paramref name="index"/> (0 based).
		/// </summary>
		internal Counted this[int index]
		{
			get { return FFormats[index]; }
		}

		/// <summary>
		/// Adds a conditional format at the end, as read from a file.
		/// </summary>
		internal void FixUpOldFormat(Counted format)
		{
			FFormats.Add(format);
		}
	}
}
