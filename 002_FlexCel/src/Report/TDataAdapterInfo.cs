using System.Data;
using FlexCel.Core;

#if (MONOTOUCH || ANDROID)
using Color = System.Drawing.Color;
#elif (MACOS)
using Color = System.Drawing.Color;
#else
using Color = System.Drawing.Color;
#endif

namespace FlexCel.Report
{
    internal class TDataAdapterInfo
	{
		internal IDbDataAdapter Adapter;
		internal IDbCommand Command;
		internal System.Globalization.CultureInfo Locale;
		internal bool ClassToken;

        internal TDataAdapterInfo(IDbDataAdapter adapter, System.Globalization.CultureInfo culture, bool destroyOnError)
		{
			Adapter = adapter;
			Locale = culture;
			this.ClassToken = destroyOnError;
		}

		internal TDataAdapterInfo(IDbCommand command, System.Globalization.CultureInfo culture, bool destroyOnError)
		{
			Command = command;
			Locale = culture;
			this.ClassToken = destroyOnError;
		}
	}
}
