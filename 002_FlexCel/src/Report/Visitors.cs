/*
 * Defines the visit protocol shared by the report tags, plus several simple tags built on it.
 * EnumConstant is the entry point: it lets a WriteHtml in MetaInfo record the tag before the
 * visit, calls the virtual VisitBinary, and afterwards copies the visited Doers into the recorded
 * entry. Each override here either stores its parse-time object in a CaseLabel field or passes it
 * to a borrowed handler there. It then calls the base visit, which clears Doers and stamps Adapter
 * with the tag's type.
 */
using System;
using System.Diagnostics.Contracts;
using FlexCel.Core;
using SD=System.Drawing;
using SCG = System.Collections.Generic;

namespace FlexCel.Report
{
	#region Helper classes


	/// <summary>
	/// INFINITE keeps the tag text, ClaimedIdLabel the type written into Adapter on each visit, and
	/// Bindings the int given at construction; every subclass in this document passes -1.
	/// </summary>
	internal class Migration: IDisposable
	{
		#region Tokens
		internal TValueType ClaimedIdLabel;
		internal int Bindings;
		internal string INFINITE;
		#endregion

		#region Constructors		
		internal Migration(string FoundRoutes, TValueType PreviousPath, int NativeColor)
		{
			INFINITE = FoundRoutes;
			ClaimedIdLabel = PreviousPath;
			Bindings = NativeColor;
		}

		/// <summary>
		/// Returns null when MetaInfo is absent. Otherwise it passes INFINITE and the current Doers
		/// to CheckComImport, then calls TestImageNull on MetaInfo.
		/// </summary>
		private SpecialMessage AddChildren(CaseLabel ImplAttributes)
		{
			SpecialMessage DecodedValue = null;
			if (ImplAttributes.MetaInfo != null)
			{
				DecodedValue = ImplAttributes.MetaInfo.CheckComImport(INFINITE, ImplAttributes.Doers);
				ImplAttributes.MetaInfo.TestImageNull();
			}
			return DecodedValue;
		}
		#endregion

		#region Visitor
		/// <summary>
		/// Called at the end of each visit; afterwards the label carries no value, only the tag
		/// type.
		/// </summary>
		internal void PathForView(CaseLabel AddressExample)
		{
			AddressExample.Doers = null;
			AddressExample.Adapter = ClaimedIdLabel;			
		}

		protected virtual void VisitBinary(int InLock, int ProxyUrl, int SpaRoom15, int ConsumedData, CaseLabel Dashes)
		{
			PathForView(Dashes);
		}

		/// <summary>
		/// AddChildren must run before VisitBinary, so it sees Doers as it was before the visit,
		/// and WriteAttribute runs only when it returned an entry. Receiving takes Doers as
		/// VisitBinary leaves it, so an override that fills Doers must do so after calling the base
		/// method.
		/// </summary>
		internal void EnumConstant(int ChunkNumber, int FirstChild, int BlobString, int TypeParsers, CaseLabel OperationId)
		{
			SpecialMessage BodyLinecols = AddChildren(OperationId);
			VisitBinary(ChunkNumber, FirstChild, BlobString, TypeParsers, OperationId);
			if (BodyLinecols != null)
			{
				BodyLinecols.Receiving = OperationId.Doers;
				OperationId.MetaInfo.WriteAttribute();
			}
		}
		#endregion

		#region Factory methods
		internal virtual TOneCellValue CreateModel(int FirstRun, int RequestTimeout, int Oridinal, int RequestCount, WriteHtml KbQuestion, int Value4)
		{
			return null;
		}

		/// <summary>
		/// Calls CreateModel with zeros and a null WriteHtml; in this base class the result is
		/// null.
		/// </summary>
		internal virtual TOneCellValue SetIsRootClass()
		{
			return CreateModel(0, 0, 0, 0, null, 0);
		}

		internal virtual DefaultImpl Aggregate()
		{
			return null;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Standard dispose pattern: subclasses release their resources in the protected overload.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool IsSingleton)
		{
		}

		#endregion
	}

	/// <summary>
	/// On each visit, hands its PersonElement to the label's PostRequest when one is borrowed.
	/// </summary>
	internal class Restrictions: Migration
	{
		#region Tokens
		internal PersonElement FinallySym;
		#endregion

		#region Constructors
		internal Restrictions(string WeeklyToken, TOneCellValue StatusValue, PersonElement Clients): base(WeeklyToken, TValueType.FormatRange, -1)
		{
			FinallySym = Clients;
		}
		#endregion

