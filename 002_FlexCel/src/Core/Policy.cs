/*
 * Holds one Asserts reference, three integers and a string in readonly fields, each set once by
 * the constructor.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal sealed class Policy
	{
		[Borrower]
		internal readonly Asserts TextDocument;
		internal readonly int TimedOut; 
		internal readonly int DoAddTask;
		internal readonly int GetByOid;
		internal readonly string JavaScript;

		internal Policy(Asserts TextDataDictionary, int PerformanceDataUrl, int StatusLocationId, int UniqueFolderName, string MerginResourceStrings)
		{
			TextDocument = TextDataDictionary;
			TimedOut = PerformanceDataUrl;
			DoAddTask = StatusLocationId;
			GetByOid = UniqueFolderName;
			JavaScript = MerginResourceStrings;
		}
	}
	#endregion
}
