#if (MONOTOUCH || ANDROID || COMPACTFRAMEWORK)
#else
#endif
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Specifies if the visible cells are recolored. It also specifies global page break mode.
    /// </summary>
    internal class RecolorTool : ChildWindow
    {
        /// <summary>
        /// Creates a new RecolorTool
        /// </summary>
        /// <param name="recordId">A valid record id.</param>
        /// <param name="data">Raw data.</param>
        /// <param name="reader">A reader positioned past the Id and the RecordSize.</param>
        internal RecolorTool(int recordId, byte[] data, ReaderChoice reader)
            : base(recordId, data, reader)
		{
		}

		internal int AddressLine
		{
            get { return Replace1(0); }
			set { ArrayLong(0, value);}
		}

		internal int FloatGlobalId
		{
			get { return Replace1(2);}
			set { ArrayLong(2, value);}
		}

		internal int PrevTokenKind
		{
			get { return Replace1(4);}
			set { ArrayLong(4, value);}
		}

		internal int NewRangeStart
		{
			get { return Replace1(6);}
			set { ArrayLong(6, value);}
		}

		internal int SourceTypes
		{
			get { return Replace1(8);}
			set { ArrayLong(8, value);}
		}

		internal int TheProperty
		{
			get { return Replace1(10);}
			set { ArrayLong(10, value);}
		}

		internal int ExitToken
		{
			get { return Replace1(12);}
			set { ArrayLong(12, value);}
		}

		internal int DigitsValue
		{
			get { return Replace1(14);}
			set { ArrayLong(14, value);}
		}

		internal int ConventionPack
		{
			get { return Replace1(16);}
			set { ArrayLong(16, value);}
		}

	}
}
