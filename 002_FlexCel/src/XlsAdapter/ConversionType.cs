/*
 * Exposes one read-only integer from position 0 of the record data; NextBehavior builds chart
 * frame options by passing the workbook, Shield and true to NancyFxSection.RemoveAccent.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	
	internal class ConversionType : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal ConversionType(int IsOnProvider, byte[] Chosen, DebuggerObject ConventionPack) : 
            base(IsOnProvider, Chosen, ConventionPack)
		{
		}
		#endregion

		#region Properties
		internal int SpaSwedish
		{
			get{return GetThisValue(0);}
		}
        #endregion

        internal TChartFrameOptions NextBehavior(ExcelFile QueueEndpoint)
        {
            return NancyFxSection.RemoveAccent(QueueEndpoint, Shield, true);
        }
    }
}
