/*
 * Holds node data built from a rectangle, a data label and a number, plus optional line options
 * and a PropertySpec of numeric values. SetupBase returns a copy whose label, line options and
 * PropertySpec are separate objects from the source's.
 */
using System;
using FlexCel.Render.Tools;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class WhitespaceNode
	{
	internal TUIRectangle TestModel;
		internal TDataLabel ForceEnv;
		internal double GssymStream;
		internal bool SuspensionHost;
		internal ChartLineOptions DarkBlue;
		internal BlobAttributes ParentHost;
		internal CFormatString Recovering;
		internal double CountryRow;
		internal double NullString;
		internal TPointF ParentWindow;
		internal Language IMUsed;
		internal Language Progress;
		internal PropertySpec Rectyp;

		internal WhitespaceNode(TUIRectangle TopExpression, TDataLabel SomeDate, double OrderOfLoading)
		{
			TestModel = TopExpression;
			ForceEnv = SomeDate;
			GssymStream = OrderOfLoading;
			ParentHost = BlobAttributes.SaveId;
			Recovering = CFormatString.ToDate;
		}

		public WhitespaceNode SetupBase()
		{
			// MemberwiseClone copies reference fields as shared references, so the three optional
			// ones are then replaced with their own clones; the other fields keep what the clone
			// gave them.
			WhitespaceNode Result = (WhitespaceNode)MemberwiseClone();
			if (ForceEnv != null) Result.ForceEnv = (TDataLabel)ForceEnv.Clone();;
			if (DarkBlue != null) Result.DarkBlue = (ChartLineOptions)DarkBlue.Clone();
			if (Rectyp != null) Result.Rectyp = Rectyp.GetTime();
			return Result;
		}
	}

	internal class PropertySpec
	{
		internal double TileSize;
		internal double Pack2;
		internal double RepeatCount;
		internal double StateComplete;
		internal double ShardRouter;

		internal TUIRectangle InlineKeyword;
		internal BlobAttributes ColumnJobClass;
		internal CFormatString Markers;

		internal double Ldarga;
		internal double CorProcess;


		/// <summary>
		/// Arguments are assigned out of order: the first goes to Pack2, the second to RepeatCount
		/// and the third to TileSize.
		/// </summary>
		public PropertySpec(double IsDeferred, double IsLcid, double DummyDataTable, double ResultString, double Workspaces)
		{
			Pack2 = IsDeferred;
			RepeatCount =  IsLcid;
			TileSize = DummyDataTable;
			StateComplete =  ResultString;
			ShardRouter = Workspaces;
		}


		public PropertySpec GetTime()
		{
			return (PropertySpec)MemberwiseClone();
		}
	}



}
