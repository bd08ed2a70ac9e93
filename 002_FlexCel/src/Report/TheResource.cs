/*
 * Joins the values of a detail dataset's rows into one string. LengthWorks parses up to four
 * parts: dataset and column, separator, an optional per-row value expression and an optional row
 * filter. ReadXmlString walks every row, skipping filtered rows and null or skipped values. It
 * appends the text of the remaining values with the separator between them.
 */
using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Joins a group of values into a single string.
	/// </summary>
	internal class TheResource: AlwaysTrue
	{
        private readonly string TcpPortEnv;

        private TheResource(string ByteBuffer, TOneCellValue CompiledType, PullOperation CurrentChunk, int ReturnTo, DialogTrace RelativeUrl, DialogTrace LongValue, string StorageSize, string Handled, TValueType ExtentHeight)
            : base(ByteBuffer, CompiledType, CurrentChunk, ReturnTo, RelativeUrl, LongValue, StorageSize, ExtentHeight)
        {
            this.TcpPortEnv = Handled;
        }

        internal static ReadIndexStats LengthWorks(ExcelFile DocumentLength, SetterBinder IsObsolete, int AnotherThing, TOneCellValue SimpleVersion, TRichString MyMessages, TRichString HasGet, PullOperation EnumProperty, FlexCelReport BigNumber)
        {
            TRichString[] InvalidReason = new TRichString[4];
            RecType.ListTemplates(MyMessages, HasGet, InvalidReason, true);
            OrderStatusDto.HandleTake(InvalidReason[0], out string AggregatedDataset, out string ColumnResult, out TRichString ColumnError, InvalidReason[2] != null);


            // A missing second part gives a single space as the separator; a given part is passed
            // through OnStateChange and converted with the invariant culture.
            string Separator = InvalidReason[1] == null ? " " : Convert.ToString((string)RecType.OnStateChange(InvalidReason[1]), CultureInfo.InvariantCulture);

            PullOperation DetailSet = BigNumber.BeforeScenario(EnumProperty, AggregatedDataset, (string)MyMessages);


            DialogTrace FilterExp = null;
            // As in ElementAuto, a non-blank third part becomes the per-row value expression and a
            // non-blank fourth part the filter; with an expression, no column index is looked up.
            if (InvalidReason[2] != null && InvalidReason[2].ToString().Trim().Length > 0)
            {
                FilterExp = new DialogTrace(InvalidReason[2].ToString(), DocumentLength, DetailSet, BigNumber, IsObsolete);
            }

            DialogTrace FdDimCaption = null;
            if (InvalidReason[3] != null && InvalidReason[3].ToString().Trim().Length > 0)
            {
                FdDimCaption = new DialogTrace(InvalidReason[3].ToString(), DocumentLength, DetailSet, BigNumber, IsObsolete);
            }


            int FieldIndex = -1;
            if (FilterExp == null)
                FieldIndex = DetailSet.ModeKind.ReadKey(ColumnResult);

            return new TheResource(Convert.ToString((string)MyMessages, CultureInfo.CurrentCulture), SimpleVersion,
                DetailSet, FieldIndex,
                FilterExp, FdDimCaption, FlexCel.Core.Logger.MakeResult(InvalidReason[2]), Separator, TValueType.Aggregate);
        }

	
		protected override void  ReadXmlString(int IgnoreProxy, int OkCommand, int IsCData, int DummyProp, UpdateHelper ParseUseMaster)
		{
			// The result is tagged with this reference before any rows are read.
			ParseUseMaster.NodeFactory=this.LockSlim;
			EventModel UpdateIndex = this.RelativeUri.ModeKind;
			UpdateIndex.MinimiseClick();
			UpdateIndex.FindError();
            var t = new System.Text.StringBuilder();
            bool FirstRowProcessed = true;
			while(!UpdateIndex.ContainsDate())
			{
                try
                {
                    if (this.ValidateBytes(UpdateIndex, IgnoreProxy, OkCommand, IsCData, DummyProp, ParseUseMaster))
                        continue;
                    object o = this.SaveChanges(UpdateIndex, IgnoreProxy, OkCommand, IsCData, DummyProp, ParseUseMaster);
                    if (FlexCel.Core.Address.WriteAclRoles(o) || o == null) continue;
                    // The separator goes before every appended value except the first, so values
                    // a, null, b with separator ", " give "a, b"; a null separator joins them with
                    // nothing between.
                    if (!FirstRowProcessed && this.TcpPortEnv != null)
                    {
                        t.Append(this.TcpPortEnv);
                    }
                    t.Append(o.ToString());
                    FirstRowProcessed = false;
                }
                finally
                {
                    UpdateIndex.NestedGenerics(); //if we skip a record just continue with the next one
                }
			}
			// With no rows, or with every row skipped, the result is an empty string.
			ParseUseMaster.FdReservedMask=t.ToString();
		}
	}
}
