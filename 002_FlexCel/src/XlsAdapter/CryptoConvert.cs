/*
 * Serves a record's raw bytes as a string cell. The string starts at offset 6, and reading it
 * (VisitRuleSet), testing it (CheckExists), copying it out (GetProfile), sizing it (GetTsiToken)
 * and writing it as XML (FireIn) all skip the same six leading bytes.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// USTR is slightly different than a normal string, because it will never return a continue. 
	/// We need this for the SST. 
	///</summary>
	/// <remarks>XlString methods are overriden here to reflect this differences.</remarks>
	internal sealed class CryptoConvert
		: OPWrapper1
	{
		internal override int InterfaceName 
		{
			get {return 516;}
		}

		internal override byte AddTab()
		{
			return 4;
		}

		private readonly byte[] ReplayMessages;

		internal CryptoConvert(byte[] Detail) : base(Detail) {ReplayMessages = Detail;}

		internal override object VisitRuleSet(ShellService RemoveDevices, ref BotServices ValueString)
		{
			OAuthToken t = new OAuthToken(InterfaceName, ReplayMessages, null);
			int p = 6;
			return new FlexCel.Core.BatchSample(PdbScope.VboxInputSpin, ref t, ref p).FixedValue;
		}

        internal override double CheckExists(out TCellType ProxyUrl, out TFlxFormulaErrorValue RequestLimit)
		{
			ProxyUrl = TCellType.String;
			RequestLimit = TFlxFormulaErrorValue.ErrNA;
			// Yields 0 when ConvertNodes returns 0 for the bytes from offset 6, and 1 otherwise.
			return HomeModule.ConvertNodes(true, ReplayMessages, 6, false, 0) == 0 ? 0 : 1;

		}

		internal override void GetProfile(MessageOpcode BaseClassValue, AMapEntry SkipFrames, int AsGuid)
		{
			BaseClassValue.SetExpandedSql(ReplayMessages, 6, ReplayMessages.Length - 6);
		}

		internal override int GetTsiToken()
		{
            // Only the bytes past offset 6 count; e.g. 20 bytes of data add 14 to the base size.
            return base.GetTsiToken() + ReplayMessages.Length - 6;
		}

		internal override void FireIn(ViewRenderer ImagePathName, int LastSegment, XrdsPublisher GrandParent, BlobHeapBuffer HttpGone)
		{
            OAuthToken t = new OAuthToken(InterfaceName, ReplayMessages, null);
            int p = 6;
            FlexCel.Core.BatchSample s = new FlexCel.Core.BatchSample(PdbScope.VboxInputSpin, ref t, ref p);

            // Emits the parsed text itself under "inlineStr", where EndpointModel emits only its
            // table index under "s".
            ImagePathName.RewindStream("t", "inlineStr");
            ImagePathName.GetLines1("is");
            ImagePathName.NthFrom(s, GrandParent.ActiveRoute, HttpGone.GetField);
            ImagePathName.ElemMatch();
		}
	}
}