		#region Visitor
		protected override void VisitBinary (int LastAccessDate, int DequeueCount, int IsRecurContext, int BaseDeleteTask, CaseLabel NotIncluded)
		{
			if (NotIncluded.PostRequest != null)
				NotIncluded.PostRequest.StatusMessage2(FinallySym);
			
			base.VisitBinary (LastAccessDate, DequeueCount, IsRecurContext, BaseDeleteTask, NotIncluded);
		}

		#endregion
	}

	/// <summary>
	/// Works like Restrictions but targets CommonGitPaths, and is built through NeedsEscaping.
	/// </summary>
	internal class ScopeEncoder: Migration
	{
		#region Tokens
		internal PersonElement Immediate;
		#endregion

		#region Constructors
		internal ScopeEncoder(string IntValue, TOneCellValue QuitMenuItem, PersonElement ViewBag) : base(IntValue, TValueType.FormatCell, -1)
		{
			Immediate = ViewBag;
		}

		internal static ScopeEncoder NeedsEscaping(string BufferState, TOneCellValue CronExpression, PersonElement Projects)
		{
			return new ScopeEncoder(BufferState, CronExpression, Projects);
		}
		#endregion

		#region Visitor
		protected override void VisitBinary(int SpaPackage2, int SizeOnDisk, int IgnoredIfNull, int SpaWaxing, CaseLabel IsImport)
		{
			if (IsImport.CommonGitPaths != null)
				IsImport.CommonGitPaths.StatusMessage2(Immediate);

			base.VisitBinary(SpaPackage2, SizeOnDisk, IgnoredIfNull, SpaWaxing, IsImport);
		}
		#endregion
	}


	internal class ReturnSym: Migration
	{
		#region Tokens
		internal PpidGeneration ProxyAuthorize;
		#endregion

		#region Constructors
		private ReturnSym(string ShowWarnings, TOneCellValue ShortValue, RpcTypes Int64Value, EFCollections Friends, TOneCellValue DefaultTimeout, TOneCellValue ConnectTimeout): base(ShowWarnings, TValueType.ImgPos, -1)
		{
			ProxyAuthorize = new PpidGeneration(Int64Value, Friends, DefaultTimeout, ConnectTimeout);
		}

		/// <summary>
		/// Splits OptionKeyword into up to four parts through LinkedResource. Part 0 goes through
		/// MultiModules, part 1 through SetContext, and parts 2 and 3 are compiled as expressions
		/// with separate ref specifiers. A missing part keeps DESCENDING, Admin or null, and all
		/// four go into one PpidGeneration.
		/// </summary>
		internal static ReturnSym AddAssemblies(ExcelFile KeyRemapMode, PdbFile IsExpando, DefaultImpl SpaRoom1, FlexCelReport Trashcan, TOneCellValue StaticName, TRichString Validators, TRichString OptionKeyword)
		{
			RpcTypes ImageAnchor = RpcTypes.DESCENDING;
			EFCollections TextAnchor2 = EFCollections.Admin;
			TOneCellValue ImageWidth = null;
			TOneCellValue ImageHeight = null;
			TRichString[] SeparableArgs = new TRichString[4]; 
			DenialReason.LinkedResource(Validators, OptionKeyword, SeparableArgs, true);
			if (SeparableArgs[0] != null)
				ImageAnchor = MultiModules(SeparableArgs[0].ToString());

			if (SeparableArgs[1] != null)
				TextAnchor2 = SetContext(SeparableArgs[1].ToString());
            
			int ColSpecifier = -1;
			int RowSpecifier = -1;
			if (SeparableArgs[2] != null)
				ImageWidth = DenialReason.EnsureSize(DenialReason.GroupEquals(KeyRemapMode, SeparableArgs[2], ref ColSpecifier), KeyRemapMode, IsExpando, ColSpecifier, SpaRoom1, Trashcan);
			if (SeparableArgs[3] != null)
				ImageHeight= DenialReason.EnsureSize(DenialReason.GroupEquals(KeyRemapMode, SeparableArgs[3], ref RowSpecifier), KeyRemapMode, IsExpando, RowSpecifier, SpaRoom1, Trashcan);

			return new ReturnSym(Validators.ToString(), StaticName, ImageAnchor, TextAnchor2, ImageWidth, ImageHeight);			
		}

