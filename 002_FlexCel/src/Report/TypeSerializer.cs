/*
 * Abstract base for report values that read either from a source column or from an OutVar
 * expression. An optional ConnectionId expression acts as a boolean filter, and its error message
 * names Finder.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal abstract class TypeSerializer: CSharpParser
	{
		#region Fields
		protected int ExampleType;
		protected CookieValue CopyUnknownId;
		protected FubuRuntime OutVar;
		protected FubuRuntime ConnectionId;
		protected string Finder;
		#endregion

		#region Constructors
		protected TypeSerializer(string HtmlAttributes, TOneCellValue PropertyA, CookieValue HttpMethods, int Collection, FubuRuntime HookFormSubmit, FubuRuntime IsVector, string FirstRun, TValueType ExtraData) :
			base(HtmlAttributes, ExtraData, -1)
		{
			ExampleType = Collection;
			CopyUnknownId = HttpMethods;
			OutVar = HookFormSubmit;
			ConnectionId = IsVector;
			Finder = FirstRun;
		}

		#endregion

		protected object SetOffset(FileUtil InsertionTime, int PreProperty, int DependencyType, int ParsedValue, int MethodFlags, AdoOptions ProcessedItems)
		{
			if (OutVar != null)
				return OutVar.NotifyResumed(PreProperty, DependencyType, ParsedValue, MethodFlags, ProcessedItems.Salary, ProcessedItems.DocumentsList);

			int i = GetUserState(ProcessedItems);

			return InsertionTime.GetServices(i);
		}

		protected int GetUserState(AdoOptions FillText)
		{
			// A negative ExampleType is kept as is; otherwise it is offset by DocumentsList, so
			// ExampleType 2 with DocumentsList 3 gives index 5.
			int i = ExampleType < 0 ? ExampleType: ExampleType + FillText.DocumentsList;

			return i;
		}

		protected bool ReadXmlString(FileUtil OnlyInB, int Charset, int CorFunction, int IsStartTag, int RParToken, AdoOptions ScriptArgs)
		{
			// Without a ConnectionId nothing is filtered out. With one, the result is true only
			// when the expression returns false, and any non-boolean result throws.
			if ( ConnectionId == null) return false;

			object ob = ConnectionId.NotifyResumed(Charset, CorFunction, IsStartTag, RParToken, ScriptArgs.Salary, ScriptArgs.DocumentsList);

			bool result;
			if (ConsoleRunner.WritePrepare(ob, out result))
				return !result;

			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, Finder);
			return false;
		}
	}
}
