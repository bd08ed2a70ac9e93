/*
 * Formats a number as currency text in the current culture, with an optional digit count (default
 * 2) read before the value itself. The count is capped at 127 and clamped to 0..15 for the .NET
 * format string; digits above 15 are added as trailing zeros.
 */
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class IndexStreams: TFunctionToken
	{

		internal IndexStreams(int IsBinary, TParsedTokenKind FSNormalize, TFunctionAndCache MailSourceType): base(IsBinary, FSNormalize, MailSourceType)
		{
			
		}

		internal override object Evaluate(TParsedTokenList MapValue, TFormulaCellContext ItemType, TRangeAggregator BoundType, TEvalState SslSettings, TEvaluationId ResetPeriod)
		{
			int CorePath = 2;
			if (FArgCount > 1)
			{
				object DbCommandOptions0 = MapValue.EvaluateNext(ItemType, SslSettings, ResetPeriod);
				if (DbCommandOptions0 is TFlxFormulaErrorValue) return DbCommandOptions0;
				if (!TParsedToken.SpecTestSub(DbCommandOptions0, out CorePath, out TFlxFormulaErrorValue CalculateInternal1)) return CalculateInternal1;
			}

			// Only the upper bound is rejected here. A negative count passes on, is formatted as
			// C0, and still goes unclamped to WithDialect.
			if (CorePath > 127) return TFlxFormulaErrorValue.ErrValue;

			object HttpRequest0_3 = MapValue.EvaluateNext(ItemType, SslSettings, ResetPeriod);
			if (HttpRequest0_3 is TFlxFormulaErrorValue) return HttpRequest0_3;

			double GetConfigString1_4 = 0;
			if (!TParsedToken.TryHandleChar(HttpRequest0_3, out GetConfigString1_4, ItemType.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			int ConnectionString6_6 = CorePath;
			if (ConnectionString6_6 < 0) ConnectionString6_6 = 0;
			if (ConnectionString6_6 > 15) ConnectionString6_6 = 15;

			GetConfigString1_4 = TParsedToken.WithDialect(GetConfigString1_4, CorePath);

			// CurrentCulture can be read-only, so a clone is changed instead. The
			// negative-currency pattern is overridden only when FlxConsts.Ambdata is v97_2003.
			CultureInfo Blem3_2 = (CultureInfo)CultureInfo.CurrentCulture.Clone();
			if (FlxConsts.Ambdata == TExcelVersion.v97_2003) Blem3_2.NumberFormat.CurrencyNegativePattern = 12;

			string FileTransfer6_4 = GetConfigString1_4.ToString("C" + ConnectionString6_6.ToString(CultureInfo.InvariantCulture), Blem3_2);

			// Counts above 15 are padded: a count of 17 formats with C15 and appends "00".
			if (CorePath > ConnectionString6_6)
				FileTransfer6_4 += new string('0', CorePath - ConnectionString6_6);

			return FileTransfer6_4;
		}
	}
}
