/*
 * Holds plain data records used while rendering, plus two pieces of logic: cell-block lookup and
 * PDF structure tagging. Wrapper2 keeps a per-column ArraySeq_byte list of TypeVisitor row ranges.
 * CheckTarget registers a block and merges it with the ranges it overlaps until nothing grows, and
 * CreateComboBox returns the block that covers a cell. TypeMapFactory answers the PDF writer's
 * tagging callbacks: ResetContext, SwapSides, LocateOrder and OnEnter2 set state between calls,
 * TagsInPage turns that state into per-sheet tags, and TagsTeardown wraps the sheet tags in one
 * Workbook tag.
 */
namespace FlexCel.Render {
	using System;
	using System.Collections.Generic;

	using FlexCel.Core;
	using FlexCel.Pdf;

	/// <summary>
	/// Plain record whose constructor parameter order differs from the field order: the TPointF
	/// argument goes to Broker and the TUIRectangle argument goes to IsRunning.
	/// </summary>
	internal class IsEvent
	{
		internal int OrgCollection;
		internal int LogFactory;
		internal int LassoPolygon;
		internal int WhitelistHosts;
		internal string StdErr;
		internal bool InPattern;
		internal bool RedirectMethod;
		internal int IsProtocol;
		internal TUISize ContextEntries;
		internal TUIRectangle IsRunning;
		internal TPointF Broker;
		internal string HTTOPLEFT;
		internal string LockedToETag;
		internal int DefaultCharset;
		internal THtmlImageFormat JoinOuter;
		internal string Invalid;

		internal IsEvent(int Groups, int ImplClassName, int NumberToLimit, int AssetFilenames, string OriginalItems, bool HasBeenSeeked,
			bool TabIndex, int DbType, TUISize SitePrecedence, TPointF MessageLog, TUIRectangle MaximumItems, string Millis,
			string BindableWidth, int ProxyFormat, THtmlImageFormat LastDocument, string Extends)
		{
			OrgCollection		= Groups;
			LogFactory			= ImplClassName;
			LassoPolygon		= NumberToLimit;
			WhitelistHosts		= AssetFilenames;
			StdErr			= OriginalItems;
			InPattern		= HasBeenSeeked;
			RedirectMethod			= TabIndex;
			IsProtocol			= DbType;
			ContextEntries			= SitePrecedence;
			IsRunning			= MaximumItems;
			Broker	= MessageLog;
			HTTOPLEFT			= Millis;
			LockedToETag		= BindableWidth;
			DefaultCharset			= ProxyFormat;
			JoinOuter		= LastDocument;
			Invalid		= Extends;
		}
	}

	/// <summary>
	/// Plain record; DataContext receives the last constructor argument, after ModulusRole and
	/// AutoMappers.
	/// </summary>
	internal class ClientOptions
	{
		internal int FoundIssues;
		internal int ReadByte;
		internal string EventTypeIndex;
		internal string DataContext;
		internal bool ModulusRole;

		internal THtmlImageFormat AutoMappers;

		internal ClientOptions(int InferredType, int LastSegment, string TraceOutput, bool UserErrorIcon, THtmlImageFormat IntProperty3, string JoinType)
		{
			FoundIssues				= InferredType;
			ReadByte				= LastSegment;
			EventTypeIndex				= TraceOutput;
			ModulusRole				= UserErrorIcon;
			AutoMappers	= IntProperty3;
			DataContext			= JoinType;

		}
	}

	/// <summary>
	/// Plain record; Library receives the last constructor argument, not the third.
	/// </summary>
	internal class XshdRegexType
	{
		internal THeaderAndFooterPos ProjectImports;
		internal string FakeDnsDefault;
		internal string Library;
		internal bool OriginalName;

		internal THtmlImageFormat Operands;

		internal XshdRegexType(THeaderAndFooterPos IsFatalEnabled, string ImExplicit, bool Address,
			THtmlImageFormat ProcessName, string Easting)
		{
			ProjectImports				= IsFatalEnabled;
			FakeDnsDefault			= ImExplicit;
			OriginalName					= Address;
			Operands	= ProcessName;
			Library				= Easting;

		}
	}

	internal class Wrapper2
	{
		/// <summary>
		/// Keyed by column number; each list holds the merged row ranges that cover that column.
		/// </summary>
		internal Dictionary<int, ArraySeq_byte> SetterBuilder;

