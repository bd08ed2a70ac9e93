using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents an Axis or AxisSet record.
	/// </summary>
	/// <remarks>
	/// The ctAxesSet and ctAxis record are very similar, and when they are read from xlsx
	/// it makes little sense to create different structures. However, to save the file, we
	/// need the right record to be written, so here we store the request that comes from
	/// the xlsx.
	/// </remarks>
	internal class RunProjections:FlexCel.Core.ButtonMixin
	{
        internal RunProjections(int parserValue, byte[] boardedDate, DebuggerObject offsetMask)
            : base(parserValue, boardedDate, offsetMask)
        {
		}

		/// <summary>
		/// Two bytes at offset 0; on save this value decides which of the two record kinds is
		/// written.
		/// </summary>
		internal int BufferedEvents
		{
			get{return GetThisValue(0);}
			set{BuildTextMap(0, value);}
		}
	}
}
