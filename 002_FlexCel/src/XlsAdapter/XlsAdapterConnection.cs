/*
 * Declares adapter enums and a struct of seven Int32 fields; AuthFlow starts at 1, so its default
 * value 0 names no member.
 */
using System;
using System.Data.Common;
using FlexCel.Report;
using FlexCel.Core;
using FlexCel.XlsAdapter;
namespace FlexCel.XlsAdapter
{
	internal enum AuthFlow {TestContainer = 1, ExtraEmpty = 2}
	/// <summary>
	/// As a struct, a default DefaultImpl has all seven fields zero, and assignment copies every
	/// field.
	/// </summary>
	internal struct DefaultImpl
	{
		internal Int32 TheHttpRequest;
		internal Int32 GroupPopup;
		internal Int32 DbPathDefault;
		internal Int32 FalseValue;
		internal Int32 JoinInner;
		internal Int32 Overlay;
		internal Int32 JScript;
	}
	internal enum PolicyResponse {BuildInEvents, HttpPrefixes, BookSearch, ResultNode, PftPositive, XOffsetBasis, CanBeReused, ParentGroup, CustomMods, CausedBy}
	internal enum RecordedEvent {IUnknown, PrintArgs, RegisterLink}
	internal enum TagCache {FieldBuilders, AllGraphs, TfPos2, TpType, SummaryTypes, PendingKeys, DarkBlue, AutoMappers, TryKeywordRole, GoodUri}
}