		internal Wrapper2()
		{
			SetterBuilder = new Dictionary<int, ArraySeq_byte>();
		}

		/// <summary>
		/// Inverted ranges and single cells are dropped, so every stored range has top &lt;=
		/// bottom, which the overlap tests in ArraySeq_byte depend on.
		/// </summary>
		internal void CheckTarget(int top, int left, int bottom, int right)
		{
			if (bottom < top || right < left) return;

			if (top == bottom && left == right) return;

			TypeVisitor Range = new TypeVisitor(top, left, bottom, right);

			IntLength(Range);
		}

		private bool CreateSibling(int col, out ArraySeq_byte colRanges)
		{
			return SetterBuilder.TryGetValue(col, out colRanges);
		}

		/// <summary>
		/// Repeats until a whole pass leaves the range unchanged, because merging in one column can
		/// widen the range into columns already visited.
		/// </summary>
		private void IntLength(TypeVisitor range)
		{
			TypeVisitor CheckInput;
			do
			{
				CheckInput = range;
				// The bound rereads range.First on every step, so widening to the right is handled
				// in the same pass, while widening to the left needs another pass.
				for (int Col = range.Alignment1; Col <= range.First; Col++)
				{

					ArraySeq_byte Merges;
					if (!CreateSibling(Col, out Merges))
					{
						Merges = new ArraySeq_byte();
						SetterBuilder.Add(Col, Merges);
					}
					Merges.CompileLayout(ref range);
				}
			} while (CheckInput != range);
		}

		/// <summary>
		/// Returns the stored block covering the cell; a column with no list yields just the cell
		/// itself.
		/// </summary>
		internal TXlsCellRange CreateComboBox(int row, int col)
		{
			ArraySeq_byte Merges;
			if (!CreateSibling(col, out Merges)) return new TXlsCellRange(row, col, row, col);

			return Merges.DeleteNode(row, col)
				;
		}

	}

	internal class ArraySeq_byte
	{
		/// <summary>
		/// Sorted by top row (CompareTo compares only Token), and merging keeps entries from
		/// overlapping in rows.
		/// </summary>
		private List<TypeVisitor> BusyTimeout;

		internal ArraySeq_byte()
		{
			BusyTimeout = new List<TypeVisitor>();
		}

		internal void CompileLayout(ref TypeVisitor range)
		{
			if (BusyTimeout.Count == 0)
			{
				BusyTimeout.Add(range);
				return;
			}

			int NodeToAdd = -1;
			// On an exact hit the entry shares the top row and therefore overlaps and merges, so
			// the -1 in NodeToAdd is never used for an insert.
			int StartPos = BusyTimeout.BinarySearch(range);

			if (StartPos < 0)
			{
				// NodeToAdd is the insertion point; the scan starts one entry earlier because that
				// entry can reach down into the new rows.
				NodeToAdd = ~StartPos;
				StartPos = NodeToAdd - 1;
				if (StartPos < 0) StartPos = 0;
			}

			int MergedPos = -1;
			int Pos = StartPos;
			while (Pos < BusyTimeout.Count)
			{
				TypeVisitor Current = BusyTimeout[Pos];
				// Rows overlap, so the range becomes the union of both. For example, with entries
				// rows 1-3 and 5-8, adding rows 4-6 skips 1-3, merges with 5-8 into 4-8, and
				// leaves two entries.
				if (Current.Token <= range.Label3 && Current.Label3 >= range.Token)
				{
					range.Token = Math.Min(Current.Token, range.Token);
					range.Label3 = Math.Max(Current.Label3, range.Label3);
					range.Alignment1 = Math.Min(Current.Alignment1, range.Alignment1);
					range.First = Math.Max(Current.First, range.First);

					if (MergedPos < 0) MergedPos = Pos;

					// The first overlapped slot holds the growing union; later overlapped entries
					// are removed, so Pos is not advanced after a removal.
					BusyTimeout[MergedPos] = range;
					if (MergedPos == Pos)
						Pos++;
					else
						BusyTimeout.RemoveAt(Pos);
				}
				else
				{
					// Only the entry above may fail to touch the range while later ones still
					// overlap; any later non-overlapping entry starts below the range's bottom,
					// and so do all entries after it.
					if (Pos == StartPos) {Pos++; continue;}

					if (MergedPos < 0) BusyTimeout.Insert(NodeToAdd, range);
					return;
				}
			}
			if (MergedPos < 0) BusyTimeout.Insert(NodeToAdd, range);
		}

