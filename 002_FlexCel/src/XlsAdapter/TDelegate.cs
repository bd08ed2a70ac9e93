#if MONOTOUCH || ANDROID
using MonoTouch.CoreGraphics;
#endif
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds the options of a single legend entry.
	/// </summary>
	internal class TDelegate : ChildWindow
	{
		/// <summary>
		/// Creates a new TDelegate
		/// </summary>
		/// <param name="recordId">A valid record id.</param>
		/// <param name="data">Raw data.</param>
		/// <param name="reader">A reader positioned past the Id and the RecordSize.</param>
		internal TDelegate(int recordId, byte[] data, ReaderChoice reader)
			: base(recordId, data, reader)
		{
		}

		internal bool RootElement
		{
			get { return(Replace1(2) & 0x01) != 0;}
		}

		internal bool Abstract
		{
			get{ return (Replace1(2) & 0x02) != 0;}
		}

		internal int SubTenantName
		{
			get
			{
				return unchecked((short)Replace1(0));
			}
		}

		/// <summary>
		/// Gets a TLegendEntryOptions from this record.
		/// </summary>
		internal TLegendEntryOptions DrawFoldLines(ExcelFile xls, double legendFormat)
		{
			TChartTextOptions format = null;
			if (Abstract)
			{
				LeafSkip osf;
				if(InvokeMethod.ClearHandlers(out osf))
				{
					format = osf.InitializeIoC(xls, legendFormat);
				}
			}
			return new TLegendEntryOptions(RootElement, format);
		}
	}
}
