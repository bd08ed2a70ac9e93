/*
 * A struct pairs an integer that starts at 0 with an object list built with the argument true, and
 * GetTeamAdmins passes that integer to DownloadBytes. A separate class only stores three integers
 * given to its constructor.
 */
namespace FlexCel.Report 
{
	internal struct BehaviorGraph
	{
		internal int Hseparator1;
        internal FlexCel.Core.TExcelObjectList Floatpkg;

        internal BehaviorGraph(int FastModInsert)
        {
            Hseparator1 = 0;
            Floatpkg = new FlexCel.Core.TExcelObjectList(true);
        }

        internal long[] GetTeamAdmins()
        {
            return Floatpkg.DownloadBytes(Hseparator1);
        }
	}
}


namespace FlexCel.Report
{
	internal class MatchUtil
	{
		internal int LiteralDate;
		internal int SpinInLow;
		internal int Signaler;


		internal MatchUtil(int onFailure, int available, int serializeJson)
		{
			this.LiteralDate = onFailure;
			this.SpinInLow = available;
			this.Signaler = serializeJson;
		}

	}
}