			internal TXlsCellRange DeleteNode(int row, int col)
			{
				// Only Token matters to the search, so the columns of the key are filler.
				TypeVisitor Range = new TypeVisitor(row, 1, row, 1);
				int pos = BusyTimeout.BinarySearch(Range);

				if (pos < 0)
				{
					pos = ~pos - 1;
					if (pos < 0) pos = 0;
				}

				// Checks the entry at the search position and the one after it, for a range whose
				// rows include row.
				for (int i = pos; i <= pos + 1; i++)
				{
					TXlsCellRange OutPut = MixinWithArgs(row, i);
					if (OutPut != null) return OutPut;
				}

				return new TXlsCellRange(row, col, row, col);
			}

			private TXlsCellRange MixinWithArgs(int row, int index)
		{
			if (index >= BusyTimeout.Count) return null;

			TypeVisitor Cached = BusyTimeout[index];
			if (Cached.Token <= row && Cached.Label3 >= row)
				return new TXlsCellRange(Cached.Token, Cached.Alignment1, Cached.Label3, Cached.First);

			return null;
		}

	}

	/// <summary>
	/// Cell range: Token is top, Label3 bottom, Alignment1 left, First right.
	/// </summary>
	internal struct TypeVisitor : IComparable
	{
		internal int Token;
		internal int Label3;
		internal int Alignment1;
		internal int First;

		public TypeVisitor(int top, int left, int bottom, int right)
		{
			Token = top;
			Alignment1 = left;
			Label3 = bottom;
			First = right;
		}

		#region IComparable Members

		/// <summary>
		/// Orders by top row only, matching the sort of ArraySeq_byte; any non-TypeVisitor compares
		/// as smaller.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is TypeVisitor)) return -1;

			TypeVisitor other = (TypeVisitor)obj;
			return this.Token.CompareTo(other.Token);
		}

		#endregion

		/// <summary>
		/// Compares all four bounds, so IntLength's != notices growth in any direction.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is TypeVisitor)) return false;

