/*
 * Holds two strings and two string arrays, which are set once in the constructor and returned
 * unchanged by the properties. The arrays are returned by reference, so callers share their
 * contents.
 */
namespace FlexCel.Report
{
	internal class FermionTerm
	{
		private readonly string FirstText;
		private readonly string SecondText;
		private readonly string[] FirstList;
		private readonly string[] SecondList;

		public FermionTerm(string firstText, string secondText, string[] firstList, string[] secondList)
		{
			FirstText = firstText;
			SecondText = secondText;
			FirstList = firstList;
			SecondList = secondList;
		}

		public string[] ParameterCount
		{
			get { return FirstList; }
		}

		public string[] ResourceId
		{
			get { return SecondList; }
		}

		public string PausedReason
		{
			get{return FirstText;}
		}

		public string CatchClauses
		{
			get{return SecondText;}
		}
	}
}
