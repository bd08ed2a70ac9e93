/*
 * Holds pairs of report values with two related settings, and evaluates a report value to a
 * number. TryCatch.MoveCaretLeft forwards to SparkleUser.ProcessSetting. That method returns 0 for
 * a null value and otherwise evaluates the value at position zero against the given workbook,
 * converting the result with the current culture. ParamProps stores a string array and a value
 * with a flag, and LeafNestTypeEx splits a string on a separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TryCatch
	{
		internal UserBlendOp EventTypes;
		internal Purchase ReadImmediate;

		internal TOneCellValue NewBsonDouble;
		internal TOneCellValue CachedReads;

		internal TryCatch(UserBlendOp IsByRef, Purchase AsByteArray, TOneCellValue ServiceCtor, TOneCellValue Localities)
		{
			EventTypes = IsByRef;
			ReadImmediate = AsByteArray;
			NewBsonDouble = ServiceCtor;
			CachedReads = Localities;
		}

		internal static double MoveCaretLeft(ExcelFile FindCoffeeShop, TOneCellValue ClassMap)
		{
			return SparkleUser.ProcessSetting(FindCoffeeShop, ClassMap);
		}
	}

	internal class SparkleUser
	{
		internal Yammer ClauseRole;
		internal Yammer Unlimited;

		internal TOneCellValue Populate;
		internal TOneCellValue SearchMode;

		internal SparkleUser(Yammer Jobtype, Yammer TokenAccessKey, TOneCellValue OpenImpl, TOneCellValue ShowEventIndex)
		{
			ClauseRole = Jobtype;
			Unlimited = TokenAccessKey;
			Populate = OpenImpl;
			SearchMode = ShowEventIndex;
		}

		internal static double ProcessSetting(ExcelFile JobRunTime, TOneCellValue JoinExpression) 
		{
			if (JoinExpression == null) return 0;
			IndexedNode Start = new IndexedNode() { AllUpper = JobRunTime };
			JoinExpression.ToProper(0, 0, 0, 0, Start);
			return Convert.ToDouble(Start.HTTOPRIGHT, CultureInfo.CurrentCulture);
		}
	}

	internal class ParamProps
	{
		internal string[] NewOffset;
		internal object HtmlAttributes;

		internal bool Orange;

		public ParamProps(string[] NewRangeStop, object TabCount)
		{
			NewOffset = NewRangeStop;
			HtmlAttributes = TabCount;

			Orange = false;
		}

		public ParamProps(string[] AutoReload, object BindByName, bool MessageOrdinal)
		{
			NewOffset = AutoReload;
			HtmlAttributes = BindByName;

			Orange = MessageOrdinal;
		}

		/// <summary>
		/// Returns a new instance with the flag set to true; the array and value are shared with
		/// this instance, not copied.
		/// </summary>
		internal ParamProps ReadGenericArg()
		{
			return new ParamProps(NewOffset, HtmlAttributes, true);
		}
	}
	#region Extensions
	internal static class LeafNestTypeEx
	{
		/// <summary>
		/// Splits on an ordinal separator. Null text or an empty separator gives an empty array,
		/// while empty text gives one empty piece. Empty pieces between separators are kept, but a
		/// trailing separator adds none: "a,,b" gives a, empty, b, and "a," gives only a.
		/// </summary>
		internal static string[] CompileStub(string PossiblyEmpty, string Oridinal)
		{
			if (PossiblyEmpty == null || Oridinal == null || Oridinal.Length == 0)
				return new string[] { };

			List<string> splitted = new List<string>();
			int pos = 0;
			do
			{
				int nextPos = PossiblyEmpty.IndexOf(Oridinal, pos, StringComparison.Ordinal);
				if (nextPos < 0)
					nextPos = PossiblyEmpty.Length;

				splitted.Add(PossiblyEmpty.Substring(pos, nextPos - pos));
				pos = nextPos + Oridinal.Length;
			} while (pos < PossiblyEmpty.Length);

			return splitted.ToArray();
		}

		#endregion
	}
}
