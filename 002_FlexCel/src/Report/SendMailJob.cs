/*
 * Holds one data source, either a data adapter or a command, together with a culture and a flag.
 * Each constructor sets only one source, so the other field stays null and callers must check
 * which one is present.
 */
#region Using directives

using System.Globalization;
using System.Data;

#endregion

namespace FlexCel.Report
{
	internal class SendMailJob
	{
        internal IDbDataAdapter Adapter;
		internal IDbCommand Command;
    	internal CultureInfo Info;
	    internal bool FullDataType;
        
        internal SendMailJob(IDbDataAdapter adapter, CultureInfo locale, bool flag)
        {
            this.Adapter = adapter;
            this.Info = locale;
            this.FullDataType = flag;
        }
        internal SendMailJob(IDbCommand command, CultureInfo locale, bool flag)
        {
            this.Command = command;
            Info = locale;
            FullDataType = flag;
        }
	}
}
