/*
 * Writes a PDF Type0 font with Identity-H encoding. Text becomes two-byte big-endian glyph codes,
 * optionally shaped through CircularList, and each emitted glyph is recorded in fontManager for
 * the ToUnicode map and in replacements for the width arrays. GetTimeAfter splits shaped text into
 * InternalType runs wherever the glyph offset changes, and Shutdown measures text width.
 * TestWhereBIsB must run before TestOkMissing, since it reserves the object numbers TestOkMissing
 * writes. Those objects are the Type0 dictionary, the descendant CIDFont, the ToUnicode stream and
 * its length, the descriptor and, when subsetting, the file and CIDSet objects.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class MongoIndex : FooScreenModel
	{
      private ConditionAdded fontManager;
      private int fontRefRoot;

      private int chunksRoot;
      private int toUnicodeRoot;
      private int fontDescriptorRoot;
      private int fileRoot;
      private int CIDSetRoot;

		private ListExtensions replacements;
		/// <summary>
		/// True only for TFontSubset.Subset. It decides whether file and CIDSet object numbers are
		/// reserved, and it is passed to the BaseFont name and the descriptor writer.
		/// </summary>
		private readonly bool subset;

		public MongoIndex(TUIFont aFont, int aCodePage, TFontSubset aSubsetEmbedding, bool aKerning, bool fallbackToDefault, DoNext aSynthStyle, TUIFontStyle aFontStyle, VenuesResponse aObfoscatorFlags)
			: base(aFont, aCodePage, aKerning, fallbackToDefault, aSynthStyle, aFontStyle, aObfoscatorFlags)
		{
			this.replacements = new ListExtensions();
			this.fontManager = new ConditionAdded();

			subset = aSubsetEmbedding == TFontSubset.Subset;
		}

		private static string GetIdentityH()
		{
			return ConfirmOrder.GetResolver(TPdfToken.IdentityHName);
		}

		#region ByteUtils
      /// <summary>
      /// Stores the low 16 bits of F0 high byte first; higher bits are dropped. F0 = 0x1234 writes
      /// 0x12 and then 0x34.
      /// </summary>
      internal static void ToArgb(byte[] ToBytes, int ToOffset, int F0)
      {
         ToBytes[ToOffset + 1] = (byte)F0;
         ToBytes[ToOffset] = (byte)(F0 >> 8);
      }
		#endregion

		internal override Bundle GetTimeAfter(Shorthand writer, int FirstChar, int LastChar, bool ShowProgress)
		{
			// Falls back to the unshaped InlineDefaults path when there is no position data or
			// NumLdloca.GetTextLine() is false.
			if (writer.IdleWaitTime == null || writer.IdleWaitTime.Length == 0 || !NumLdloca.GetTextLine())
				return InlineDefaults(writer, FirstChar, LastChar, ShowProgress);

			RefSym[] usedWith = BuildDatabase(writer.FullName, FirstChar, LastChar);
			return ReadAsString(usedWith, writer.IdleWaitTime, writer.TransactionId);
		}

		private Bundle ReadAsString(RefSym[] Charges, DbImage[] positions, DbImage[] details)
		{
			// DoCompare must allocate the per-glyph MetadataSystem slots before SetAuthor reads
			// them. AcceptElements resets the cursor to 0, so the offsets passed below act as
			// absolute indexes.
			CircularList changes = TriggerPaused(Charges, positions, details);
			changes.DoCompare();
			DoKeyPress(changes);
			changes.AcceptElements();

			// Two bytes per glyph, written by GetNextToken at offset 2 * i.
			byte[] bytes = new byte[2 * changes.JobKey];
			int lastEnd = 0;

			double lastX = 0;
			double lastY = 0;
         double remX = 0;
         double remWidth = 0;
         double remWidthSpace = 0;

			Bundle ret = new Bundle();
			for (int i = 0; i < changes.JobKey; i++)
			{
				ushort g = changes.TestOrWithAll(i);
            GetNextToken(bytes, i * 2, changes.TestBuildInfo(i), g);

				// Breaks before glyph i when TypeIsUnique reports a new offset or the previous
				// glyph has AsDouble set. Glyphs lastEnd..i-1 are first flushed as one run, with
				// the offset and sums gathered since lastEnd.
				if (TypeIsUnique(changes, i) || (i > 0 && changes.SetAuthor(i - 1).AsDouble))
				{
					if (lastEnd < i)
					{
						ret.IpString.Add(new InternalType(WebPair.RemoveTest1(bytes, false, lastEnd * 2, (i - lastEnd) * 2),
														lastX, lastY, remX, remWidth, 0, remWidthSpace));
					}
					// Offsets and advances are scaled by 1000 / IgnoreFailures; an Effect of 512
					// with IgnoreFailures 2048 gives 250.
					lastX = changes.SetAuthor(i).Effect * 1000 / NumLdloca.IgnoreFailures;
					lastY = changes.SetAuthor(i).IndexRebuild * 1000 / NumLdloca.IgnoreFailures;
					remX = 0;
					remWidth = 0;
					remWidthSpace = 0;

					lastEnd = i;
				}

            // The sums are reset inside the break before this glyph is added, so the glyph at a
            // break counts toward the new run.
            remX += NumLdloca.HtmlEncode(g);
				remWidth += changes.SetAuthor(i).LinkDemand * 1000 / NumLdloca.IgnoreFailures;
				remWidthSpace += changes.SetAuthor(i).StatsComputed * 1000 / NumLdloca.IgnoreFailures;
			}
			// Flushes the last run; with no glyphs, lastEnd equals JobKey and the bundle stays
			// empty.
			if (lastEnd < changes.JobKey)
			{
				int total = changes.JobKey;
				ret.IpString.Add(new InternalType(WebPair.RemoveTest1(bytes, false, lastEnd * 2, (total - lastEnd) * 2),
					lastX, lastY, remX, remWidth, 0, remWidthSpace));
			}
			return ret;
		}

		/// <summary>
		/// Glyph 0 starts a run only when its ValueToCompare is set; a later glyph starts one when
		/// its Effect or IndexRebuild differs from the previous glyph's.
		/// </summary>
		public static bool TypeIsUnique(CircularList PassedModules, int UniqueKey)
		{
			MetadataSystem g1 = PassedModules.SetAuthor(UniqueKey);

			if (UniqueKey == 0)
				return g1.ValueToCompare;

			MetadataSystem g0 = PassedModules.SetAuthor(UniqueKey - 1);

			return g1.Effect != g0.Effect || g1.IndexRebuild != g0.IndexRebuild;
		}

		private CircularList TriggerPaused(RefSym[] ChangeSource, DbImage[] FallbackFonts, DbImage[] selTo)
		{
			NumLdloca.EnsureBuffers();

			CircularList ret = new CircularList(ChangeSource, FallbackFonts, selTo);
         NumLdloca.DoMouseUp (ret);

			return ret;
		}

      /// <summary>
      /// Unshaped encoding of bufferSize units starting at CapHeight. A two-unit sequence reported
      /// by GetOptionParts becomes one glyph, so the buffer, sized at two bytes per unit, is
      /// trimmed. For example, one plain unit followed by one such pair gives 4 bytes instead of 6.
      /// </summary>
      protected override byte[] OnInlineType(string AlwaysSource, int CapHeight, int bufferSize)
      {
         byte[] ret = new byte[2 * bufferSize];

         int i = CapHeight;
         int cnt = 0;
         while (i < CapHeight + bufferSize)
         {
            if (SortByBuilder.GetOptionParts(AlwaysSource, i))
            {
               int c = SortByBuilder.EmitNull(AlwaysSource, i);
               int F0 = NumLdloca.BeforeStop(c, true, DefaultUser, NonceLock);
               GetNextToken(ret, cnt, new CorDebug(c), F0);
               cnt += 2;
               i += 2;
            }
            else
            {
               int F1 = NumLdloca.BeforeStop(AlwaysSource[i], true, DefaultUser, NonceLock);
               GetNextToken(ret, cnt, new CorDebug(AlwaysSource[i]), F1);
               cnt += 2;
               i++;
            }
         }

         if (cnt < ret.Length)
            Array.Resize<byte>(ref ret, cnt);

         return ret;
      }

      /// <summary>
      /// Maps the glyph through TargetHost.StartService and writes the result big-endian. The
      /// result is also stored with its CorDebug in fontManager, which CreateContract reads back,
      /// and with its HtmlEncode width in replacements, which PostOrder reads back.
      /// </summary>
      private void GetNextToken(byte[] elementColl, int ElementCount, CorDebug Data, int Processed)
      {
         int F1 = TargetHost.StartService(Processed, Data);
         ToArgb(elementColl, ElementCount, F1);
         fontManager.CreateMargin(F1, Data);
         replacements.EvaluateList((ushort)F1, NumLdloca.HtmlEncode(Processed));
      }

      /// <summary>
      /// Builds unshaped RefSym entries for LastChar units starting at FirstChar, so LastChar acts
      /// as a count here. A two-unit sequence gives one entry, so the 2 * LastChar array is trimmed
      /// to the entry count.
      /// </summary>
      private RefSym[] BuildDatabase(string target, int FirstChar, int LastChar)
      {
         RefSym[] ret = new RefSym[2 * LastChar];
         int i = FirstChar;
         int cnt = 0;

		 while (i < FirstChar + LastChar)
		 {
            if (SortByBuilder.GetOptionParts(target, i))
            {
               int c = SortByBuilder.EmitNull(target, i);
               int Internet = NumLdloca.BeforeStop(c, true, DefaultUser, NonceLock);
               ret[cnt] = new RefSym((ushort)Internet, c);
               cnt++;
               i += 2;
            }
            else
            {
               int Internet = NumLdloca.BeforeStop(target[i], true, DefaultUser, NonceLock);
               ret[cnt] = new RefSym((ushort)Internet, target[i]);
               cnt++;
               i++;
            }
         }
         if (cnt < ret.Length)
            Array.Resize<RefSym>(ref ret, cnt);

         return ret;
      }

      private void DoKeyPress(CircularList Resize)
      {
         NumLdloca.ReadValue(Resize);
      }

      /// <summary>
      /// Returns a text width. With position data it adds the shaped advances, scaled by 1000 /
      /// IgnoreFailures, to NumLdloca.PushColor over the shaped glyphs. Without position data it
      /// returns PushColor over per-unit glyph ids alone.
      /// </summary>
      public override double Shutdown(Shorthand String, bool Item, int textTitle, int NonQueryOp)
      {
         bool[] ContextOptions = new bool[NonQueryOp];
         int[] p;
         double ret = 0;
         if (String.IdleWaitTime != null && String.IdleWaitTime.Length != 0)
         {
            int j = 0;
            RefSym[] Charges = new RefSym[NonQueryOp];
            for (int bb = 0; bb < NonQueryOp; bb++)
            {
               if (!SortByBuilder.GetCtorTypes(String.FullName, bb, textTitle))
               {
                  int c = SortByBuilder.EmitNull(String.FullName, textTitle + bb);
                  Charges[j] = new RefSym((ushort)NumLdloca.BeforeStop(c, true, DefaultUser, NonceLock), c);
                  j++;
               }
            }
            // Units for which GetCtorTypes is true are left out, so the array is trimmed to the j
            // entries filled.
            if (j < Charges.Length)
               Array.Resize<RefSym>(ref Charges, j);
            CircularList changes = TriggerPaused(Charges, String.IdleWaitTime, String.TransactionId);

            changes.DoCompare();
            DoKeyPress(changes);
            changes.AcceptElements();

            // Every glyph's shaped advance is added to the sum.
            for (int i = 0; i < changes.JobKey; i++)
            {
               ret += changes.SetAuthor(i).LinkDemand * 1000 / NumLdloca.IgnoreFailures;
            }
            p = new int[changes.JobKey];
            for (int bb = 0; bb < p.Length; bb++)
            {
               p[bb] = changes.TestOrWithAll(bb);
            }
         }
         else
         {
            p = new int[NonQueryOp];
            for (int bb = 0; bb < NonQueryOp; bb++)
            {
               if (!SortByBuilder.GetCtorTypes(String.FullName, textTitle + bb, 0))
               {
                  int c = SortByBuilder.EmitNull(String.FullName, textTitle + bb);
                  p[bb] = NumLdloca.BeforeStop(c, true, DefaultUser, NonceLock);
               }
               else
               {
                  // Skipped units keep their slot with glyph 0 and are flagged in ContextOptions;
                  // in the shaped branch every flag stays false.
                  ContextOptions[bb] = true;
                  p[bb] = 0;
               }
            }
         }
         return ret + NumLdloca.PushColor(p, Item, ContextOptions);
      }

      /// <summary>
      /// Object numbers are reserved only while fontRefRoot &lt;= 0, so repeated calls keep the
      /// same numbers. Four are always reserved, plus fileRoot and CIDSetRoot when subsetting.
      /// </summary>
      public override void TestWhereBIsB(LazyInit action, CustomProfile1 OnImportedClick)
      {
         base.TestWhereBIsB(action, OnImportedClick);

         if (fontRefRoot <= 0)
         {
            fontRefRoot = OnImportedClick.RouteResolver();
            chunksRoot = OnImportedClick.RouteResolver();
            toUnicodeRoot = OnImportedClick.RouteResolver();
            fontDescriptorRoot = OnImportedClick.RouteResolver();
            if (subset)
            {
               fileRoot = OnImportedClick.RouteResolver();

               CIDSetRoot = OnImportedClick.RouteResolver();
            }
         }
      }

      /// <summary>
      /// Writes the DW default width and the W array from the widths gathered in replacements, so
      /// it has to follow all GetNextToken calls.
      /// </summary>
      private void PostOrder(LazyInit x)
      {
         DelayedOption.FindTool(x, TPdfToken.DWName, replacements.IsUnsigned());
         DelayedOption.Within(x, TPdfToken.WName, replacements.Defaults());
      }

      public override void TestOkMissing(LazyInit handle, CustomProfile1 agnosticMetaData)
      {
         SymWriter.ExpectedLength(agnosticMetaData, handle, FSharp);

         DelayedOption.VisitChildren(handle);

         DelayedOption.YahooFinance(handle, TPdfToken.TypeName, TPdfToken.FontName);
         DelayedOption.YahooFinance(handle, TPdfToken.SubtypeName, TPdfToken.Type0Name);
         DelayedOption.Within(handle, TPdfToken.BaseFontName, CloseInput(true, subset));
         DelayedOption.Within(handle, TPdfToken.EncodingName, GetIdentityH());

         DelayedOption.Within(handle, TPdfToken.DescendantFontsName,
            ConfirmOrder.GetResolver(TPdfToken.OpenArray) + SymWriter.ScheduleJobs(chunksRoot) + ConfirmOrder.GetResolver(TPdfToken.CloseArray));

         DelayedOption.Within(handle, TPdfToken.ToUnicodeName, SymWriter.ScheduleJobs(toUnicodeRoot));

         // The Type0 dictionary ends here. Then the descendant CIDFont object at chunksRoot, which
         // DescendantFonts above refers to, begins.
         DelayedOption.CloneContext(handle);
         SymWriter.CreateTagSpans(handle);
         SymWriter.ExpectedLength(agnosticMetaData, handle, chunksRoot);

         DelayedOption.VisitChildren(handle);
         DelayedOption.YahooFinance(handle, TPdfToken.TypeName, TPdfToken.FontName);
         // CIDFontType0 when Updateable is set, otherwise CIDFontType2.
         TPdfToken subtype = TPdfToken.CIDFontType2;
         if (Updateable) subtype = TPdfToken.CIDFontType0;
         DelayedOption.YahooFinance(handle, TPdfToken.SubtypeName, subtype);
         DelayedOption.Within(handle, TPdfToken.BaseFontName, CloseInput(true, subset));
         VBLexer.OnErrorMethod(handle, ConfirmOrder.GetResolver(TPdfToken.CIDSystemInfo));
         VBLexer.OnErrorMethod(handle, ConfirmOrder.GetResolver(TPdfToken.CIDToGIDMap));

         PostOrder(handle);

         DelayedOption.Within(handle, TPdfToken.FontDescriptorName, SymWriter.ScheduleJobs(fontRefRoot));

         DelayedOption.CloneContext(handle);
         SymWriter.CreateTagSpans(handle);
         handle.FindUsesLimit(agnosticMetaData);

         OnTextEntering(handle, agnosticMetaData);

         AddWhere(handle, fontRefRoot, fileRoot, CIDSetRoot, agnosticMetaData, true, subset);
      }

      /// <summary>
      /// The ToUnicode stream's length is written afterwards as the content of object
      /// fontDescriptorRoot. FileFound is read before and after the body, and the difference is
      /// emitted, so the length need not be known when the stream header is written.
      /// </summary>
      private void OnTextEntering(LazyInit attrs, CustomProfile1 ctrl)
      {
         SymWriter.ExpectedLength(ctrl, attrs, toUnicodeRoot);

         BsonChunk.SetName(attrs, fontDescriptorRoot, DayOfMonth);
         long startCalc = attrs.FileFound;

         bool uncompressedMetadata = attrs.Editing;
         // Editing is set to DayOfMonth only while the body is written, and the finally block
         // restores it even if writing throws.
         try
         {
            attrs.Editing = DayOfMonth;
            CreateContract(attrs);

         }
         finally
         {
            attrs.Editing = uncompressedMetadata;
         }
         long endCalc = attrs.FileFound;
         BsonChunk.BogusReturn(attrs);

         SymWriter.CreateTagSpans(attrs);
         SymWriter.ExpectedLength(ctrl, attrs, fontDescriptorRoot);

         VBLexer.OnErrorMethod(attrs, (endCalc - startCalc).ToString(CultureInfo.InvariantCulture));

         SymWriter.CreateTagSpans(attrs);
      }

      /// <summary>
      /// Writes the ToUnicode template prefix and suffix, with carriage returns removed, around the
      /// code mapping. The mapping comes from TargetHost.NotMapped1.Female when NotMapped1 is set
      /// and from fontManager otherwise.
      /// </summary>
      private void CreateContract(LazyInit attrs)
      {
         string toUnicodeData = ConfirmOrder.GetResolver(TPdfToken.ToUnicodeData).Replace("\r", "");
         VBLexer.OnErrorMethod(attrs, toUnicodeData);
         if (TargetHost.NotMapped1 == null)
         {
            VBLexer.OnErrorMethod(attrs, fontManager.PushInstance());
         }
         else
         {
            VBLexer.OnErrorMethod(attrs, TargetHost.NotMapped1.Female.PushInstance());
         }
         toUnicodeData = ConfirmOrder.GetResolver(TPdfToken.ToUnicodeData2).Replace("\r", "");
         VBLexer.OnErrorMethod(attrs, toUnicodeData);
      }

      /// <summary>
      /// Bit string with the first FieldOfView bits set, high bit first. FieldOfView 10 gives two
      /// bytes, 255 and then 255 &lt;&lt; 6 truncated to 0xC0; a multiple of 8 gives all 255; 0
      /// gives a single zero byte.
      /// </summary>
      public override byte[] WriteFlags()
      {
         int trueLength = (TargetHost.NotMapped1.FieldOfView - 1) / 8 + 1;
         byte[] ret = new byte[trueLength];
         for (int i = 0; i < ret.Length - 1; i++)
         {
            ret[i] = 255;
         }
         int l = (TargetHost.NotMapped1.FieldOfView - 1) % 8 + 1;
         ret[ret.Length - 1] = (byte)(255 << (8 - l));
         return ret;
      }
	}
}
