/*
 * Defines four more SearchPanel nodes that fill a DynamicDrop during evaluation: a constant value,
 * two format nodes that add their Joiner to different targets on the result, and an image-size
 * node whose zoom can be a literal or a per-cell formula.
 */
using System;
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.Report
{

	#region ConstValue
	internal class ConstValue: SearchPanel
	{
		internal object Value;
		internal ConstValue(TOneCellValue Parent, object aValue) : base("Constant", TValueType.Const, -1)
		{
			Value = aValue;
		}
		
		/// <summary>
		/// Writes the constant and FOrdinal straight into the result, without calling the base
		/// evaluation.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			Result.NextRoleIndex = Value;
			Result.GetOnly = FOrdinal;
		}
	}
	#endregion
	#region FormatRangeValue
	internal class FormatRangeValue: SearchPanel
	{
		internal Joiner Format;
		internal FormatRangeValue(String TagText, TOneCellValue Parent, Joiner aFormat): base(TagText, TValueType.FormatRange, -1)
		{
			Format = aFormat;
		}

		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			// Nothing is added when Result.EntityFactory is null, but the base evaluation still
			// runs.
			if (Result.EntityFactory != null)
				Result.EntityFactory.AddTest(Format);

			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
	#region FormatCellValue
	internal class FormatCellValue: SearchPanel
	{
		internal Joiner Format;
		internal FormatCellValue(String TagText, TOneCellValue Parent, Joiner aFormat): base(TagText, TValueType.FormatCell, -1)
		{
			Format = aFormat;
		}

		internal static FormatCellValue Create(string TagText, TOneCellValue Parent, Joiner aFormat)
		{
			return new FormatCellValue(TagText, Parent, aFormat);
		}

		/// <summary>
		/// Same as FormatRangeValue, except the Joiner goes to Result.DefinesJson.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			if (Result.DefinesJson != null)
				Result.DefinesJson.AddTest(Format);
			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
	#region ImgSizeValue
	internal class ImgSizeValue: SearchPanel
	{
		internal DataApi ImgSize;
		private readonly TOneCellValue ZoomFormula;
		private ImgSizeValue(String TagText, TOneCellValue Parent, double Zoom, double AspectRatio, bool NoParameters, TOneCellValue aZoomFormula): base(TagText, TValueType.ImgSize, -1)
		{
			ImgSize = new DataApi(Zoom, AspectRatio, NoParameters);
			ZoomFormula = aZoomFormula;
		}
		/// <summary>
		/// Null or blank ParamText marks the node as having no parameters, with zoom and aspect
		/// ratio left at 0. Otherwise the first of two parts becomes the zoom when it parses as an
		/// integer, and is compiled as a formula when it does not.
		/// </summary>
		internal static ImgSizeValue Create(ExcelFile Xls, MainStrings Names, MasterWithList MasterList, FlexCelReport Report, TOneCellValue Parent, TRichString TagText, TRichString ParamText)
		{
			bool b=false;
			TOneCellValue c=null;
			double d=0, g = 0;
			
			if (ParamText == null || ParamText.ToString().Trim().Length == 0)
				b = true;
			else
			{
				TRichString[] Params = new TRichString[2];
				ActionLog.ComputeStats(TagText, ParamText, Params);

				int Zoom;
				if (AsyncSemaphore.Dependencies(Params[0].ToString(), out Zoom))
				{
					d = Zoom;
				}
				else
				{
					int FmlaPos = -1;
					c = ActionLog.DisableAsync(ActionLog.Listen(Xls, Params[0], ref FmlaPos), Xls, Names, FmlaPos, MasterList, Report);
				}

				// The aspect ratio is parsed with the invariant culture, so the decimal separator
				// does not depend on the machine's locale.
				g = Convert.ToDouble(Params[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new ImgSizeValue(TagText.ToString(), Parent, d, g, b, c);
		}
		/// <summary>
		/// With a zoom formula, each cell gets a new DataApi built from the evaluated zoom plus the
		/// stored CryptoKeyStore and ProvenancePath, leaving ImgSize unchanged. Without one, the
		/// shared ImgSize is passed on. The evaluated zoom is converted with the current culture.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			if (ZoomFormula != null)
			{
				var Value = new DynamicDrop();
				ZoomFormula.Test2x1x0(Row, Col, RowOfs, ColOfs, Value);
				Result.Level = new DataApi(Convert.ToInt32(Value.NextRoleIndex, CultureInfo.CurrentCulture), ImgSize.CryptoKeyStore, ImgSize.ProvenancePath);
			}
			else
				Result.Level = ImgSize;	
			
			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion

}
