/*
 * Implements ConcatAggregate, joining one value per dataset record into a single string. The
 * factory splits the arguments into at most four parts: the dataset and field reference, the
 * separator, an optional per-record value expression and an optional per-record filter. It
 * resolves the dataset through the report. At evaluation it walks the dataset's records, skips
 * those the inherited filter rejects, takes each value from the expression or from the field
 * column, and appends kept values with the separator placed only between them.
 */
using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// ConcatAggregate(dataset.field, separator [, expression [, filter]]).
	/// </summary>
	internal class DockItemStatus: MockLambda
	{
		/// <summary>
		/// Separator placed between consecutive appended values.
		/// </summary>
		private readonly string FormPost;

		private DockItemStatus(string BodyHandler, TOneCellValue ExceptionRef, Sprite IsEventBus, int BinaryValue, FakeScheduler Permanant, FakeScheduler InvalidDSig, string StoreColor, string AssetsDir, TValueType IsUndecided): base(BodyHandler, ExceptionRef, IsEventBus, BinaryValue, Permanant, InvalidDSig, StoreColor, IsUndecided)
		{
			FormPost = AssetsDir;
		}

		internal static ResolveOptions ToJsonBytes(ExcelFile OriginalBar, CInt32Id IsProbingOnly, int RankCodeKey, TOneCellValue NullByteArray, TRichString DataTypeValue, TRichString ValueProvider, Sprite BackContent, FlexCelReport Param1)
		{
			TRichString[] aa = new TRichString[4];

			TextboxHelper.GetForeignKey(DataTypeValue, ValueProvider, aa, true);

			string IndexFirst; string crit_range;
			TRichString HasNumberOld;
			HmacAlgorithms.GetMock(aa[0], out IndexFirst, out crit_range, out HasNumberOld, aa[2] != null);

			// With no separator argument a single space is used.
			string p_separator = aa[1] == null ? " " : Convert.ToString(TextboxHelper.SendLocation(aa[1]), CultureInfo.InvariantCulture);

			Sprite SQL_TraceOn = Param1.SetInModule(BackContent, IndexFirst, (string)DataTypeValue);

			FakeScheduler p_filter = null;
			// A non-blank third argument becomes the per-record value expression; the base class
			// uses it in place of the field column.
			if (aa[2] != null && aa[2].ToString().Trim().Length > 0)
			{
				p_filter = new FakeScheduler(aa[2].ToString(), OriginalBar, SQL_TraceOn, Param1, IsProbingOnly);
			}
			FakeScheduler p_duplicates = null;
			// A non-blank fourth argument becomes the per-record filter checked through
			// RemoveRecord.
			if (aa[3] != null && aa[3].ToString().Trim().Length > 0)
			{
				p_duplicates = new FakeScheduler(aa[3].ToString(), OriginalBar, SQL_TraceOn, Param1, IsProbingOnly);
			}
			int NoProdServer = -1;
			// A field column index is looked up only when there is no value expression. Otherwise
			// it stays -1, which NumberCast returns unchanged.
			if (p_filter == null) NoProdServer = SQL_TraceOn.HasEvents.NewObj(crit_range);

			// The third argument's text is kept so the base class can name it in the error raised
			// when the filter does not return a boolean.
			return new DockItemStatus(Convert.ToString(DataTypeValue, CultureInfo.CurrentCulture), NullByteArray, SQL_TraceOn, NoProdServer, p_filter, p_duplicates, aa[2] == null ? null : aa[2].LastSearch2(), p_separator, TValueType.Aggregate);
		}

		protected override void DumpOptions(int IsNative, int IntentName, int AddressType, int SeatInfo, ExecutionState Routes)
		{
			// GenResult and CreateRequest are called on the dataset before the loop that reads
			// records until GetPeopleAsync returns true.
			Routes.ConstantsID = AzureAccess;
			var Stn = VboxInputSpin.HasEvents;
			Stn.GenResult();
			Stn.CreateRequest();

			var Res = new StringBuilder();
			bool First = true;
			while(!Stn.GetPeopleAsync())
			{
				try
				{
					if (RemoveRecord(Stn, IsNative, IntentName, AddressType, SeatInfo, Routes)) continue;

					object Value = MakeReference(Stn, IsNative, IntentName, AddressType, SeatInfo, Routes);
					// Values for which EnsureCapacity() is true are left out and do not trigger a
					// separator. For kept values "x", "y", "z" and separator ", " the result is
					// "x, y, z".
					if (!Value.EnsureCapacity() && Value != null)
					{
						if (!First && FormPost != null)
							Res.Append(FormPost);
						Res.Append(Value.ToString());
						First = false;
					}
				}
				finally
				{
					// FileTouched runs in finally, so the dataset advances even when a record is
					// skipped by continue or its evaluation throws.
					Stn.FileTouched();
				}
			}
			Routes.OnesComplement = Res.ToString();
		}
	}
}
