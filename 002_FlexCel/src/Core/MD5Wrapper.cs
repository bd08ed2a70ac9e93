using System.Security.Cryptography;

using FlexCel.Core;


namespace FlexCel.Core
{
	internal class MD5Wrapper : _default
	{
		private MD5Wrapper()
			: base(0)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.WorkStream;
			}
		}

		internal override object ReadUInt16(CommandScript ExpandUrl, LeafMethodList ExceptionDetail, DataReportBase AboutSettings, PintaCore ExpandTooltip, Manifest SimpleQueue)
		{
			// This token ignores its context and always evaluates to the same shared result.
			return Factory.ElementResult;
		}

		internal static readonly MD5Wrapper MappedStrings = new MD5Wrapper();
	}
}
