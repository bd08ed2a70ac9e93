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
		internal IDbDataAdapter TypeDict;
		internal IDbCommand EndValue;
		internal System.Globalization.CultureInfo DefaultCulture;
		internal bool ClassToken;

        internal TDataAdapterInfo(IDbDataAdapter adapter, System.Globalization.CultureInfo culture, bool destroyOnError)
		{
			TypeDict = adapter;
			DefaultCulture = culture;
			this.ClassToken = destroyOnError;
		}

		internal TDataAdapterInfo(IDbCommand command, System.Globalization.CultureInfo culture, bool destroyOnError)
		{
			EndValue = command;
			DefaultCulture = culture;
			this.ClassToken = destroyOnError;
		}
	}
}
