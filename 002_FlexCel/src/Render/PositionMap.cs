/*
 * Holds the per-export state and helper structures used while rendering a workbook sheet.
 * ActionBehavior bundles the lookup tables for one export, and LeafReal128 collects cell-keyed
 * Concrete records that can be read back for a block of cells. SparkleInvite records where
 * in-workbook hyperlinks point and builds ASCII-only element ids. CV_DISCARDED merges row
 * intervals into rectangles, and AddressOne builds PDF structure tags page by page before closing
 * them under one workbook element at teardown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;

namespace FlexCel.Render
{
	internal class ActionBehavior
	{
		/// <summary>
		/// A null comp is replaced by a TCssInformation built with a null writer and a null string.
		/// FailureMode is read afterwards, so it always comes from a non-null object. Temporary and
		/// LineOffset are not set here and stay null until assigned elsewhere.
		/// </summary>
		public ActionBehavior(TCssInformation comp, TSheetSelector localOffset, FlexCel.Core.IHtmlFontEvent fieldLogger, FlexCel.Core.TUIColor solver)
		{
			ConferenceId = localOffset;
			ImportNothing = new LeafReal128();
			ReadInt = new RtlPlugin();
			ReadyForStage = new OutlineEffect();
			DeadLetter = new SparkleInvite();
			SegmentLength = new Topics();
			BitwiseOrRole = fieldLogger;
			OriginalBounds = comp == null ? new TCssInformation((TextWriter)null, (string)null) : comp;
			FailureMode = OriginalBounds.ObjectLock;
			AuthOffset = solver;
			EnumeratorCtor = new TcpPackage();
		}

		internal LeafReal128 ImportNothing;
		internal RtlPlugin ReadInt;
		internal OutlineEffect ReadyForStage;
		internal SparkleInvite DeadLetter;
		internal Topics SegmentLength;
		internal FakeView FailureMode;
		internal TCssInformation OriginalBounds;
		internal TSheetSelector ConferenceId;
		internal FlexCel.Core.IHtmlFontEvent BitwiseOrRole;
		internal FlexCel.Core.TUIColor AuthOffset;
		internal TcpPackage EnumeratorCtor;
		internal SpecialPath Temporary;
		internal PerfUtils LineOffset;

	}

	internal class Concrete
	{
		/// <summary>
		/// The parameter order is not the field order: isMandatory fills PriorityClass and
		/// rightMost fills QueueNotEmpty. Every field is readonly, so a record cannot change after
		/// construction.
		/// </summary>
		internal Concrete(int externalHttpIp, int builtInClient, int easting, int formValues,
			string isInt64, bool continueToken, bool tooltipText, int preProperty,
			FlexCel.Core.TUISize aggregator, FlexCel.Core.TPointF isMandatory,
			FlexCel.Core.TUIRectangle rightMost, string defaultAccents, string mainRuleSet,
			string reflectionName, int allFoldings, THtmlImageFormat precedingQuery,
			string httpSession)
		{
			TopLevel = externalHttpIp;
			FaultedReason = builtInClient;
			TargetRole = easting;
			IndexName = formValues;
			Layers = isInt64;
			Working = continueToken;
			TheOutputCache = tooltipText;
			IsDateTime = preProperty;
			MemoizePeriod = aggregator;
			QueueNotEmpty = rightMost;
			PriorityClass = isMandatory;
			SpinOutHigh = defaultAccents;
			Receiver = mainRuleSet;
			Lifted = reflectionName;
			Labeled = allFoldings;
			Public = precedingQuery;
			PngOptimizer = httpSession;
		}

		internal readonly int TopLevel;
		internal readonly int FaultedReason;
		internal readonly int TargetRole;
		internal readonly int IndexName;
		internal readonly string Layers;
		internal readonly bool Working;
		internal readonly bool TheOutputCache;
		internal readonly int IsDateTime;
		internal readonly FlexCel.Core.TUISize MemoizePeriod;
		internal readonly FlexCel.Core.TUIRectangle QueueNotEmpty;
		internal readonly FlexCel.Core.TPointF PriorityClass;
		internal readonly string SpinOutHigh;
		internal readonly string Receiver;
		internal readonly string Lifted;
		internal readonly int Labeled;
		internal readonly THtmlImageFormat Public;
		internal readonly string PngOptimizer;

	}

	/// <summary>
	/// Keys come from RedirectReport.OnRowDeleting(row, col), so several records placed at the same
	/// cell share one array.
	/// </summary>
	internal class LeafReal128 : Dictionary<long, Concrete[]>
	{
		/// <summary>
		/// Arrays grow by copying into a new array one slot longer, and insertion order is kept.
		/// For example, a key holding [a] becomes [a, b] when b is added.
		/// </summary>
		public void RewriteOutput(int wasMissing, int prefixed, Concrete proxyEvent)
		{
			long key = FlexCel.Core.RedirectReport.OnRowDeleting(wasMissing, prefixed);
			Concrete[] existing;
			if (TryGetValue(key, out existing))
			{
				Concrete[] tmp = new Concrete[existing.Length + 1];
				Array.Copy(existing, 0, tmp, 0, existing.Length);
				tmp[existing.Length] = proxyEvent;
				existing = tmp;
			}
			else
			{
				existing = new Concrete[1];
				existing[0] = proxyEvent;
			}
			this[key] = existing;
		}

		/// <summary>
		/// Looks up every cell of an entry-by-profile block whose top-left is (sheetRow,
		/// currentColumn). The result array is allocated only on the first hit, so with no hits, or
		/// with entry or profile at zero, kids stays null and the method returns false. For
		/// example, entry=2 and profile=3 check six keys, and a hit at (sheetRow+1,
		/// currentColumn+2) lands in kids[1,2].
		/// </summary>
		public bool StarRegister2(int sheetRow, int currentColumn, int entry, int profile, out Concrete[, ][] kids)
		{
			kids = null;
			for (int rowOffset = 0; rowOffset < entry; rowOffset++)
			{
				for (int colOffset = 0; colOffset < profile; colOffset++)
				{
					Concrete[] item;
					if (TryGetValue(FlexCel.Core.RedirectReport.OnRowDeleting(sheetRow + rowOffset, currentColumn + colOffset), out item))
					{
						if (kids == null)
						{
							kids = new Concrete[entry, profile][];
						}
						kids[rowOffset, colOffset] = item;
					}
				}
			}

			return kids != null;
		}

	}

	internal class RtlPlugin : List<SpritePackage>
	{
	}

	internal class OutlineEffect : List<SspiPackage>
	{
	}

	internal class SparkleInvite : Dictionary<long, int>
	{
		/// <summary>
		/// Holds current-sheet cells that some link targets. Sheet names are stored upper-cased and
		/// with both absolute flags false, so JobScheduled only matches addresses built the same
		/// way.
		/// </summary>
		private HashSet<FlexCel.Core.TCellAddress> FillLimit = new HashSet<FlexCel.Core.TCellAddress>();

		/// <summary>
		/// Holds encoded sheet-and-name ids of named ranges that links point to, compared without
		/// regard to case.
		/// </summary>
		private HashSet<string> Associations = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// For the active sheet, only links whose top-left cell lies inside pageWidth are mapped,
		/// and the range may extend past it. Indexes run downward, so when two links share a
		/// top-left cell the lowest index is written last and wins. Links on every other sheet are
		/// scanned through a clone whose ActiveSheet is switched, so only their targets get
		/// recorded.
		/// </summary>
		internal void TestNew(FlexCel.Core.ExcelFile pageSize, FlexCel.Core.TXlsCellRange pageWidth)
		{
			string currentSheetName = pageSize.SheetName;
			for (int linkIndex = pageSize.HyperLinkCount; linkIndex > 0; linkIndex--)
			{
				FlexCel.Core.TXlsCellRange rg = pageSize.GetHyperLinkCellRange(linkIndex);

				if (rg.Top >= pageWidth.Top && rg.Top <= pageWidth.Bottom && rg.Left >= pageWidth.Left && rg.Left <= pageWidth.Right)
				{
					this[FlexCel.Core.RedirectReport.OnRowDeleting(rg.Top, rg.Left)] = linkIndex;
				}
				ProcessLink(pageSize, linkIndex, currentSheetName);
			}

			FlexCel.Core.ExcelFile xls = pageSize.LightClone();
			for (int sheet = 1; sheet <= xls.SheetCount; sheet++)
			{
				if (sheet == pageSize.ActiveSheet) continue;
				xls.ActiveSheet = sheet;
				for (int linkIndex = xls.HyperLinkCount; linkIndex > 0; linkIndex--)
				{
					ProcessLink(xls, linkIndex, currentSheetName);
				}
			}
		}

		/// <summary>
		/// Only CurrentWorkbook links with a non-empty text mark count. A cell reference is kept
		/// only if it points at excludeSheet, and cell references to other sheets are dropped. A
		/// mark that is not a cell reference is tried as a named range, and any sheet is accepted
		/// there.
		/// </summary>
		private void ProcessLink(FlexCel.Core.ExcelFile pageSize, int fooValue, string excludeSheet)
		{
			FlexCel.Core.THyperLink hl = pageSize.GetHyperLink(fooValue);
			if (hl.LinkType == FlexCel.Core.THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(hl.TextMark))
			{
				FlexCel.Core.TCellAddress addr = new FlexCel.Core.TCellAddress();
				if (addr.TrySetCellRef(hl.TextMark))
				{
					if (string.Equals(addr.Sheet, excludeSheet, StringComparison.OrdinalIgnoreCase))
					{
						FillLimit.Add(new FlexCel.Core.TCellAddress(addr.Sheet.ToUpperInvariant(), addr.Row, addr.Col, false, false));
					}
				}
				else
				{
					string name, sheetName;
					if (GetPageHtml(pageSize, hl.TextMark, out name, out sheetName))
					{
						Associations.Add(name);
					}
				}
			}
		}

		internal bool JobScheduled(FlexCel.Core.TCellAddress position)
		{
			return FillLimit.Contains(position);
		}

		/// <summary>
		/// Keeps ASCII letters and digits, doubles '_', and writes every other char as '_', its
		/// uppercase unpadded hex code, then '_'. Doubling underscores keeps literal ones apart
		/// from escapes. For example, "My Sheet" becomes "My_20_Sheet" and "a_b" becomes "a__b".
		/// </summary>
		private static string TrySettingId(string text)
		{
			StringBuilder sb = new StringBuilder();

			for (int n=0; n< text.Length; n++)
			{
				char c = text[n];
				if (c >= '0' && c <= '9') sb.Append(c);
				else if (c >= 'A' && c <= 'Z') sb.Append(c);
				else if (c >= 'a' && c <= 'z') sb.Append(c);
				else if (c == '_') sb.Append("__");
				else
				{
					sb.Append("_");
					sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
					sb.Append("_");
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// The encoding never emits '-', so the separator cannot be confused with part of either
		/// encoded piece.
		/// </summary>
		internal static string RShiftInteger(string sheetName, string otherMethods)
		{
			return TrySettingId(sheetName) + "-" + TrySettingId(otherMethods);
		}

		/// <summary>
		/// The cell part is the column from TCellAddress.EncodeColumn followed by the row written
		/// with the invariant culture, so the id does not vary with the current culture.
		/// </summary>
		internal static string GetNextNode(string sheetName, int row, int col)
		{
			return TrySettingId(sheetName) + "-" + FlexCel.Core.TCellAddress.EncodeColumn(col) + row.ToString(CultureInfo.InvariantCulture);
		}

		internal bool GetChain(string sheetName, string otherMethods)
		{
			return Associations.Contains(RShiftInteger(sheetName, otherMethods));
		}

		/// <summary>
		/// A name without a sheet is looked up first in the active sheet's scope and then in the
		/// global scope (0). A name with a sheet must have a valid sheet index. Names whose
		/// SheetIndex falls outside 1..SheetCount are rejected. The returned id uses the sheet name
		/// taken from the range itself, not the text typed in the link.
		/// </summary>
		internal bool GetPageHtml(FlexCel.Core.ExcelFile xls, string value, out string namedRangeName, out string sheetName)
		{
			sheetName = "";
			namedRangeName = null;
			string range;
			if (!FlexCel.Core.TCellAddress.TryParseSheet(value, out sheetName, out range)) return false;

			FlexCel.Core.TXlsNamedRange nr;
			if (string.IsNullOrEmpty(sheetName))
			{
				nr = xls.GetNamedRange(range, -1, xls.ActiveSheet);
				if (nr == null) nr = xls.GetNamedRange(range, -1, 0);
			}
			else
			{
				int si = xls.GetSheetIndex(sheetName, false);
				if (si < 1 || si > xls.SheetCount) return false;
				nr = xls.GetNamedRange(range, -1, si);
			}
			if (nr == null) return false;

			if (nr.SheetIndex < 1 || nr.SheetIndex > xls.SheetCount) return false;

			sheetName = xls.GetSheetName(nr.SheetIndex);
			namedRangeName = RShiftInteger(sheetName, range);
			return true;
		}

	} //Class

	/// <summary>
	/// Treats two formats as equal when their fill, font color, size, style and name, both
	/// alignments and wrap match, and ignores all other properties. Solid fills compare FgColor.
	/// Other patterns compare BgColor and whether both are None. GetHashCode picks the same color,
	/// so formats that compare equal also hash equally.
	/// </summary>
	internal class EventSpec : IEqualityComparer<FlexCel.Core.TFlxFormat>
	{
		#region IEqualityComparer Members

		public bool Equals(FlexCel.Core.TFlxFormat x, FlexCel.Core.TFlxFormat y)
		{
			if (x.FillPattern.Pattern == FlexCel.Core.TFlxPatternStyle.Solid)
			{
				if (y.FillPattern.Pattern != FlexCel.Core.TFlxPatternStyle.Solid) return false;
				if (x.FillPattern.FgColor != y.FillPattern.FgColor) return false;
			}
			else
			{
				if (y.FillPattern.Pattern == FlexCel.Core.TFlxPatternStyle.Solid) return false;
				if ((x.FillPattern.Pattern == FlexCel.Core.TFlxPatternStyle.None) != (y.FillPattern.Pattern == FlexCel.Core.TFlxPatternStyle.None)) return false;
				if (x.FillPattern.BgColor != y.FillPattern.BgColor) return false;
			}
			if (x.Font.Color != y.Font.Color) return false;
			if (x.Font.Size20 != y.Font.Size20) return false;
			if (x.Font.Style != y.Font.Style) return false;
			if (x.Font.Name != y.Font.Name) return false;
			if (x.HAlignment != y.HAlignment) return false;
			if (x.VAlignment != y.VAlignment) return false;
			if (x.WillWrap != y.WillWrap) return false;
			return true;
		}

		public int GetHashCode(FlexCel.Core.TFlxFormat obj)
		{
			return FlexCel.Core.NoOpJob.ShowDialog(new object[]{ obj.FillPattern.Pattern == FlexCel.Core.TFlxPatternStyle.Solid ? obj.FillPattern.FgColor : obj.FillPattern.BgColor
				, obj.Font.Color, obj.Font.Size20, (int)obj.Font.Style, obj.Font.Name, (int)obj.HAlignment, (int)obj.VAlignment, obj.WillWrap});
		}
		#endregion
	}

	/// <summary>
	/// Keeps Utility intervals sorted by their default comparer. The rows run Markup..CurrentField
	/// and the columns SecureToken..KeyRole.
	/// </summary>
	internal class CV_DISCARDED
	{
		private List<Utility> DoUntil;
		internal CV_DISCARDED()
		{
			DoUntil = new List<Utility>();
		}

		/// <summary>
		/// Starts at the element just before the insertion point and absorbs every following
		/// interval whose rows overlap or touch the new one. Rows 3..4 and 4..6 merge, while 3..4
		/// and 5..6 do not. Rows and columns widen to the union. The first merged slot takes the
		/// result and later merged slots are removed. Counter8 is passed by ref, so the caller sees
		/// the widened bounds. If nothing merged, the interval is inserted at the insertion point.
		/// </summary>
		internal void TypedCreate(ref Utility Counter8)
		{
			if (DoUntil.Count == 0) { DoUntil.Add(Counter8); return; }

			int newPos = -1;
			int pos = DoUntil.BinarySearch(Counter8);
			if (pos < 0)
			{
				newPos = ~pos;
				pos = newPos - 1;
				if (pos < 0) pos = 0;
			}

			int joined = -1;
			int n = pos;
			while (n < DoUntil.Count)
			{
				Utility f = DoUntil[n];
				if (f.Markup <= Counter8.CurrentField && f.CurrentField >= Counter8.Markup)
				{
					Counter8.Markup = Math.Min(f.Markup, Counter8.Markup);
					Counter8.CurrentField = Math.Max(f.CurrentField, Counter8.CurrentField);
					Counter8.SecureToken = Math.Min(f.SecureToken, Counter8.SecureToken);
					Counter8.KeyRole = Math.Max(f.KeyRole, Counter8.KeyRole);
					if (joined < 0) joined = n;
					DoUntil[joined] = Counter8;
					if (joined == n) n++; else DoUntil.RemoveAt(n);
				}
				else if (n == pos)
				{
					n++;
				}
				else
				{
					if (joined < 0)
					{
						DoUntil.Insert(newPos, Counter8);
					}
					return;
				}
			}

			if (joined < 0)
			{
				DoUntil.Insert(newPos, Counter8);
			}

		}

		/// <summary>
		/// Checks only the interval just before row Desription's insertion point and the one after
		/// it. When neither contains the row, the result is the single cell (Desription,
		/// BodyRegion). The column is never compared with the stored columns.
		/// </summary>
		internal FlexCel.Core.TXlsCellRange UnboundType(int Desription, int BodyRegion)
		{
			Utility p = new Utility(Desription, 1, Desription, 1);
			int list = DoUntil.BinarySearch(p);
			if (list < 0)
			{
				list = ~list - 1;
				if (list < 0) list = 0;
			}

			for (int n = list; n <= list + 1; n++)
			{
				FlexCel.Core.TXlsCellRange loc = InitVars(Desription, n);
				if (loc != null) return loc;
			}
			return new FlexCel.Core.TXlsCellRange(Desription, BodyRegion, Desription, BodyRegion);
		}

		private FlexCel.Core.TXlsCellRange InitVars(int DateOfBirth, int EventName)
		{
			// An index past the end simply means no interval, which lets UnboundType probe list+1
			// without a bounds check.
			if (EventName >= DoUntil.Count) return null;
			Utility f = DoUntil[EventName];

			if (f.Markup <= DateOfBirth && f.CurrentField >= DateOfBirth)
			{
				return new FlexCel.Core.TXlsCellRange(f.Markup, f.SecureToken, f.CurrentField, f.KeyRole);
			}

			return null;
		}
	}

	/// <summary>
	/// The image is disposed only when the wrapper was created as its owner. The reference is
	/// cleared either way, so a second Dispose does nothing.
	/// </summary>
	internal class TextEventArgs : IDisposable
	{
		private bool Archive;
		internal FlexCel.Core.TUIImage BuildContent;
		internal TextEventArgs(FlexCel.Core.TUIImage AnotherThing, bool Recover)
		{
			BuildContent = AnotherThing;
			Archive = Recover;
		}
		#region IDisposable Members

		public void Dispose()
		{
			if (Archive && BuildContent != null) BuildContent.Dispose();
			BuildContent = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	internal class AddressOne : FlexCel.Pdf.IPdfTagActions
	{

		#region IPdfTagActions Members

		private FlexCel.Pdf.RegRel32 MustOverride;
		private FlexCel.Pdf.ErrorLogger StringField4;
		int VERSION;
		bool ModFlags;
		bool ParentModels;
		FlexCel.Core.TSheetType DummyNamespace;

		private int EventPtr = -1;
		private List<int> CursorId = new List<int>();

		public AddressOne(bool UserStackFrame)
		{
			ParentModels = UserStackFrame;
		}

		/// <summary>
		/// The workbook root id is reserved on the first call. The sheet element's ids are reserved
		/// lazily: one for the element, one per row group, one per shape row unless it is a chart
		/// sheet (-1), and one per cell. Pending RegRel32 data is flushed into that element. When
		/// GetPattern has flagged it, the element is stored under the root and its id kept, so the
		/// next page starts a fresh one.
		/// </summary>
		public void TagsInPage(int OldProxy, FlexCel.Pdf.IPdfPageTagger BlobContext)
		{
			if (EventPtr <= 0) EventPtr = BlobContext.GetObjectIds(1);
			if (StringField4 == null)
			{
				int compId = BlobContext.GetObjectIds(1);

				// Ceiling division that yields at least 1. If IsValidXri returned 10, VERSION=25
				// gives 24/10+1=3, and VERSION=0 gives -1/10+1=1 because integer division
				// truncates toward zero.
				int numRows = (VERSION - 1) / FlexCel.Pdf.ReferencedList.IsValidXri(ParentModels) + 1;
				if (numRows < 1) numRows = 1;

				int numShapes = DummyNamespace == FlexCel.Core.TSheetType.Chart? -1: BlobContext.GetObjectIds(numRows);
				int numCells = BlobContext.GetObjectIds(VERSION);
				StringField4 = new FlexCel.Pdf.ErrorLogger(compId, numShapes, numRows, numCells, VERSION, ParentModels, DummyNamespace);
			}

			if (MustOverride != null)
			{
				MustOverride.GetMemberList(StringField4, BlobContext);
				MustOverride = null;
			}

			if (ModFlags)
			{
				StringField4.StoreTrigger(EventPtr, BlobContext);
				CursorId.Add(StringField4.NestedScope);
				StringField4 = null;
				ModFlags = false;
			}
		}

		/// <summary>
		/// Does nothing if no page was ever tagged. Otherwise it stores any element still open and
		/// adds the Workbook root holding every collected child id.
		/// </summary>
		public void TagsTeardown(FlexCel.Pdf.IPdfTeardownTagger IsFixedSize)
		{
			if (EventPtr < 0) return;
			if (StringField4 != null)
			{
				StringField4.StoreTrigger(EventPtr, IsFixedSize);
				CursorId.Add(StringField4.NestedScope);
			}

			IsFixedSize.AddStructTag(EventPtr, -1, CursorId, "Workbook", null);
		}


		/// <summary>
		/// Maps the custom tag names onto the standard PDF structure types Figure, Sect, Art and
		/// Document.
		/// </summary>
		public void DefineRoles(FlexCel.Pdf.IPdfRoleTag IsSynthetic)
		{
			IsSynthetic.AddRole("Chart", "Figure");
			IsSynthetic.AddRole("Chartsheet", "Sect");
			IsSynthetic.AddRole("Diagram", "Figure");
			IsSynthetic.AddRole("Dialogsheet", "Sect");
			IsSynthetic.AddRole("Macrosheet", "Sect");
			IsSynthetic.AddRole("TextBox", "Art");
			IsSynthetic.AddRole("Workbook", "Document");
			IsSynthetic.AddRole("Worksheet", "Sect");
		}
		#endregion

		internal void GetPattern()
		{
			ModFlags = true;
		}

		/// <summary>
		/// The sizes are read only when TagsInPage creates the sheet element, so this must run
		/// before that sheet's first page.
		/// </summary>
		internal void VisitRuleSet(FlexCel.Core.TSheetType PreviousTool, int TextLength)
		{
			VERSION = TextLength;
			DummyNamespace = PreviousTool;
		}

		/// <summary>
		/// Data goes into a RegRel32 created on demand and is applied to the sheet element at the
		/// next TagsInPage.
		/// </summary>
		internal void Invert(int IndentSize, string MainAssembly, FlexCel.Core.TcpStats AccountName)
		{
			EnsureRegrel();
			MustOverride.Evaluate(IndentSize, MainAssembly, AccountName);
		}

		private void EnsureRegrel()
		{
			if (MustOverride == null) MustOverride = new FlexCel.Pdf.RegRel32();
		}

		internal void VisitField(int Asserted, int Counter9, int LoadedJobs)
		{
			EnsureRegrel();
			MustOverride.TestPut(Asserted, Counter9, LoadedJobs);
		}
	}

}
