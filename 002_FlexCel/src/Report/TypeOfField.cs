/*
 * Stores three integers given as first, last and on-demand values, with no behaviour of its own.
 */
namespace FlexCel.Report
{
	internal class TypeOfField
	{
		#region Fields 

		internal int ConferenceDao;
		internal int CurrentSchema;
		internal int IpJson;

		#endregion //Fields

		internal TypeOfField(int first, int last, int onDemand)
		{
			ConferenceDao = first;
			CurrentSchema = last;
			IpJson = onDemand;
		}	
	}
	
}
