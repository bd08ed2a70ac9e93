/*
 * Holds a string array, an object and a flag that defaults to false.
 */
namespace FlexCel.Report
{
	internal class RegSym
	{
		internal string[] TableJoins;
		internal object NamingBuilder;

		internal bool NewIn2;

		public RegSym(string[] Value1, object ErrLineNum)
		{
			TableJoins = Value1;
			NamingBuilder = ErrLineNum;
			NewIn2 = false;
		}

		public RegSym(string[] GetFileArguments, object CRequest, bool IsRowUnique)
		{
			TableJoins = GetFileArguments;
			NamingBuilder = CRequest;
			NewIn2 = IsRowUnique;
		}

		/// <summary>
		/// Returns a new instance with the flag set to true; it shares the same array and object
		/// references.
		/// </summary>
		internal RegSym TestLength7()
		{
			return new RegSym(TableJoins, NamingBuilder, true);
		}        
	}
}
