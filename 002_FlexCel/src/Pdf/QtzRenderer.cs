using System;
using System.Collections.Generic;
using FlexCel.XlsAdapter;
#if (MONOTOUCH)
using System.Drawing.Drawing2D;
#endif
using ActionJackson = FlexCel.Pdf.ActionJackson;

namespace FlexCel.Pdf
{
	internal class ActionJackson : IComparable
	{
		internal uint CompletionList;
		internal uint Strength;
		internal uint EtagElement;
		internal uint IsImplicit;
		internal uint Graph2;

		internal ActionJackson(uint Overrides, uint Documents, uint CommandScript, uint SmtpPort, uint AutoIndexId)
		{
			CompletionList = Overrides;
			Strength = Documents;
			EtagElement = CommandScript;
			IsImplicit = SmtpPort;
			Graph2 = AutoIndexId;
		}

		public int CompareTo(object IsEmbeded)
		{
			ActionJackson a = IsEmbeded as ActionJackson;
			if (a == null) return -1;
			return Strength.CompareTo(a.Strength);
		}
	}

	internal sealed class LeafArray : List<ActionJackson> { }

	internal sealed class CheckIdRequest : Dictionary<int, int> { }

	internal sealed class VdirInput : Dictionary<uint, int> { }
}
