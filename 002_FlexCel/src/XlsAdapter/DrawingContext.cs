/*
 * Keeps cell notes as records with id 28, each linked to a drawing client-data object that holds
 * the note's shape, text box and anchor. PopOperation is built either from raw record bytes
 * (options, object id, author) or from a text, author and drawing. In the second case it creates
 * the drawing object, computes the anchor for the cell and writes the text into the shape's text
 * box. HttpSend holds the notes stored under one index of TimedLock, and TimedLock passes each
 * call on to its lists so that anchors, drawing links and the author list are refreshed for every
 * note. Saving writes the options, with the show flag taken from the shape, then the object id,
 * then the author string, and TotalDataSize must match that layout.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// In a note record, ForceNewLine links to the drawing object and Defined keeps what TestNew
	/// returned for the cell. EditOpts holds the option bits, AllVersion the drawing object id and
	/// FnDo7 the author.
	/// </summary>
	internal class PopOperation : NormalRequest
	{
		[Borrower]
		internal TClientData ForceNewLine;

		private WriteCommit Defined;
		private ushort EditOpts;
		private int AllVersion;
		private string FnDo7;

		/// <summary>
		/// Reads the option bits at byte 4, the object id at byte 6 and the author string from byte
		/// 8. ForceNewLine stays null here, so the shape helpers return null or empty results until
		/// SetHint links the drawing.
		/// </summary>
		internal PopOperation(byte[] b)
		{
			EditOpts = BitConverter.ToUInt16(b, 4);
			AllVersion = BitConverter.ToUInt16(b, 6);
			long l;
			TRecordStrings.GetSession(true, b, 8, false, 0, out FnDo7, out l);
		}

		internal PopOperation(int ccolor, int col, TRichString s, string hints, TDrawing b, TImageProperties imgHandle, ExcelFile xls, TSheet plist, bool useBuiltInLayout)
		{
			// The column must lie in 0..Max_Columns, or an out-of-bounds error is thrown before
			// any drawing object is created.
			if (col < 0 || col > FlxConsts.Max_Columns)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, col, "Column", 0, FlxConsts.Max_Columns);
			}

			// The drawing object is created first because the anchor, the object id and the text
			// below are all reached through it.
			ForceNewLine = b.GetPosts(xls, imgHandle, plist, useBuiltInLayout);

			ProxyBehavior aes = SimplifyMacros();
			if (aes != null)
			{
				// Defined is kept so that SendAsset can hand it back to TestDistinctD when the
				// anchor is recomputed later.
				Defined = aes.TestNew(plist, ccolor, col);
			}
			// A note shown on the sheet (a box of another file that is not hidden) keeps fShow (0x0002).
			EditOpts = (ushort)(imgHandle is TObjectProperties shown && !shown.FHidden ? 2 : 0);
			// The record's object id is copied from the new drawing object so that the saved id
			// matches it.
			AllVersion = ForceNewLine.v3f9c5ce8b1b7499f94631281ece2a8b8;
			FnDo7 = hints;
			SendIntroCard(s, xls);
		}

		/// <summary>
		/// A linked drawing must have its container, or loading fails with ErrLoadingEscher. The
		/// container's CommandCaches then receives this note's drawing record before the base step
		/// runs.
		/// </summary>
		internal override void TestGUID()
		{
			if(ForceNewLine != null)
			{
				if (ForceNewLine.ReadRandomJson() == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
				ForceNewLine.ReadRandomJson().CommandCaches.GetParent(ForceNewLine.SanityTest());
			}
			base.TestGUID();
		}

		internal override int RecordId
		{
			get { return 28; }
		}

		internal override byte AwaitResult()
		{
			return 0;
		}

		internal override bool sce47ca3bf71b4a09a4bab12424767283
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the text of the note's text box, or an empty rich string when the drawing, its
		/// record or the text box is missing.
		/// </summary>
		internal TRichString KillNode()
		{
			if (ForceNewLine == null) return new TRichString();
			TDrawingRecord d = ForceNewLine.SanityTest();
			if (d == null) return new TRichString();

			TClientTextBox dim = d.GetListRoot<TClientTextBox>();
			if (dim == null) return new TRichString();
			return dim.TestForeignKey(null);
		}

		/// <summary>
		/// Writes the message into the text box, using the workbook's font list. It does nothing
		/// when any link in the chain is missing.
		/// </summary>
		internal void SendIntroCard(TRichString message, IFlexCelFontList workbook)
		{
			if (ForceNewLine == null) { return; }
			TDrawingRecord d = ForceNewLine.SanityTest();
			if (d == null) { return; }
			TClientTextBox dim = d.GetListRoot<TClientTextBox>();
			if (dim == null) { return; }
			dim.RunQueries(message, workbook);
		}

		internal TClientData CreateLabel()
		{
			return ForceNewLine;
		}

		internal TClientTextBox GetDimensions()
		{
			if (ForceNewLine == null) return null;
			TDrawingRecord d = ForceNewLine.SanityTest();
			if (d == null) return null;

			return d.GetListRoot<TClientTextBox>();
		}

		internal TShapeOptionsRecord AssertUnmap()
		{
			if (ForceNewLine == null) return null;
			TDrawingRecord d = ForceNewLine.SanityTest();
			if (d == null) return null;

			return d.GetListRoot<TShapeOptionsRecord>();
		}

		/// <summary>
		/// The copy shares the drawing object and the author, but AllVersion starts at 0 until
		/// TryDefaultFor or the non-attribute branch of SetHint reads it from the relinked drawing.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext nb)
		{
			PopOperation v = (PopOperation)base.DoCopy(nb);

			v.ForceNewLine = ForceNewLine;
			v.EditOpts = EditOpts;
			v.AllVersion = 0;
			v.FnDo7 = FnDo7;
			return v;
		}

		void SendAsset(ProxyBehavior aes, int i, int j, TSheet plist)
		{
			aes.TestDistinctD(Defined, plist, i, j);
		}

		internal override void NeedsId(TXlsCellRange f, int currentTrack, int version, int delta, TCopyContext nb)
		{
			TryDefaultFor(version, delta, nb);
		}

		/// <summary>
		/// Replaces the drawing object with the one GetModuleName returns for this version, delta
		/// and copy context, then takes that object's id.
		/// </summary>
		void TryDefaultFor(int version, int delta, TCopyContext nb)
		{
			if (ForceNewLine != null)
			{
				if (ForceNewLine.ReadRandomJson() == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
				nb.ToLineRange();
				ForceNewLine = (TClientData)ForceNewLine.GetModuleName(version, delta, nb);
				AllVersion = ForceNewLine.v3f9c5ce8b1b7499f94631281ece2a8b8;
			}
		}

		ProxyBehavior SimplifyMacros()
		{
			if (ForceNewLine == null) return null;
			TDrawingRecord d = ForceNewLine.SanityTest();
			if (d == null) return null;

			return (d.GetListRoot<ProxyBehavior>());
		}

		/// <summary>
		/// Recomputes the anchor for position i, j and returns it. A note without an anchor record
		/// gets a new TClientAnchor.
		/// </summary>
		internal TClientAnchor EnumTypeRefs(int i, int j, TSheet plist)
		{
			ProxyBehavior ny = SimplifyMacros();
			if (ny == null) return new TClientAnchor();
			SendAsset(ny, i, j, plist);
			return ny.WriteBlob();
		}

		/// <summary>
		/// With isAttribute set, the drawing object is looked up in b by the stored id. Otherwise
		/// the existing object is rebuilt through xlsBiff and the id is refreshed. In both cases
		/// the anchor value is recomputed and PageUp is set.
		/// </summary>
		internal void SetHint(TDrawing b, int icolor, int col, TSheet plist, bool isAttribute, TgaExporter xlsBiff)
		{
			if (isAttribute)
			{
				ForceNewLine = b.ToHashSet(AllVersion);
			}
			else
			{
				if (ForceNewLine != null) ForceNewLine = ForceNewLine.RehabService(xlsBiff) as TClientData;
				if (ForceNewLine != null) AllVersion = ForceNewLine.v3f9c5ce8b1b7499f94631281ece2a8b8;
			}

			ProxyBehavior aes = SimplifyMacros();
			if (aes != null)
			{
				Defined = aes.TestNew(plist, icolor, col);
				aes.PageUp = true;
			}
		}

		internal void Enqueue(int i, int j, TSheet plist)
		{
			ProxyBehavior ny = SimplifyMacros();
			if (ny != null) SendAsset(ny, i, j, plist);
		}

		internal override void SaveToStream(IXlsStreamWriter r, TSaveData flags, int row)
		{
			// fShow (0x0002) follows the shape's hidden flag, which showing or hiding the note changes.
			TShapeOptionsRecord shape = AssertUnmap();
			// Example: with EditOpts 0 and a visible shape, 0|2 = 2 is written. With EditOpts 2
			// and a hidden shape, 2&~2 = 0 is written. Without a shape, EditOpts is written
			// unchanged.
			r.ExpandNodes(shape == null ? EditOpts : (ushort)(shape.Visible ? EditOpts | 2 : EditOpts & ~2));
			// The id is stored in 16 bits, so any value above 65535 raises ErrTooManyEntries
			// rather than being truncated.
			if (AllVersion > ushort.MaxValue) XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, AllVersion, ushort.MaxValue);
			r.ExpandNodes((ushort)AllVersion);
			byte[] b = AnimateShow();

			r.CreatePush(b, b.Length);
		}

		byte[] AnimateShow()
		{
			// Encodes the author as a string with a two-byte length and no rich-text runs. The
			// buffer is one byte longer than the size OpenReadAsync reports, and the whole buffer
			// is written.
			TXlsString bw = new TXlsString(TStringLengthType.TwoBytes, ComputeSHA256(), (TRTFRun[])null, false);
			byte[] b = new byte[bw.OpenReadAsync() + 1];
			bw.BuildKey(b, 0);
			return b;
		}

		/// <summary>
		/// Returns the author cut to Max_CommentAuthor characters. A null or empty author is
		/// replaced by "a".
		/// </summary>
		public string ComputeSHA256()
		{
			if (FnDo7 == null || FnDo7.Length == 0) return "a";
			return FnDo7.Substring(0, Math.Min(FnDo7.Length, FlxConsts.Max_CommentAuthor));
		}

		internal override int TotalDataSize()
		{
			// The size is the base size plus 4 bytes for the two 16-bit fields, plus the encoded
			// author, and must match what SaveToStream writes.
			return base.TotalDataSize() + 4 + AnimateShow().Length;
		}

		internal void GetSafeField(CommentAuthorList isTouch)
		{
			// Adds this note's trimmed author to the shared list.
			isTouch.IsSigned(ComputeSHA256());
		}
	}

	internal class HttpSend : QueueRequest
	{
		internal HttpSend() : base(0) { }

		/// <summary>
		/// The mode the notes of a row are written with (0; the rows of cells use 1).
		/// </summary>
		internal override int MinSizeOfCluster
		{
			get { return 0; }
		}

		internal void ArgumentsAll(TDrawing b, int icolor, TSheet plist, bool isAttribute, TgaExporter xlsBiff)
		{
			// icolor is this list's index in TimedLock, and each entry's DstCol gives the note's
			// column.
			for (int i = 0; i < Count; i++)
			{
				this[i].AsPopOperation.SetHint(b, icolor, this[i].DstCol, plist, isAttribute, xlsBiff);
			}
		}

		internal void TextChanged(int icolor, TSheet plist)
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].AsPopOperation.Enqueue(icolor, this[i].DstCol, plist);
			}
		}

		internal void GetAliasOrName(CommentAuthorList farSea)
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].AsPopOperation.GetSafeField(farSea);
			}
		}
	}

	/// <summary>
	/// Holds one HttpSend list per index, and adds new lists when a note needs a higher index.
	/// SETTING keeps the XML elements passed to GetFullName.
	/// </summary>
	internal class TimedLock : _Child
	{
		internal TKeptXmlElementList SETTING;

		internal HttpSend RepeatSimple(int index) { return (HttpSend)this[index]; }

		internal void JValueToString(TCellEntry xyz, int j)
		{
			// Appends a new list for every index from oc35139c6e941408bae3911419038ee0c up to j,
			// then stores the entry in list j. For example, with a value of 3 and j = 5, three
			// lists are added. When j is below that value, nothing is added.
			for (int i = oc35139c6e941408bae3911419038ee0c; i <= j; i++)
			{
				SetKeywordRole.Add(AddKeywords(0));
			}
			this[j].LogExpected(xyz);
		}

		public CommentAuthorList FindOneById()
		{
			CommentAuthorList farSea = new CommentAuthorList();
			// Authors are gathered list by list into one new CommentAuthorList.
			for (int j = 0; j < oc35139c6e941408bae3911419038ee0c; j++)
			{
				RepeatSimple(j).GetAliasOrName(farSea);
			}
			return farSea;
		}

		protected override QueueRequest AddKeywords(int len)
		{
			return new HttpSend();
		}

		internal void CheckField(TDrawing b, TSheet plist, bool isAttribute, TgaExporter xlsBiff)
		{
			for (int i = 0; i < oc35139c6e941408bae3911419038ee0c; i++)
			{
				RepeatSimple(i).ArgumentsAll(b, i, plist, isAttribute, xlsBiff);
			}
		}

		internal void SetProxy(TSheet plist)
		{
			for (int i = 0; i < oc35139c6e941408bae3911419038ee0c; i++)
			{
				RepeatSimple(i).TextChanged(i, plist);
			}
		}

		internal bool IsProcedure(int col)
		{
			// The range checks come first, so the indexers are only reached for a valid col. The
			// result is true only for a non-null list that holds at least one note.
			return col >= 0 && col < oc35139c6e941408bae3911419038ee0c && SetKeywordRole[col] != null && this[col].Count > 0;
		}

		internal void GetClientRules(int i, int j, TRichString s, string hints, TDrawing b, TImageProperties imgHandle, ExcelFile xls, TSheet plist, bool useBuiltInLayout)
		{
			// The note is built for i, j and then stored in list i under column j.
			PopOperation p = new PopOperation(i, j, s, hints, b, imgHandle, xls, plist, useBuiltInLayout);
			JValueToString(new TCellEntry(j, -1, p), i);
		}

		internal void GetFullName(TKeptXmlElement setting) { TKeptXmlElementList.ForProperty(ref SETTING, setting); }
	}
}