			TypeVisitor other = (TypeVisitor)obj;
			return Token == other.Token && Label3 == other.Label3 && Alignment1 == other.Alignment1 && First == other.First;
		}

		public override int GetHashCode()
		{
			return UInt16Enum.DrawRectangle(new int[]{Token, Alignment1, Label3, First});
		}

		public static bool operator == (TypeVisitor left, TypeVisitor right) { return left.Equals(right); }

		public static bool operator != (TypeVisitor left, TypeVisitor right) { return !left.Equals(right); }
	}

	internal class CharRope : ICloneable
	{
		internal double CmdLineArgsVar;
		internal TUISmoothingMode LogDelegate;
		internal TUIInterpolationMode ColorBurn;
		internal bool TextDocument;
		internal TImageNaming SignedStart;
		internal TUIColor HitCount = TUIColor.Empty;
		internal bool StreamName;

		#region ICloneable Members

		/// <summary>
		/// Returns a new instance carrying the same field values.
		/// </summary>
		public object Clone()
		{
			return new CharRope()
			{
				CmdLineArgsVar = this.CmdLineArgsVar,
				LogDelegate = this.LogDelegate,
				ColorBurn = this.ColorBurn,
				TextDocument = this.TextDocument,
				SignedStart = this.SignedStart,
				HitCount = this.HitCount,
				StreamName = this.StreamName
			};
		}

		#endregion
	}

	internal class DynInitHelper
	{
		internal CharRope RowSize;
		internal THtmlImageFormat Implementing;
		internal DynInitHelper(CharRope settings, THtmlImageFormat imageFormat)
		{
			RowSize = settings;
			Implementing = imageFormat;
		}
	}

	internal class AjaxInput : IDisposable
	{
		internal TUIImage IteratorClass;
		private bool PrepareTimeout;

		/// <summary>
		/// ownsImage decides whether Dispose also disposes the image.
		/// </summary>
		internal AjaxInput(TUIImage image, bool ownsImage)
		{
			IteratorClass = image;
			PrepareTimeout = ownsImage;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (PrepareTimeout && IteratorClass != null) IteratorClass.Dispose();
			// Clearing the reference stops a second Dispose from disposing the image again.
			IteratorClass = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	internal class TypeMapFactory : IPdfTagActions
	{
		private SpecialInput XmlComment;
		private NancyCookie EnumNames;
		/// <summary>
		/// Object id of the Workbook tag, -1 until the first page is tagged.
		/// </summary>
		private int PingTimes = -1;
		private int MemTable;
		/// <summary>
		/// Ids of closed sheet tags, which become the Workbook tag's children.
		/// </summary>
		private List<int> BsonValue = new List<int>();
		private bool Forwarded;
		private bool TempDir;
		private TSheetType OpenFoldings;

		public TypeMapFactory(bool UpperBound)
		{
			TempDir = UpperBound;
		}

		#region IPdfTagActions Members
		/// <summary>
		/// Called per page. It lazily opens a sheet builder, flushes pending content into it, and
		/// closes the sheet if OnEnter2 marked it finished.
		/// </summary>
		public void TagsInPage(int page, IPdfPageTagger tagger)
		{
			if (PingTimes <= 0) PingTimes = tagger.GetObjectIds(1);

			if(EnumNames == null)
			{
				int rowsTag = tagger.GetObjectIds(1);
				// This is a ceiling division with a minimum of 1. For example, a count of 250 and
				// a divisor of 100 give 249/100+1 = 3.
				int numberOfRowsTags = (MemTable - 1) / EntryElement.ProcessWrite(TempDir) + 1;
				if (numberOfRowsTags < 1) numberOfRowsTags = 1;
				// Chart sheets get no row-break ids, so -1 is passed.
				int rowBreaksTag = OpenFoldings == TSheetType.Chart ? -1 : tagger.GetObjectIds(numberOfRowsTags);
				int cellDataTag = tagger.GetObjectIds(MemTable);

				EnumNames = new NancyCookie(rowsTag, rowBreaksTag, numberOfRowsTags, cellDataTag, MemTable, TempDir, OpenFoldings);
			}

			if (XmlComment != null)
			{
				XmlComment.AsBytes(EnumNames, tagger);
				XmlComment = null;
			}

			// The sheet closes only after this page's content has been flushed, and the next page
			// gets a new builder.
			if (Forwarded)
			{
				EnumNames.CreatePoints(PingTimes, tagger);
				BsonValue.Add(EnumNames.PeakWorkingSet);
				EnumNames = null;
				Forwarded = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger tagger)
		{
			// If no page was tagged, no Workbook tag is written.
			if (PingTimes < 0) return;

			// A sheet still open because OnEnter2 never followed it is closed here.
			if (EnumNames != null)
			{
				EnumNames.CreatePoints(PingTimes, tagger);
				BsonValue.Add(EnumNames.PeakWorkingSet);
			}

			tagger.AddStructTag(PingTimes, -1, BsonValue, "Workbook", null);
		}

		/// <summary>
		/// Maps the custom structure types to standard PDF structure roles.
		/// </summary>
		public void DefineRoles(IPdfRoleTag roles)
		{
			roles.AddRole("Chart", "Figure");
			roles.AddRole("Chartsheet", "Sect");
			roles.AddRole("Diagram", "Figure");
			roles.AddRole("Dialogsheet", "Sect");
			roles.AddRole("Macrosheet", "Sect");
			roles.AddRole("TextBox", "Art");
			roles.AddRole("Workbook", "Document");
			roles.AddRole("Worksheet", "Sect");
		}
		#endregion

		/// <summary>
		/// Marks the current sheet as finished; the next TagsInPage closes it.
		/// </summary>
		internal void OnEnter2()
		{
			Forwarded = true;
		}

		/// <summary>
		/// These values are read only when the sheet builder is created, so this must be called
		/// before the sheet's first TagsInPage.
		/// </summary>
		internal void ResetContext(TSheetType sheetType, int count)
		{
			MemTable = count;
			OpenFoldings = sheetType;
		}

		internal void SwapSides(int Messaging, string UseXmlEncoding, GetImage InnerScheduler)
		{
			Rebuild();
			XmlComment.AsLinked(Messaging, UseXmlEncoding, InnerScheduler);
		}

		/// <summary>
		/// Pending page content is created on demand and shared by SwapSides and LocateOrder until
		/// TagsInPage flushes it.
		/// </summary>
		private void Rebuild()
		{
			if (XmlComment == null) XmlComment = new SpecialInput();
		}

		internal void LocateOrder(int MouseSelection, int Centimeters, int AfterMap)
		{
			Rebuild();
			XmlComment.ProcessError(MouseSelection, Centimeters, AfterMap);
		}

	}

}
