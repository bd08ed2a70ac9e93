/*
 * Explicitly valued enum in which the default value, zero, is Distance.
 */
using FlexCel.Render;
using System.Security;
using FlexCel.Core;


namespace FlexCel.Report
{
	internal enum AnalysisMode
	{
		FeedPageSize = 1000,
		NewSlot = 2,
		Manual = 4,
		IsThis = 3,
		DefaultMember = 5,
		Distance = 0,
		ContentLoaded = 1,
		/// <summary>
		/// 0x3e9 is 1001, directly after FeedPageSize.
		/// </summary>
		AuthDigest401 = 0x3e9

	}

}
