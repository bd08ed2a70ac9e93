using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Security.Cryptography;

#if (SILVERLIGHT_BUILD)
using FlexCel.XlsAdapter;
using FlexCel.XlsAdapterSilverlight;
#else
using FlexCel.XlsAdapter;
#endif



namespace FlexCel.Core
{
	internal class OptionType
	{
		public System.Collections.Generic.List<string> IsMap12Bytes = new List<string>();
		public System.Collections.Generic.List<string> RuleSetDict = new List<string>();
		public System.Collections.Generic.List<string> TrueStatement = new List<string>();
		public Dictionary<int, CloneContext> Reader4 = new Dictionary<int, CloneContext>();
		internal TwistData AddToCatalog = new TwistData();
	}
}
