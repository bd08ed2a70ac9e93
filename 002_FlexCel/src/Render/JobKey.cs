using FlexCel.Core;
#if (MONOTOUCH || ANDROID)
using FlexCel.Mobile;

#else


#endif

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global

namespace FlexCel.Render
{
	internal class JobKey
	{
		internal THeaderAndFooterPos IdConvention;
		internal string Forwarder;
		internal string Thisadjust;
		internal bool Prepares3;
		internal THtmlImageFormat MinFlushDelay;

		internal JobKey(THeaderAndFooterPos AttributeIs, string ContractResults, bool Attribs, THtmlImageFormat ProcessHtml, string EnrichObject)
		{
			IdConvention = AttributeIs;
            Forwarder = ContractResults;
            Prepares3 = Attribs;
            MinFlushDelay = ProcessHtml;
            Thisadjust = EnrichObject;
        }
	}
}