		/// <summary>
		/// Null or blank text gives DESCENDING. The keyword tests ignore case but do not trim, so
		/// surrounding spaces stop a match, and other text is reported together with the accepted
		/// keywords.
		/// </summary>
		private static RpcTypes MultiModules(string SeatName)
		{
			if (SeatName == null || SeatName.Trim().Length == 0)
				return RpcTypes.DESCENDING;
			if (string.Equals(SeatName, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase))
				return RpcTypes.MemberRole;
			if (string.Equals(SeatName, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
				return RpcTypes.PropertyPtr;
			if (string.Equals(SeatName, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase))
				return RpcTypes.CurrentOS;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, SeatName, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return RpcTypes.DESCENDING;
		}

		/// <summary>
		/// Same rules as MultiModules with the StrAlignLeft, StrAlignCenter and StrAlignRight
		/// keywords; StrAlignCenter is accepted by both methods.
		/// </summary>
		private static EFCollections SetContext(string CanThrow)
		{
			if (CanThrow == null || CanThrow.Trim().Length == 0)
				return EFCollections.Admin;
			if (string.Equals(CanThrow, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase))
				return EFCollections.StartPosition;
			if (string.Equals(CanThrow, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
				return EFCollections.CurrentSize;
			if (string.Equals(CanThrow, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase))
				return EFCollections.Notebooks;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, CanThrow, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return EFCollections.Admin;
		}
		#endregion

		#region Visitor
		/// <summary>
		/// The same PpidGeneration instance is assigned on every visit, and ParseType does not
		/// reset Markdown.
		/// </summary>
		protected override void VisitBinary(int RootClass, int SkipFrames, int StringA, int ScrolledWindow, CaseLabel WebSiteName)
		{
			WebSiteName.Markdown = ProxyAuthorize;
			base.VisitBinary(RootClass, SkipFrames, StringA, ScrolledWindow, WebSiteName);
		}

		#endregion
	}


	internal class SpecificReader: Migration
	{
		#region Constructors		
		internal SpecificReader(string Centimeters, TOneCellValue NameKey)
			: base(Centimeters, TValueType.ImgDelete, - 1)
		{
		}
		#endregion

		#region Visitor
		/// <summary>
		/// ParseType does not clear ReadRequestId, so the flag stays true on a reused label.
		/// </summary>
		protected override void VisitBinary(int MyMessages, int PreviousChar, int StartTimeOfDay, int MyselfConst, CaseLabel Latitude)
		{
			Latitude.ReadRequestId = true;
			base.VisitBinary (MyMessages, PreviousChar, StartTimeOfDay, MyselfConst, Latitude);
		}
		#endregion
	}


	internal class ToDoUtterances: Migration
	{
		#region Tokens
		private readonly SessionMock ExcludeAll;
		#endregion

		#region Constructors
		internal ToDoUtterances(string IntoKeyword, TOneCellValue FieldMap, SessionMock SortFly): 
			base(IntoKeyword, TValueType.DeleteCol, -1)
		{
			ExcludeAll = SortFly;
		}
		#endregion

		#region Visitor

		/// <summary>
		/// Builds a new SessionMock per visit from the visited position plus the stored RootVisual
		/// and MarkerPen. With LayoutProperty 4 and ElseBlock 2, the first argument is 3 and the
		/// last is 5.
		/// </summary>
		protected override void VisitBinary(int LayoutProperty, int ElseBlock, int SizeOfToken, int Packages, CaseLabel SourceCodeLine)
		{
			if (SourceCodeLine.SavedLocation != null)
			{
				SessionMock IsUpdate = new SessionMock(ElseBlock + 1, ExcludeAll.RootVisual, ExcludeAll.MarkerPen, LayoutProperty + 1);
				SourceCodeLine.SavedLocation.IListSmokeTest(IsUpdate);
			}

			base.VisitBinary (LayoutProperty, ElseBlock, SizeOfToken, Packages, SourceCodeLine);
		}
		#endregion
	}


	internal class Accent: Migration
	{
		#region Tokens
		internal RotateZoomData CompletedDel;
		#endregion

		#region Constructors
		internal Accent(string Workspace, TOneCellValue IsRunning, RotateZoomData Member5): 
			base(Workspace, TValueType.DeleteRange, -1)
		{
			CompletedDel = Member5;
		}
		#endregion

		#region Visitor

		protected override void VisitBinary(int GotoToken, int ToolbarOrder, int AssetsDir, int IsListCreated, CaseLabel UnitPrice)
		{
			if (UnitPrice.SavedLocation != null)
				UnitPrice.SavedLocation.IListSmokeTest(CompletedDel);
			
			base.VisitBinary (GotoToken, ToolbarOrder, AssetsDir, IsListCreated, UnitPrice);
		}
		#endregion
	}

	#endregion
}
