/*
 * Holds the data structures that carry cell styles, hyperlink targets and named ranges while a
 * workbook range is rendered. GetImage bundles a workbook with its settings and wraps output
 * writers in IsFunction objects. AllowRole collects LeafClass style records per cell key and can
 * gather them for a rectangular block. GsaIcamProfile indexes hyperlinks and records link targets
 * inside the workbook; AsUInt64 must run first, because CheckArguments and TestSerializer only
 * query the sets it fills. MvxViewModel groups user named ranges by sheet and top-left corner.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using System.IO;

namespace FlexCel.Render
{
	internal class GetImage
	{
		internal ExcelFile xls;
		internal int ForegroundColor;
		internal TXlsCellRange[] RefProp;
		internal MongoException Exe;
		internal string WebLib;
		internal bool ColCounters;

		internal GetImage(ExcelFile xls, string WebLib, int ForegroundColor, TXlsCellRange[] RefProp, MongoException Exe, bool ColCounters)
		{
			this.xls = xls;
			this.WebLib = WebLib;
			this.ForegroundColor = ForegroundColor;
			this.RefProp = RefProp;
			this.Exe = Exe;
			this.ColCounters = ColCounters;
		}

		/// <summary>
		/// Each call builds a new IsFunction around Output; calling CheckIn on that object disposes
		/// Output.
		/// </summary>
		internal IsFunction IsValidUri(TextWriter Output)
		{
			return new IsFunction(Output, WebLib);
		}
	}

	internal class JsonReader
	{
		public long AbstractProcedure;
		public long CellValue_Out;
	}

	internal class IsFunction
	{
		public string ExtraWhere;
		public TextWriter DescrField;
		public JsonReader Enum;

		public IsFunction()
		{
			Enum = null;
		}

		public IsFunction(TextWriter writer, string Author)
		{
			Enum = null;
			this.ExtraWhere = Author;
			this.DescrField = writer;
		}

		/// <summary>
		/// DescrField must be set, so this throws after CheckIn or when the parameterless
		/// constructor was used.
		/// </summary>
		public Encoding Encoding
		{
			get { return DescrField.Encoding; }
		}

		/// <summary>
		/// The field is cleared after disposal, so further calls do nothing.
		/// </summary>
		internal void CheckIn()
		{
			if (DescrField != null)
			{
				DescrField.Dispose();
			}
			DescrField = null;
		}

	}

    /// <summary>
    ///A class that contains the styles for one class. This is Immutable.
    /// </summary>
    sealed class LeafClass
    {
        internal readonly int FillColor;
        internal readonly int Format;
        internal readonly int DeleteTrap;
        internal readonly int FirstIndex;
        internal readonly string SendToConsole;
        internal readonly bool Hex;
        internal readonly bool NoIndex;
        internal readonly int SentBy;
        internal readonly TUISize History;
        internal readonly TUIRectangle ClearSelection;
        internal readonly TPointF OverloadUnion;
        internal readonly string Memory;
        internal readonly string MetaKeys;
        internal readonly string ValidMins;
        internal readonly int ReverseAttribs;
		internal readonly THtmlImageFormat PropertySort;
		internal readonly string RegexOptions;

        /// <summary>
        /// Parameters do not map to fields of the same name. Each one goes to the field at its
        /// position in the assignments below, for example BorderColor into Format and CellPadding
        /// into OverloadUnion.
        /// </summary>
        internal LeafClass(int FillColor, int BorderColor, int XfFmt, int XfIndex, string FontName, bool IsVertical, bool IsRightToLeft, int Rotation, TUISize FontSize, TPointF CellPadding, TUIRectangle CellBorders, string HAlign, string VAlign, string WrapText, int FontStyle, THtmlImageFormat ImageFormat, string FontUnderline)
        {
            this.FillColor = FillColor;
            this.Format = BorderColor;
            this.DeleteTrap = XfFmt;
            this.FirstIndex = XfIndex;
            this.SendToConsole = FontName;
            this.Hex = IsVertical;
            this.NoIndex = IsRightToLeft;
            this.SentBy = Rotation;
            this.History = FontSize;
            this.ClearSelection = CellBorders;
            this.OverloadUnion = CellPadding;
            this.Memory = HAlign;
            this.MetaKeys = VAlign;
            this.ValidMins = WrapText;
            this.ReverseAttribs = FontStyle;
            this.PropertySort = ImageFormat;
            this.RegexOptions = FontUnderline;
        }
    }

	#region AllowRole
	
	//This class is a dictionary of arrays. The key is the packed row and column of a cell, and the value holds all the style classes for that cell.
	sealed class AllowRole : Dictionary<long, LeafClass[]>
    {
        /// <summary>
        /// Appends Finder in call order without checking for duplicates. A new array one element
        /// longer is built on every call, so arrays handed out earlier keep their old length.
        /// </summary>
        public void GetScore(int row, int col, LeafClass Finder)
        {
            long rc = MongoMaxKey.OAuthPrompt(row, col);
            LeafClass[] l;
            if (this.TryGetValue(rc, out l))
            {
                LeafClass[] l2 = new LeafClass[l.Length + 1];
                Array.Copy(l, 0, l2, 0, l.Length);
                l2[l.Length] = Finder;
                l = l2;
            }
            else
            {
                l = new LeafClass[1];
                l[0] = Finder;
            }

            // Storing is required because the appended array replaces the old one.
            this[rc] = l;
        }

        /// <summary>
        /// Scans a rowsPerLeaf by colsPerLeaf block starting at row, col, and allocates Result only
        /// on the first hit. For example, row 5, col 2 and a 2x3 block checks rows 5-6 and cols
        /// 2-4; if only (6,3) has styles, Result[1,1] holds them and the other slots stay null. If
        /// nothing matches, or a size is zero or negative, the method returns false with Result
        /// null.
        /// </summary>
        public bool ReadModules(int row, int col, int rowsPerLeaf, int colsPerLeaf, out LeafClass[,][] Result)
        {
            Result = null;
            for (int r = 0; r < rowsPerLeaf; r++)
            {
                for (int c = 0; c < colsPerLeaf; c++)
                {
                    LeafClass[] l;
                    if (TryGetValue(MongoMaxKey.OAuthPrompt(row + r, col + c), out l))
                    {
                        if (Result == null) Result = new LeafClass[rowsPerLeaf, colsPerLeaf][];
                        Result[r, c] = l;
                    }
                }
            }

            return Result != null;
        }
    }
	#endregion

    sealed class MyEnumerator
    {
        readonly Dictionary<int, bool> Exception = new Dictionary<int, bool>();
        /// <summary>
        /// Returns true only if every position from pos to pos+tiles-1 is already present. Only a
        /// miss with tiles 1 records pos. On an empty set, (4,1) returns false and records 4, and a
        /// second (4,1) returns true. (4,2) returns false because 5 is missing, and adds nothing.
        /// tiles 0 returns true.
        /// </summary>
        internal bool HasProperties(int pos, int tiles)
        {
            for (int i = 0; i < tiles; i++)
            {
                if (!Exception.ContainsKey(pos + i))
                {
                    if (tiles == 1) Exception.Add(pos, true);
                    return false;
                }
            }

            return true;
        }
    }

	sealed class FancyReader 
	{
		internal int StepIncrement;
		internal int Cache;
		internal string RoleDeleted;
		internal string NextHash;
		internal bool Combobox;
		internal THtmlImageFormat Involvements;

		internal FancyReader(int TextureFormat, int PropInfo, string Size, bool Metadata, THtmlImageFormat ProjectKind, string FactoryHas)
		{
			this.StepIncrement = TextureFormat;
			this.Cache = PropInfo;
			this.RoleDeleted = Size;
			this.Combobox = Metadata;
			this.Involvements = ProjectKind;
			this.NextHash = FactoryHas;
		}
	}

	sealed class Inflector : List<FancyReader>{}

	sealed class FakeEvent
	{
		internal FlexCel.Core.THeaderAndFooterPos HeightProperty;
		internal string UseThrowOnError;
		internal string MinZValue;
		internal bool EmbeddedSemi;
		internal THtmlImageFormat sessionAffinity;

		internal FakeEvent(FlexCel.Core.THeaderAndFooterPos CreditRating, string PropertyNameOverride, bool SelectedClassName, THtmlImageFormat ClassIndex, string MinItemsCursor)
		{
			this.HeightProperty= CreditRating;
			this.UseThrowOnError = PropertyNameOverride;
			this.EmbeddedSemi = SelectedClassName;
			this.sessionAffinity = ClassIndex;
			this.MinZValue = MinItemsCursor;
		}
	}

	class ManualQueue: List<FakeEvent>{}


	/// <summary>
	///  This class maps the packed position of each hyperlink cell in the exported range to the index of the hyperlink.
	///  It also caches the cells and named ranges that are targets of links inside the current workbook.
	/// </summary>
	sealed class GsaIcamProfile:  Dictionary<long, int>
	{
		/// <summary>
		/// Walks the active sheet's hyperlinks from last to first. When two links share a top-left
		/// cell, the lower index is written last and wins. Every link, inside the range or not,
		/// goes to TryCreateJoin. Other sheets are then scanned by switching ActiveSheet on
		/// LightClone rather than on xls.
		/// </summary>
		internal void AsUInt64(ExcelFile xls, TXlsCellRange R1C1)
		{
			string OriginalSheetName = xls.SheetName;

			for (int i = xls.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange link = xls.GetHyperLinkCellRange(i);
				// Only the link's top-left corner is tested (bounds inclusive), so a link that
				// starts outside the range is not indexed even if it overlaps it.
				if (link.Top >= R1C1.Top && link.Top <= R1C1.Bottom
					&& link.Left >= R1C1.Left && link.Left <= R1C1.Right)
				{
					base[MongoMaxKey.OAuthPrompt(link.Top, link.Left)] = i;
				}

				TryCreateJoin(xls, i, OriginalSheetName);
			}

			ExcelFile LightClone = xls.LightClone();
			for (int j = 1; j <= LightClone.SheetCount; j++)
			{
				if (j != xls.ActiveSheet)
				{
					LightClone.ActiveSheet = j;
					for (int i = LightClone.HyperLinkCount; i > 0; i--)
					{
						TryCreateJoin(LightClone, i, OriginalSheetName);
					}
				}
			}
		}

		/// <summary>
		/// Only CurrentWorkbook links with a non-empty TextMark count. A cell reference is kept
		/// only when its sheet matches OriginalSheetName, ignoring case. Any other text is resolved
		/// as a named range, and its key is stored in _hln.
		/// </summary>
		private void TryCreateJoin(ExcelFile xls, int i, string OriginalSheetName)
		{
			THyperLink link = xls.GetHyperLink(i);
			if (link.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(link.TextMark))
			{
				TCellAddress ca = new TCellAddress();
				if (ca.TrySetCellRef(link.TextMark))
				{
					if (string.Equals(ca.Sheet, OriginalSheetName, StringComparison.OrdinalIgnoreCase))
						_hla.Add(new TCellAddress(ca.Sheet.ToUpperInvariant(), ca.Row, ca.Col, false, false));
				}
				else
				{
					string result;
					string NewSheet;
					if (GetJobBuilder(xls, link.TextMark, out result, out NewSheet)) _hln.Add(result);
				}
			}
		}

		/// <summary>
		///  This method determines if a hyperlink in the workbook points to the cell.
		/// </summary>
		/// <param name="cellRef"></param>
		internal bool CheckArguments(TCellAddress cellRef)
		{
			// Addresses are stored with an upper-invariant sheet name and both flags false, so
			// cellRef must be built the same way to match.
			return _hla.Contains(cellRef);
		}

		/// <summary>
		/// Digits and ASCII letters are kept, an underscore is doubled, and any other character
		/// becomes an underscore, its UTF-16 code in hex, and another underscore. For example, "My
		/// Sheet_1" becomes "My_20_Sheet__1". A '-' is escaped to "_2D_", so the separator in
		/// NameConflict3 and OrderMembers cannot appear inside an escaped part.
		/// </summary>
		private static string CreateQuery(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char ch = s[i];
				if (ch >= '0' && ch <= '9')
				{ sb.Append(ch); continue; }

				if (ch >= 'A' && ch <= 'Z')
				{ sb.Append(ch); continue; }

				if (ch >= 'a' && ch <= 'z')
				{ sb.Append(ch); continue; }


				if (ch == '_')
				{ sb.Append("__"); continue; }

				sb.Append("_");
				// The hex is not padded; the closing underscore marks its end, so 'é' becomes
				// "_E9_".
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)ch);
				sb.Append("_");
			}

			return sb.ToString();
		}
		internal static string NameConflict3(string SheetName, string PeopleList)
		{
			return CreateQuery(SheetName) + "-" + CreateQuery(PeopleList);
		}

		internal static string OrderMembers(string SheetName, int StrokeColor, int LogFile)
		{
			return CreateQuery(SheetName) + "-" + TCellAddress.EncodeColumn(LogFile) + StrokeColor.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Builds the same key that TryCreateJoin stores, and _hln compares keys ignoring case.
		/// </summary>
		internal bool TestSerializer(string SheetName, string EndCount)
		{
			return _hln.Contains(NameConflict3(SheetName, EndCount));
		}

		/// <summary>
		/// Without a sheet prefix, the name is looked up for the active sheet first and then with
		/// sheet 0. With a prefix, that sheet must exist. The key uses the sheet name taken from
		/// the named range's own SheetIndex, not the sheet written in str. On failure key stays
		/// null, and SheetName may hold what TryParseSheet produced.
		/// </summary>
		internal bool GetJobBuilder(ExcelFile xls, string str, out string key, out string SheetName)
		{
			SheetName = "";
			key = null;

			string NoSheet;
			if (!TCellAddress.TryParseSheet(str, out SheetName, out NoSheet)) return false;

			TXlsNamedRange nr;
			if (string.IsNullOrEmpty(SheetName))
			{
				nr = xls.GetNamedRange(NoSheet, -1, xls.ActiveSheet);
				if (nr == null) nr = xls.GetNamedRange(NoSheet, -1, 0);
			}
			else
			{
				int NamedRanges = xls.GetSheetIndex(SheetName, false);
				if (NamedRanges < 1 || NamedRanges > xls.SheetCount) return false;

				nr = xls.GetNamedRange(NoSheet, -1, NamedRanges);
			}

			if (nr == null) return false;
			if (nr.SheetIndex < 1 || nr.SheetIndex > xls.SheetCount) return false;
			SheetName = xls.GetSheetName(nr.SheetIndex);
			key = NameConflict3(SheetName, NoSheet);
			return true;
		}

		readonly HashSet <TCellAddress> _hla = new HashSet<TCellAddress>();
		readonly HashSet<string> _hln = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Stores NamedRanges by its top-left position.
	/// </summary>
	sealed class MvxViewModel : Dictionary <JsonFormatter, TXlsNamedRange[]>

	{
		/// <summary>
		/// Skips built-in ranges and ranges with SheetIndex 0 or less. Because iteration is
		/// descending, each array lists higher range indexes first. The dictionary is never
		/// cleared, so a second call adds duplicates.
		/// </summary>
		internal void AttachedEvent(ExcelFile xls)
		{
			for (int i = xls.NamedRangeCount; i >0; i--)
			{
				TXlsNamedRange nr = xls.GetNamedRange(i);
				if (nr.BuiltIn) continue;
				if (nr.SheetIndex <= 0) continue;
				
				JsonFormatter nrkey = new JsonFormatter(nr.SheetIndex, nr.Top, nr.Left);
				TXlsNamedRange[] nrs;
				if (TryGetValue(nrkey, out nrs))
				{
                    // Array.Resize yields a new array, so it must be written back into the
                    // dictionary.
                    Array.Resize(ref nrs, nrs.Length + 1);
					nrs[nrs.Length - 1] = nr;
					this[nrkey] = nrs;
				}
				else
				{
					this[nrkey] = new [] { nr };
				}	
			}
		}
	}
}
