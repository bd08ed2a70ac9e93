/*
 * Builds and evaluates a lookup node that reads one cell of a data source by row and column.
 * IsMacro splits the tag text into up to four parts: a key, an optional row expression, a column
 * expression and an optional default value. It then finds a Snippet in the OnExpression chain
 * whose DroppedDups matches the key, or creates and registers one. MatchStloc resolves the row
 * from CurveR, or from NewItems.ExpirationDate when there is no row expression. It resolves the
 * column as a number or as a name through EnsureEditable, and stores the CreateTypeList result, or
 * Scalar when the position is out of range.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class AstType : WhitespaceNode
	{
        #region Tokens
		protected Snippet ExecutionDelay;
		protected SubDest2 RoutedEvent;
		protected SubDest2 CurveR;
		private TRichString Scalar;
        #endregion

		protected AstType(string JobDataMap, TOneCellValue LineContent, Snippet VolumeInfo, SubDest2 Department, SubDest2 RefreshToken, TRichString AsGuid, TValueType RegisterMap)
            : base(JobDataMap, RegisterMap, -1)
        {
			this.ExecutionDelay = VolumeInfo;
            this.RoutedEvent = RefreshToken;
			this.CurveR = Department;
            this.Scalar = AsGuid;
        }

        internal static WhitespaceNode IsMacro(ExcelFile AffectedEntity, RESTCommand OnDeserialized, int MySyntaxErrors, TOneCellValue Website, TRichString IsCheckable, TRichString PackingJsFile, Snippet OnExpression, FlexCelReport FillColor)
        {
            // Four slots are filled by BindSetMember; slots 0 to 2 must be present, while slot 3,
            // the default, may stay null.
            TRichString[] Src = new TRichString[4];
			GenericContext.BindSetMember(IsCheckable, PackingJsFile, Src, true);
            if (Src[0] == null || Src[1] == null || Src[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsCheckable.ToString());
            string DataKey = Src[0].ToString().Trim();
            string Metadata = Src[1].ToString().Trim();
            string IsSource = Src[2].ToString().Trim();
            // The middle argument may be empty after trimming; that only means no row expression
            // is built (FatherCompanyName stays null).
            if (DataKey.Length == 0 || IsSource.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsCheckable.ToString());
			Snippet Fuji = OnExpression;
            // The loop has no body: it walks the chain through QuotedValue until DroppedDups
            // equals the key under a case-insensitive current-culture comparison, or the chain
            // ends.
            for (; Fuji != null && !StringComparer.CurrentCultureIgnoreCase.Equals(Fuji.DroppedDups, DataKey); Fuji = Fuji.QuotedValue) 
            {
            }

            // A match without NewItems is treated like no match, so a fresh Snippet over the key's
            // FindSource result replaces it and is passed to DoSquare.
            if (Fuji == null || Fuji.NewItems == null)
			{
                AXmlParser DataForThisRow = FillColor.FindSource(DataKey, DataKey);
				Fuji = new Snippet(DataForThisRow.ImportTypeBase(OnExpression, FillColor.Visited, FillColor.CurrentOS), OnExpression, new TXlsCellRange(1, 1, 1, 1), DataKey, Utilities.ByNavigation, false, DataKey, false);
				OnExpression.Political.DoSquare(Fuji);
            }

			SubDest2 FatherCompanyName = string.IsNullOrEmpty(Metadata) ? null : new SubDest2(Metadata, AffectedEntity, OnExpression, FillColor, OnDeserialized);
            SubDest2 PersonHasPhoto = new SubDest2(IsSource, AffectedEntity, OnExpression, FillColor, OnDeserialized);

            return new AstType(Convert.ToString(IsCheckable, CultureInfo.CurrentCulture), Website, Fuji, FatherCompanyName, PersonHasPhoto, Src[3], TValueType.Aggregate);
        }
        protected override void MatchStloc(int Cronexpression, int ViewBag, int Street2, int FallbackValue, ErrorDialog HttpGone) //result should not be used.
        {
            HttpGone.ExceptionType = CaretBrush;

            DebugModeFlag Geany = ExecutionDelay.NewItems;

            // With no row expression the row is ExpirationDate of the data; otherwise the
            // expression is evaluated at the current cell, and any non-double result throws
            // ErrInvalidRow.
            object Src = (this.CurveR == null) ? (double)ExecutionDelay.NewItems.ExpirationDate : this.CurveR.SafePeekString(Cronexpression, ViewBag, Street2, FallbackValue, HttpGone.InstanceName, HttpGone.OutIdx);
            if (!(Src is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, PushOperation.ListBlobsImpl(Src));
            // Convert.ToInt32 on a double rounds to the nearest integer, ties to even, so 2.5
            // gives row 2 and 3.5 gives row 4.
            int rowpos = Convert.ToInt32(Src, CultureInfo.CurrentCulture);

            int colpos = -1;
            object HasFields2 = this.RoutedEvent.SafePeekString(Cronexpression, ViewBag, Street2, FallbackValue, HttpGone.InstanceName, HttpGone.OutIdx);
            if (HasFields2 is double)
            {
                colpos = Convert.ToInt32(HasFields2, CultureInfo.CurrentCulture);
            }
            else
            {
                // A non-numeric column result is turned into text and looked up by name through
                // EnsureEditable.
                colpos = Geany.EnsureEditable(PushOperation.ListBlobsImpl(HasFields2));
            }

            // The column and row bounds both use >=. A position out of range returns the
            // default only when one was given; otherwise the lookup is tried anyway.
            if (rowpos < 0 || rowpos >= Geany.TextBox || colpos < 0 || colpos >= Geany.ReceiveCalls)
            {
                if (this.Scalar != null) 
                {
                    HttpGone.GenericExecute = this.Scalar;
                    return;
                }
            }
            HttpGone.GenericExecute = Geany.CreateTypeList(rowpos, colpos);
        }
    }
}
