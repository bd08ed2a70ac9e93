/*
 * Holds one data label's state: its rectangle wrapped in a CastTask, the TDataLabel, a value, a
 * flag and line options. It also has geometry and axis fields that the constructor leaves at their
 * defaults.
 */
using FlexCel.Core;


using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal class JsonObject
	{
		internal CastTask labelInfo;
		internal TDataLabel Refanyval;
		internal double labelValue;
		internal bool labelFlag;
		[Borrower]
		internal ChartLineOptions trackingFont;
		internal IndexerSpec labelKind;
		internal GivenCodeThen labelState;
		internal double value1;
		internal double value2;
		internal TPointF point;
		internal TUIRectangle rect;
		internal bool rectFlag;
		internal int count;
		[Borrower]
		internal TypeNameObject chartNumber1;
		[Borrower]
		internal TypeNameObject chartNumber2;
		internal AcceptElement isQuery;

		internal JsonObject(TUIRectangle labelRect, TDataLabel dataLabel, double value, bool flag, ChartLineOptions lineOptions)
		{
			labelInfo = new CastTask(labelRect);
			Refanyval = dataLabel;
			labelValue = value;
			// These two fields start at fixed values whatever the arguments are.
			labelKind = IndexerSpec.IssueWrite;
			labelState = GivenCodeThen.DurableField;
			labelFlag = flag;
			trackingFont = lineOptions;
		}
		
		/// <summary>
		/// MemberwiseClone copies every field shallowly; the label and line options are then cloned
		/// and isQuery is replaced by ToLines. chartNumber1 and chartNumber2 stay shared with the
		/// source. CV_CFL_DATA relies on this when it changes SeriesIndex on the copy.
		/// </summary>
		public JsonObject FillType(){
			JsonObject result = (JsonObject)this.MemberwiseClone();
			if (this.Refanyval != null) result.Refanyval = (TDataLabel)this.Refanyval.Clone();
			if (this.trackingFont != null) result.trackingFont = (ChartLineOptions)this.trackingFont.Clone();
			if (this.isQuery != null)result.isQuery = this.isQuery.ToLines();

			return result;
		}
	}
}
