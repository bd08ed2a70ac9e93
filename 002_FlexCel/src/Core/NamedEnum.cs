namespace FlexCel.Core
{
    /// <summary>
    /// This is a instance for the ExcelLeftFunction function.
    /// </summary>
    internal sealed class NamedEnum : QueuedHandler
    {
        internal NamedEnum(int realArgCount, TParsedTokenKind args, TFunctionAndCache function): base(realArgCount, args, function)
        {	
		}

		internal override object Command1(string str, int length)
		{
			// Asking for more characters than the text has returns the whole text.
			if (str.Length > length) return str.Substring(0, length);
			return str;
		}
	}
}
