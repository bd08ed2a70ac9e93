namespace FlexCel.Core
{
    /// <summary>
    /// This is a instance for the ExcelRight function
    /// </summary>
    internal sealed class SortByDocument : QueuedHandler
    {
        internal SortByDocument(int realArgCount, TParsedTokenKind args, TFunctionAndCache function): base(realArgCount, args, function)
        {	
		}

		internal override object Command1(string str, int length)
		{
			// Takes the last length characters, e.g. "abcdef" with 2 gives "ef".
			if (str.Length > length) return str.Substring(str.Length - length, length);
			return str;
		}
	}
}
