/*
 * Holds a names array, a value and a flag that is false unless set.
 */
namespace FlexCel.Report
{
	internal class FloatConstant
	{
		internal string[] TotalCount;
		internal object ShowNextEvent;
		internal bool CountryLabel;

		public FloatConstant(string[] Names, object Value)
		{
			TotalCount = Names;
			ShowNextEvent = Value;
			CountryLabel = false;
		}

		public FloatConstant(string[] Names, object Value, bool Flag)
		{
			TotalCount = Names;
			ShowNextEvent = Value;
			CountryLabel = Flag;
		}
	
		/// <summary>
		/// The copy shares TotalCount and ShowNextEvent with this instance; only the flag is set to
		/// true.
		/// </summary>
		internal FloatConstant GetValueAsLong()
		{
			return new FloatConstant(TotalCount, ShowNextEvent, true);
		}

	}
} //namespace
