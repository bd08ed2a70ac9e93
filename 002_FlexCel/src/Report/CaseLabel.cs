/*
 * Carries the per-visit state that tags read and write: the evaluated value in Doers, its type in
 * Adapter, results such as TextViewList and Markdown, and borrowed targets like the ExcelFile in
 * CorFunction. ParseType resets the per-value fields, and both constructors run it and then clear
 * four borrowed references.
 */
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;
using SD=System.Drawing;
using SCG = System.Collections.Generic;
 
namespace FlexCel.Report
{
	#region Helper classes
	internal class CaseLabel
	{
		internal int OnStarted;
		internal Counted HttpService;
		internal Counted StateNormal;
		internal object Doers;
		internal TValueType Adapter;
		internal int ReturnToArgs;
		internal int DivideInteger;
		[Borrower]
		internal UrlPolicy TextViewList;
		[Borrower]
		internal PpidGeneration Markdown;
		[Borrower]
		internal KeySelector Locality;
		internal bool ReadRequestId;
		internal bool LabelWidget;
		internal ChromedEnpoint ColBegin;
		[Borrower]
		internal BulkUpdater Oauth2ScopeBox;
		[Borrower]
		internal WriteHtml MetaInfo;
		internal int FirstTimestamp;
		internal int LocaleProperty;
		[Borrower]
		internal ExcelFile CorFunction;
		[Borrower]
		internal ConnectionMode SavedLocation;
		[Borrower]
		internal ConfigLog PostRequest;
		[Borrower]
		internal ConfigLog CommonGitPaths;

		internal CaseLabel()
		{
			ParseType();
			SavedLocation = null;
			PostRequest = null;
			CommonGitPaths = null;
			CorFunction = null;
		}

		/// <summary>
		/// Only this overload sets MetaInfo, which EnumConstant needs in order to record the visit.
		/// </summary>
		internal CaseLabel(WriteHtml CodeValue2): this()
		{
			MetaInfo = CodeValue2;
		}

		/// <summary>
		/// Markdown, Locality, ReadRequestId, Oauth2ScopeBox, MetaInfo and the four workbook
		/// references are not touched here, so they survive a reset.
		/// </summary>
		internal void ParseType()
		{
			FirstTimestamp = -1;
			LocaleProperty = -1;
			OnStarted = -1;
			HttpService = null;
			StateNormal = null;
			Doers = null;
			Adapter = TValueType.Comment;
			ReturnToArgs = 0;
			DivideInteger = 0;
			TextViewList = null;
			LabelWidget = false;
			ColBegin = ChromedEnpoint.HasRootClass;
		}
	}
	#endregion
}
