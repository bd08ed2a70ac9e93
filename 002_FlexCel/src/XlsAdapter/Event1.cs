/*
 * Plain data holder: the constructor copies a string, three integers and three object references
 * into fields, and DueTime starts at false.
 */
namespace FlexCel.XlsAdapter

{
	internal class Event1

	{
		internal string TrackerRaw;
		internal int CbSyms;
		internal int SutProvider;
		internal int Ldsfld;
		internal bool DueTime;
		internal SimpleTrigger NonMethod;
		internal DbUtil Route;
		internal SeatCreated Terminating;

		internal Event1(string Negotiate,  int BackTitle, int DetailKey, int CloseInput, SimpleTrigger Valufffff, DbUtil PreField, SeatCreated VisitorPlugins)
		{
			TrackerRaw = Negotiate;
			CbSyms = BackTitle;
			SutProvider = DetailKey;
			Ldsfld = CloseInput;
			DueTime = false;
			NonMethod = Valufffff;
			Route = PreField;
			Terminating = VisitorPlugins;
		}
	}
}
