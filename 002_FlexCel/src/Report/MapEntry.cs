/*
 * Holds a constant value for a property node and replaces carriage returns in strings with spaces,
 * so "a\r\nb" becomes "a \nb". RunProcess writes the value and CbStkMax to the output without
 * calling the base step.
 */
namespace FlexCel.Report
{
	internal class MapEntry : FileParameter
	{
		internal object WriteThrough;
		internal MapEntry(string SafeMode, TOneCellValue Recoverable, object HasVariables, int Restarted): base(SafeMode, TValueType.Property, Restarted)
		{
			object val = HasVariables;
			string str = val as string;
			if(str != null && str.IndexOf('\r') >= 0)
			{
				val = str.Replace('\r', ' ');
			}
			this.WriteThrough = val;
		}

        protected override void RunProcess(int DoToken, int EnableSsl, int InsideBehavior, int IsTraceEnabled, PersonTwo EffectiveName)
		{
			EffectiveName.Parentheses = this.WriteThrough;
			EffectiveName.Secret = CbStkMax;
		}
	}
}
