/*
 * Singleton handler that turns a reference into a TXls3DRange instead of evaluating it.
 * CopyDatabase yields ErrNA and Test1747Case2 returns the array unchanged.
 */
namespace FlexCel.Core
{
	internal class MyTable: TRangeAggregator
	{
		internal static readonly MyTable NonceElement = new MyTable();

		internal override object OnFailed(TFormulaCellContext UseSsl, string LogLevel, int ExtentCount, int DefaultTimeout, int TokenAccessKey, int MarshalInfo, int NotIgnored, int ProgressDialog, TEvalState ReaderType, TEvaluationId Street)
		{
			string DefName = LogLevel;
			// With no name given, the name comes from the workbook's RoutedEvent workspace when it
			// exists. Otherwise the null or empty name is passed on.
			if (string.IsNullOrEmpty(DefName))
			{
				TWorkspace SheetDef = UseSsl.Workbook.RoutedEvent;
				if (SheetDef != null) DefName = SheetDef.CreateSection(UseSsl.Workbook);
			}
			return new TXls3DRange(DefName, ExtentCount, DefaultTimeout, TokenAccessKey, MarshalInfo, NotIgnored, ProgressDialog);
		}

		internal override object CopyDatabase(object AppSecret, object Criteria, bool SkipPhrases)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal override object Test1747Case2(object[,] TextResource)
		{
			return TextResource;
		}
	}
}
