/*
 * Holds the shared state of field-based functions: a column index, optional value and filter
 * contexts, and the expression text used in error messages. GivenBundle reads a record's value
 * either from the value expression or from a column. ResolveMember applies the optional filter and
 * requires it to produce a boolean.
 */
using FlexCel.Core;
using FlexCel.Report.DataMaps;

namespace FlexCel.Report
{
    internal abstract class FieldProjector : FuncBuilder
	{
		#region Variables
		protected int Breakpoints;
		protected UnaryPixelOp InvalidHubMode;
		protected ResolveContext Ptrtype;
		protected ResolveContext Occupancy;
		/// <summary>
		/// BinaryData is the text named in the error raised when the filter does not yield a
		/// boolean.
		/// </summary>
		protected string BinaryData;
		#endregion

		#region Constructor
		protected FieldProjector(string DateTimeLocal, TOneCellValue Opened, UnaryPixelOp HttpPrefixes, int ConceptId, ResolveContext DataPath, ResolveContext Defines, string ProgressDialog, TValueType TypeCharacter):
			base(DateTimeLocal, TypeCharacter, -1)
		{
			Breakpoints = ConceptId;
			InvalidHubMode = HttpPrefixes;
			Ptrtype = DataPath;
			Occupancy = Defines;
			BinaryData = ProgressDialog;
		}
		#endregion

		#region Methods
		protected object GivenBundle(BsonObjectId EndCharacters, int EqualsSign, int OriginalEvent, int FormName, int MaximumLength, XmlFoldStart FallbackValue)
		{
			// A value expression takes precedence; the column index is used only when Ptrtype is
			// null.
			if (Ptrtype != null)
			{
				return Ptrtype.CreateEvents(EqualsSign, OriginalEvent, FormName, MaximumLength, FallbackValue.FullVersion, FallbackValue.DesaturateOp);
			}

			int ProtocolName = GetPoints1(FallbackValue);
			return EndCharacters.GetHTMLLog(ProtocolName);
		}

		protected int GetPoints1(XmlFoldStart IsDeferred)
		{
			// A non-negative index is shifted by DesaturateOp, so 2 with an offset of 3 gives 5; a
			// negative index is returned unchanged.
			if (Breakpoints >=0)
				return Breakpoints + IsDeferred.DesaturateOp;

			return Breakpoints;
		}

		/// <summary>
		/// Returns false if no filter has been found or the filter has returned true.
		/// </summary>
		protected bool ResolveMember(BsonObjectId ServicePath, int NullableEnum, int Lightness, int ExitFlag, int InitCount, XmlFoldStart AccountKey)
		{
			if (Occupancy == null) return false;

			object PostSubmissions = Occupancy.CreateEvents(NullableEnum, Lightness, ExitFlag, InitCount, AccountKey.FullVersion, AccountKey.DesaturateOp);
			bool TotalDistance;
            // The filter result has to convert to a boolean, and the method returns true only when
            // the filter yields false.
            if (FileActions.InsertItem(PostSubmissions, out TotalDistance))
				return !TotalDistance;

            // Any other result is reported together with BinaryData, and the method then returns
            // false.
            FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, BinaryData);
			return false;
		}
		#endregion
	}
}
