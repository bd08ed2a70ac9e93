/*
 * Writes PDF objects through the Printf and PdbLine helpers: a page object, a DocMDP reference
 * object, link annotations with their appearance forms, and the number formatting these need. Each
 * object opens with PdbLine.Exception2 and its object number and closes with
 * PdbLine.SetShouldRaise. Each dictionary body sits between Printf.AsText and Printf.TestSkip.
 * Object numbers come from BlackBranchVal.KeyDown6 and are written as references through
 * PdbLine.AcquireLease, so a number must be reserved before anything refers to it. OptionsBase
 * holds the annotation rectangle and object numbers shared by PropertyChain and TcpFlags, and
 * Direction turns values into invariant-culture text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Globalization;


namespace FlexCel.Pdf
{
	internal static class FakePolicy4
	{
		/// <summary>
		/// Writes one page object numbered GlyphMsg.CloseOutput, with a Parent reference to object
		/// OctDigits and a Contents reference to GlyphMsg.MapSize.Tparam; TabControlLayout is
		/// passed by ref to GlyphMsg.EndLocation.TestReconnect, which may change it for the caller.
		/// </summary>
		internal static void BlobSeekTest(SpinLock2 KeySelector, int OctDigits, StateReport GlyphMsg, InsertedNode FunctionPrefix, BlackBranchVal PoolReference, int RecencyBoost, int Sqlite, ref int TabControlLayout)
		{
			PdbLine.Exception2(PoolReference, KeySelector, GlyphMsg.CloseOutput);
			Printf.AsText(KeySelector);
			Printf.SetUiManager(KeySelector, TPdfToken.TypeName, TPdfToken.PageName);
			Printf.MakeShared(KeySelector, TPdfToken.ParentName, PdbLine.AcquireLease(OctDigits));
			Printf.MakeShared(KeySelector, TPdfToken.ContentsName, PdbLine.AcquireLease(GlyphMsg.MapSize.Tparam));
			// The MediaBox size is scaled by 72/100: a width of 850 and a height of 1100 give "[0
			// 0 612 792]", and GetTreeHeight clamps each side to 4E6.
			Printf.MakeShared(KeySelector, TPdfToken.MediaBoxName, IsExpression.EmitArrayNew(TPdfToken.OpenArray) + "0 0 " + Direction.GetTreeHeight(GlyphMsg.MapSize.TcpEndPoint.Width * 72/100) + " " + Direction.GetTreeHeight(GlyphMsg.MapSize.TcpEndPoint.Height * 72/100) + IsExpression.EmitArrayNew(TPdfToken.CloseArray));
			// Annots is written only when MiniWeb.Example reports annotations for this page, and
			// its value comes from the same page arguments.
			if (GlyphMsg.MiniWeb.Example(FunctionPrefix, RecencyBoost, Sqlite)) Printf.MakeShared(KeySelector, TPdfToken.AnnotsName, GlyphMsg.MiniWeb.GetAreaUrl(KeySelector, PoolReference, FunctionPrefix, RecencyBoost, Sqlite));
			GlyphMsg.EndLocation.TestReconnect(KeySelector, PoolReference, ref TabControlLayout);
			// Zero is a valid StructParents index, so only negative values leave the key out.
			if (GlyphMsg.Viewport3D >= 0) Printf.TestCase(KeySelector, TPdfToken.StructParentsName, GlyphMsg.Viewport3D);
			Printf.TestSkip(KeySelector);
			PdbLine.SetShouldRaise(KeySelector);
		}
	}

	internal class SomeRegistry : Printf
	{
		/// <summary>
		/// -1 marks that no object number has been reserved yet.
		/// </summary>
		private int OffStart = -1;	        
		
		/// <summary>
		/// Writes the DocMDP object only after InvokeDispose has reserved a number for it, and
		/// points it at object PackageManagerPath.
		/// </summary>
		internal void LengthWorks(SpinLock2 DefenseState, BlackBranchVal KeyDownOptReference, int PackageManagerPath)
		{
			if (InvokeDispose(DefenseState, KeyDownOptReference, PackageManagerPath) < 0) return;
			if (PackageManagerPath < 0) return;

    		PdbLine.Exception2(KeyDownOptReference, DefenseState, OffStart);

			Printf.AsText(DefenseState);		
			Printf.MakeShared(DefenseState, TPdfToken.DocMDPName, PdbLine.AcquireLease(PackageManagerPath));
			Printf.TestSkip(DefenseState);

			PdbLine.SetShouldRaise(DefenseState);
		}

		/// <summary>
		/// Returns -1 when PackageManagerPath is negative. Otherwise it reserves one object number
		/// on the first call and returns that same number on later calls.
		/// </summary>
		internal int InvokeDispose(SpinLock2 DefenseState, BlackBranchVal KeyDownOptReference, int PackageManagerPath)
		{
			if (PackageManagerPath < 0) return -1;
			if (OffStart < 0) OffStart = KeyDownOptReference.KeyDown6();
			return OffStart;
		}
	}

    /// <summary>
    /// Link annotation that jumps to page TypesEmitted at position (ChildModels, CancelledLock);
    /// the first four constructor values are the annotation rectangle passed to OptionsBase.
    /// </summary>
    internal class PropertyChain : OptionsBase
    {
		private int TypesEmitted;
		private double ChildModels;
		private double CancelledLock;

		internal PropertyChain(double DefaultCreator, double Servers, double OldPassword, double LinkedId, int Repeatinterval, double IsOverridable, double BsonNull)
			: base(DefaultCreator, Servers, OldPassword, LinkedId)
		{
			TypesEmitted = Repeatinterval;
			ChildModels = IsOverridable;
			CancelledLock = BsonNull;
		}

	    internal override void RemoveUnary(SpinLock2 IndexHint, BlackBranchVal IsLeaf, ArraySpecifier MethodCount)
		{
			// GetEventRecord opens the annotation and reserves its appearance object, and FindLink
			// closes it and then writes that object, so the link entries must go between the two
			// calls.
			GetEventRecord(IndexHint, IsLeaf);

			// Dest and Contents are written only when MethodCount.FindMethodInfo returns false for
			// the page; otherwise the annotation keeps just its common entries. For page 3,
			// Contents is "Page 3".
			if (!MethodCount.FindMethodInfo(TypesEmitted))
            {
                Printf.SetUiManager(IndexHint, TPdfToken.SubtypeName, TPdfToken.LinkName);
                Printf.MakeShared(IndexHint, TPdfToken.DestName, ConsoleOutTest(MethodCount));
                Printf.MatchNumber(IndexHint, TPdfToken.ContentsName, "Page " + TypesEmitted.ToString(CultureInfo.InvariantCulture));
            }

			FindLink(IndexHint, IsLeaf);

		}
		private string ConsoleOutTest(ArraySpecifier HandleColumn)
		{
			// Builds an XYZ destination "[pageRef /XYZ left top null]"; the null zoom keeps the
			// viewer's current zoom, and both coordinates are clamped by GetTreeHeight.
			string Page = PdbLine.AcquireLease(HandleColumn.ParseFontStyle(TypesEmitted));
			return IsExpression.EmitArrayNew(TPdfToken.OpenArray) + Page + IsExpression.EmitArrayNew(TPdfToken.XYZName) + " " + Direction.GetTreeHeight(ChildModels) + " " + Direction.GetTreeHeight(CancelledLock) + " null" + IsExpression.EmitArrayNew(TPdfToken.CloseArray);
		}
    }
	internal class DirtyFlagMap
	{
		/// <summary>
		/// Keyed by the file name alone, without its folder.
		/// </summary>
		private Dictionary<string, LeafIndex> NotInheritable = new Dictionary<string, LeafIndex>();
		public int RedoStack{get {return NotInheritable.Count;}}

		public LeafIndex this[string Updateable]{get{return NotInheritable[Updateable];}}

		
		/// <summary>
		/// Returns one entry per stored name, each holding the name as UTF-16 big-endian bytes led
		/// by the byte-order mark FE FF, sorted with SentinelType. An empty map gives an empty
		/// array.
		/// </summary>
		internal PartialFilter[] LogHandler()
		{
			PartialFilter[] ret = new PartialFilter[RedoStack];

			int i = 0;
			foreach (string name in NotInheritable.Keys)
			{
				ret[i] = new PartialFilter(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + name), name);
				i++;
			}
			Array.Sort<PartialFilter>(ret, new SentinelType());
			return ret;

		}

		/// <summary>
		/// Storing under Path.GetFileName means "a/x.txt" and "b/x.txt" share the key "x.txt", so
		/// the later call replaces the earlier entry with no error.
		/// </summary>
		internal void GetNextLarger(string TimeMillis, string OAuthVersion, string IdCodeKey, DateTime DocumentLength, TPdfAttachmentKind LookAhead, TPdfAttachmentDataProviderDelegate FileReader)
		{
			NotInheritable[System.IO.Path.GetFileName(TimeMillis)] = new LeafIndex(OAuthVersion, IdCodeKey, DocumentLength, LookAhead, FileReader);
        }
		internal void IsMapped()
		{
			NotInheritable.Clear();
		}
	}
	/// <summary>
	/// Link annotation whose action is written as its own object, numbered ResolveVisitor;
	/// ColonToken is kept raw for Contents and as an encoded string literal for the action data.
	/// </summary>
	internal class TcpFlags : OptionsBase
	{
		private string ColumnJobGroup;
		private string InvalidMinute;
		private int ResolveVisitor;

		internal TcpFlags(double IsInitOnly, double EscapeChar, double IsBsonMaxKey, double EqualsKeyword, string ColonToken)
			: base(IsInitOnly, EscapeChar, IsBsonMaxKey, EqualsKeyword)
		{
			// The bytes go through BaseDomain.TestAndInNotIn before being decoded back with the
			// same encoding and wrapped in the string delimiters.
			byte[] Data = BaseDomain.TestAndInNotIn(WebApiConfig.ReturnToUrl.GetBytes(ColonToken));
			ColumnJobGroup = IsExpression.EmitArrayNew(TPdfToken.OpenString) + WebApiConfig.ReturnToUrl.GetString(Data, 0, Data.Length) + IsExpression.EmitArrayNew(TPdfToken.CloseString);
			InvalidMinute = ColonToken;
		}


		/// <summary>
		/// Reserves two numbers in order, first the annotation's own through the base method and
		/// then ResolveVisitor for the action, so both exist before RemoveUnary writes the
		/// reference to A.
		/// </summary>
		internal override int IsTable(BlackBranchVal Bounds)
		{
			base.IsTable(Bounds);
			ResolveVisitor = Bounds.KeyDown6();
			return ParamDef;
		}

		internal override void RemoveUnary(SpinLock2 IndexCounters, BlackBranchVal IsEmptyChanged, ArraySpecifier ValueIndexes)
		{
			GetEventRecord(IndexCounters, IsEmptyChanged);

			Printf.SetUiManager(IndexCounters, TPdfToken.SubtypeName, TPdfToken.LinkName);
			Printf.MakeShared(IndexCounters, TPdfToken.AName, PdbLine.AcquireLease(ResolveVisitor));
			Printf.MatchNumber(IndexCounters, TPdfToken.ContentsName, InvalidMinute);
			FindLink(IndexCounters, IsEmptyChanged);

			// The action object is written only after FindLink has closed the annotation and
			// written its appearance form, since PDF objects cannot nest.
			GetCookieData(IndexCounters, IsEmptyChanged);
		}

		private void GetCookieData(SpinLock2 IsDocumentType, BlackBranchVal RequestLimit)
		{
			PdbLine.Exception2(RequestLimit, IsDocumentType, ResolveVisitor);

			Printf.AsText(IsDocumentType);
			// The LinkData token text is used as a format string with the encoded string literal
			// as argument {0}.
			SimpleProperty.GenTestForInts(IsDocumentType, string.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.LinkData), ColumnJobGroup));
			Printf.TestSkip(IsDocumentType);

			PdbLine.SetShouldRaise(IsDocumentType);
		}
	}
	internal static class Direction
	{ 
		/// <summary>
		/// Clamps to plus or minus 4E6 and writes at most four decimals with no trailing zeros: 5E6
		/// gives "4000000", 1.23456 gives "1.2346", 2.0 gives "2".
		/// </summary>
		public static string GetTreeHeight(double Wanted)
		{
			if (Wanted > 4E6) Wanted = 4E6;
			if (Wanted < -4E6) Wanted = -4E6;
			return Wanted.ToString("0.####", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same format as GetTreeHeight but with no clamping.
		/// </summary>
		public static string MemberIsHidden(double DotToken)
		{
			return DotToken.ToString("0.####", CultureInfo.InvariantCulture);
		}

		public static string SpecAbsTests(long Alignment)
		{
			return Alignment.ToString(CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Scales each 0-255 channel to 0-1: R 255, G 128, B 0 gives "1 0.502 0".
		/// </summary>
		public static string TestJoinConfig(TUIColor ShortcutKey)
		{
			return GetTreeHeight(ShortcutKey.R / 255.0) + " " +
		    GetTreeHeight(ShortcutKey.G / 255.0) + " " +
		    GetTreeHeight(ShortcutKey.B / 255.0);
		}			

		/// <summary>
		/// Writes the rectangle as corners (Left Top Right Bottom); the bool adds the array
		/// brackets.
		/// </summary>
		public static string AddCompileUnit(TUIRectangle Counter7, bool Plugins)
		{
			StringBuilder Ret = new StringBuilder();
			if (Plugins) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.OpenArray));
			Ret.Append(GetTreeHeight(Counter7.Left));
			Ret.Append(" ");
			Ret.Append(GetTreeHeight(Counter7.Top));
			Ret.Append(" ");
			Ret.Append(GetTreeHeight(Counter7.Right));
			Ret.Append(" ");
			Ret.Append(GetTreeHeight(Counter7.Bottom));
			if (Plugins) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.CloseArray));

			return Ret.ToString();
		}

		/// <summary>
		/// Unlike AddCompileUnit, writes Left Top Width Height.
		/// </summary>
		public static string FromName(TUIRectangle IsPrimitive, bool Dependency)
		{
			StringBuilder Ret = new StringBuilder();
		    if (Dependency) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.OpenArray));
			Ret.Append(GetTreeHeight(IsPrimitive.Left));
			Ret.Append(" ");
			Ret.Append(GetTreeHeight(IsPrimitive.Top));
			Ret.Append(" ");
			Ret.Append(GetTreeHeight(IsPrimitive.Width));
			Ret.Append(" ");
			Ret.Append(GetTreeHeight(IsPrimitive.Height));
		    if (Dependency) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.CloseArray));

			return Ret.ToString();
		}

		/// <summary>
		/// Values are space-separated with no trailing space; an empty array gives "[]" or "".
		/// </summary>
		public static string GetInstruction(double[] LineTerminator, bool ConsumedData)
		{
			StringBuilder Ret = new StringBuilder();
			if (ConsumedData) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.OpenArray));
			for (int i = 0; i < LineTerminator.Length; i++)
			{
				Ret.Append(GetTreeHeight(LineTerminator[i]));
				if (i < LineTerminator.Length - 1) Ret.Append(" ");
			}
			if (ConsumedData) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.CloseArray));

			return Ret.ToString();
		}

		public static string GetCallee(int[] OpenTime, bool RestartMessage)
		{
			StringBuilder Ret = new StringBuilder();
			if (RestartMessage) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.OpenArray));
			for (int i = 0; i < OpenTime.Length; i++)
			{
				Ret.Append(SpecAbsTests(OpenTime[i]));
				if (i < OpenTime.Length - 1) Ret.Append(" ");
			}
			if (RestartMessage) Ret.Append(IsExpression.EmitArrayNew(TPdfToken.CloseArray));

			return Ret.ToString();
		}

		/// <summary>
		/// Two uppercase hex digits per byte: {0x0A, 0xFF} gives "&lt;0AFF&gt;" with the bool set.
		/// The capacity allows for two characters per byte plus the brackets.
		/// </summary>
		public static string TriggerResumed(byte[] FileSuffix, bool Selector)
		{
			StringBuilder Ret = new StringBuilder(FileSuffix.Length * 2 + 4);
			if (Selector) Ret.Append("<");
			for (int i = 0; i < FileSuffix.Length; i++)
			{
				Ret.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", FileSuffix[i]);
			}
			if (Selector) Ret.Append(">");
			return Ret.ToString();

		}
	}	
	
	/// <summary>
	/// Shared base for link annotations. IsTable must run before RemoveUnary, because
	/// GetEventRecord opens the object number IsTable stores in ParamDef.
	/// </summary>
	internal abstract class OptionsBase : Printf
	{
		internal int ParamDef;
		internal int StatePlayback;

		/// <summary>
		/// The four values become Rect in the order left, top, right, bottom, and the last two also
		/// serve as the appearance form's width and height.
		/// </summary>
		protected OptionsBase(double IsInReplace, double PropertyA, double AppConfig, double SQLite)
		{
			CbAssemblyInfo = SQLite;
			DispatchFn = IsInReplace;
			OriginalDest = PropertyA;
			EventKind = AppConfig;
		}

		internal virtual int IsTable(BlackBranchVal Yellow)
		{
			ParamDef = Yellow.KeyDown6();
			return ParamDef;
		}

		internal abstract void RemoveUnary(SpinLock2 ExternalTcpIp, BlackBranchVal IsVirtual, ArraySpecifier Predecessor);

		internal double DispatchFn;
		internal double OriginalDest;
        internal double EventKind;

        internal double CbAssemblyInfo;
        protected void GetEventRecord(SpinLock2 Confidence, BlackBranchVal ChildObject)
		{
			PdbLine.Exception2(ChildObject, Confidence, ParamDef);

			Printf.AsText(Confidence);
			Printf.SetUiManager(Confidence, TPdfToken.TypeName, TPdfToken.AnnotName);
		    // Rect comes from the four constructor values in corner order; M is the current date
		    // formatted by ChainSearch.
		    Printf.MakeShared(Confidence, TPdfToken.RectName, Direction.AddCompileUnit(new TUIRectangle(DispatchFn, OriginalDest, EventKind, CbAssemblyInfo), true));
			DateTime EventCorrelationById = ChainSearch.CommonMethods();
			Printf.MakeShared(Confidence, TPdfToken.MName, ChainSearch.AssertValid(EventCorrelationById));
			Printf.TestCase(Confidence, TPdfToken.FName, 4);
			Printf.SetUiManager(Confidence, TPdfToken.BorderName, TPdfToken.Border0);

			// Still inside the annotation dictionary: GetPoints4 adds the AP entry.
			GetPoints4(Confidence, ChildObject);
		}
		private void GetPoints4(SpinLock2 OpenConnection, BlackBranchVal KeepConnection)
		{
			// Reserves the appearance form's number here so N can refer to it before CheckNode
			// writes that object.
			StatePlayback = KeepConnection.KeyDown6();

			SimpleProperty.GenTestForInts(OpenConnection, IsExpression.EmitArrayNew(TPdfToken.APName));
			Printf.AsText (OpenConnection);
			Printf.MakeShared(OpenConnection, TPdfToken.NName, PdbLine.AcquireLease(StatePlayback));
			Printf.TestSkip(OpenConnection);
		}
		/// <summary>
		/// Closes the annotation dictionary and object first, then writes the appearance form, so
		/// it must follow GetEventRecord, which sets StatePlayback.
		/// </summary>
		protected void FindLink(SpinLock2 IsBsonDocument, BlackBranchVal DoubleNull)
		{
			Printf.TestSkip(IsBsonDocument);
			PdbLine.SetShouldRaise(IsBsonDocument);

			CheckNode(IsBsonDocument, DoubleNull);
		}
		private void CheckNode(SpinLock2 MaxEvents, BlackBranchVal ExtraElements)
		{
			PdbLine.Exception2(ExtraElements, MaxEvents, StatePlayback);

			Printf.AsText(MaxEvents);
			// The form has an empty stream, so Length is 0 and BBox starts at the origin.
			Printf.TestCase(MaxEvents, TPdfToken.LengthName, 0);
			Printf.SetUiManager(MaxEvents, TPdfToken.TypeName, TPdfToken.XObjectName);
			Printf.SetUiManager(MaxEvents, TPdfToken.SubtypeName, TPdfToken.FormName);
			Printf.MakeShared(MaxEvents, TPdfToken.BBoxName, Direction.FromName(new TUIRectangle(0, 0, EventKind, CbAssemblyInfo), true));
			Printf.TestSkip(MaxEvents);
			MD5Hash.IsUpperCase(MaxEvents);
			MD5Hash.EnumLiftUp(MaxEvents);
			PdbLine.SetShouldRaise(MaxEvents);
		}
	}
}
