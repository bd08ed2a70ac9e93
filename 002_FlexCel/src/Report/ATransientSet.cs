/*
 * Holds a names array, a value and a completion flag, all set directly by the constructors.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;


	internal class ATransientSet
	{
		internal string[] SeqNoComparer;
		internal object FloorTypeName;
		internal bool FindAlongRoute;

		public ATransientSet(string[] names, object value)
		{
			SeqNoComparer = names;
			FloorTypeName = value;
			FindAlongRoute = false;
		}
				
		public ATransientSet(string[] names, object value, bool completed)
		{
			SeqNoComparer = names;
			FloorTypeName = value;
			FindAlongRoute = completed;
		}

		/// <summary>
		/// Builds a copy flagged as completed that shares the same array and value; this instance
		/// stays unchanged.
		/// </summary>
		internal ATransientSet OnCompletion()
		{
			return new ATransientSet(SeqNoComparer, FloorTypeName, true);
		}
	}
}
