/*
 * Parses and renders an include tag. ParseElements reads up to five arguments and resolves the
 * first three through expressions where they parse as such. It then lets the report's OnGetInclude
 * handler supply the data and checks the optional include type and copy mode. All of this is
 * wrapped in a UShortConstant, which this object owns and disposes. After the base evaluation,
 * ReadXmlString hands that include to the helper's BlinkTimer, if one is present.
 */
using System;


using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Report
{
	internal class ScriptCsArgs : ReadIndexStats
	{
		internal UShortConstant Antialias;
		/// <summary>
		/// True for the copy-rows and copy-rows-and-columns modes; ModifierNone is true for the
		/// columns and rows-and-columns modes.
		/// </summary>
		private readonly bool BuffLength;
		private readonly bool ModifierNone;


		internal ScriptCsArgs(string ListDatabases, TOneCellValue TextBrush, UShortConstant LocalFileName, bool FastDecode, bool CanInvoke):
			base(ListDatabases, TValueType.Include, -1)
		{
			Antialias = LocalFileName;
			BuffLength = FastDecode;
			ModifierNone = CanInvoke;
		}

		internal static ScriptCsArgs ParseElements(ExcelFile Marker, SetterBinder NotIgnored, PullOperation Visibility, FlexCelReport KeyMaker, TOneCellValue InsideBehavior, TRichString DefaultTimeout, TRichString GoBackToStart)
		{
			TRichString[] p = new TRichString[5];

			// Fills up to five slots of p; any argument that was not given stays null.
			RecType.ListTemplates(DefaultTimeout, GoBackToStart, p, true);

			// The first three arguments are required.
			for (int i = 0; i < 3; i++)
			{
				if (p[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
				// If the text parses into a value object, that object is evaluated at position
				// 0,0,0,0 and its result text replaces the argument.
				TOneCellValue BitmapWidth = RecType.GetInterceptor(p[i].ToString(), Marker, NotIgnored, -1, Visibility, KeyMaker);
				if (BitmapWidth != null)
				{
					UpdateHelper Hashtable = new UpdateHelper();
					BitmapWidth.AndTest(0, 0, 0, 0, Hashtable);
					if (Hashtable != null) p[i] = new TRichString(Convert.ToString(Hashtable.FdReservedMask, CultureInfo.CurrentCulture));
				}
			}

			GetIncludeEventArgs ie = new GetIncludeEventArgs(Marker, p[0].ToString(), null);
			KeyMaker.OnGetInclude(ie);
			// If the handler supplied no data, the data comes from UShortConstant.PrepareRequest.
			// If the handler did supply it, the file name is emptied.
			if (ie.IncludeData == null)
			{
				ie.IncludeData = UShortConstant.PrepareRequest(ie, Marker);
			}
			else
			{
				ie.FileName = string.Empty;
			}

			string IncludeType = p[3] == null ? string.Empty : p[3].ToString(CultureInfo.InvariantCulture);
			bool IsStatic = string.Equals(IncludeType, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty type counts as dynamic. Both names are compared case-insensitively.
			bool IsDynamic = IncludeType.Length == 0 || string.Equals(IncludeType, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!IsStatic && !IsDynamic) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, IncludeType, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			string IncludeMode = p[4] == null ? string.Empty : p[4].ToString(CultureInfo.InvariantCulture);
			bool IsCopyRows = string.Equals(IncludeMode, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool IsCopyCols = string.Equals(IncludeMode, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool IsCopyRowsAndCols = string.Equals(IncludeMode, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

			// An empty mode is valid and leaves both copy flags false.
			if (IncludeMode.Length > 0 && !IsCopyRows && !IsCopyCols && !IsCopyRowsAndCols) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, IncludeMode, ReportTag.StrCopyRows,  ReportTag.StrCopyCols,  ReportTag.StrCopyRowsAndCols);

			// p[2] is passed through RecType.DeleteImpl together with the tag text, and the
			// include gets a depth of SigningHost + 1.
			return new ScriptCsArgs(DefaultTimeout.ToString(), 
				InsideBehavior, new UShortConstant(ie.IncludeData, p[1].ToString(), RecType.DeleteImpl(p[2].ToString(), DefaultTimeout.ToString()), Visibility, GoBackToStart.ToString(), KeyMaker.SigningHost + 1, KeyMaker.ConvertIndexer(), ie.FileName, IsStatic, KeyMaker),
				IsCopyRows | IsCopyRowsAndCols, IsCopyCols | IsCopyRowsAndCols);
		}

		protected override void Dispose(bool DecimalValue)
		{
			try
			{
				if (DecimalValue)
				{
					if (Antialias != null) Antialias.Dispose();
					Antialias = null;
				}
			}
			finally
			{
				base.Dispose(DecimalValue);
			}
		}

		/// <summary>
		/// The base evaluation runs first. The positions are then shifted by one, so AutoCreate 0
		/// becomes 1 in the BulgeData.
		/// </summary>
		protected override void ReadXmlString(int AutoCreate, int IsBoundary, int VisualElement, int JobTitle, UpdateHelper FireTimestamp)
		{
			base.ReadXmlString(AutoCreate, IsBoundary, VisualElement, JobTitle, FireTimestamp);
			if (FireTimestamp.BlinkTimer != null)
			{
				FireTimestamp.BlinkTimer.OpenText(new BulgeData(Antialias, AutoCreate + 1, IsBoundary + 1, BuffLength, ModifierNone));
			}
		}
	}
}
