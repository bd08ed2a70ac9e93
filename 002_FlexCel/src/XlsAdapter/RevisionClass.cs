/*
 * Holds four strings set once by the constructor. All fields are readonly, so they keep the values
 * the instance was built with.
 */
namespace FlexCel.XlsAdapter
{
    internal class RevisionClass
	{
		internal readonly string Defaulto;
		internal readonly string TheRegistry;
		internal readonly string GotoRemoval2;
		internal readonly string HaveName;
		
		internal RevisionClass(string PreviousPage, string RouteParam, string IntProperty3, string RuleType)
		{
			Defaulto = PreviousPage;
			TheRegistry = RouteParam;
			GotoRemoval2 = IntProperty3;
			HaveName = RuleType;
		}
    }
}
