/*
 * Mask data for AssociationRow. A non-null PackagingWrite makes it write a soft mask form with
 * that text as the stream. Endfilter, when set, produces the form's Resources text.
 */
using System;

namespace FlexCel.Pdf
{
	#region CommandsInfo
	internal struct UrlPolicy
	{
		public readonly string PackagingWrite;
		public readonly Func<Int32JsonToken, ReadOnlySet, string> Endfilter;

		public UrlPolicy(string InsertBanner, Func<Int32JsonToken, ReadOnlySet, string> HookFormSubmit)
		{
			PackagingWrite = InsertBanner;
			Endfilter = HookFormSubmit;
		}
	}
	#endregion
}
