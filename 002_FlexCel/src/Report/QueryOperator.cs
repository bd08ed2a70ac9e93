/*
 * Holds a name array, a properties object and a flag that defaults to false. TestInnerEnum returns
 * a new instance that shares the same array and object, with the flag set to true.
 */
namespace FlexCel.Report
{
	internal class QueryOperator
	{
		internal string[] Package;
		internal object ShowVersionEnv;
		internal bool TabSize;

		public QueryOperator(string[] name,  object properties)
		{
			this.Package = name;
			this.ShowVersionEnv = properties;
			TabSize = false;
		}


		public QueryOperator(string[] name, object properties, bool p)
		{
			this.Package = name;
			this.ShowVersionEnv = properties;
			TabSize = p;
		}

		internal QueryOperator TestInnerEnum()
		{
			return new QueryOperator(Package, ShowVersionEnv, true);
		}
	}
}
