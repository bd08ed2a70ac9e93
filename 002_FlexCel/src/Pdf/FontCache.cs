/*
 * Resolves font bytes, caches parsed fonts, and describes two kinds of PDF font objects.
 * SqlDataContext.OnReset gets data through GetFontData, parses it, and works out which bold or
 * italic styles the data lacks. It returns one TreeFlattener for each parsed-font key and subset
 * flag. GetFontData tries, in order, the font's own bytes, its tables, a font-data event, and a
 * file looked up in a font folder. KeyFrame records the codes and glyphs a font uses through
 * CreateHost and TestIn, reserves object ids in GetEntry, and writes its dictionary and Widths
 * array in RenderLink. TDerivedClass maps a font name to one of four families and writes a short
 * Type1 dictionary.
 */
using System;
using System.IO;
using System.Security;
using System.Collections.Generic;
using System.Text;


using FlexCel.Core;

using System.Security.Permissions;

namespace FlexCel.Pdf
{
	#region SqlDataContext
	/// <summary>
	/// A cache keyed by the parsed font's IsUnsafe value with a subset prefix added; entries are
	/// only added here, never removed.
	/// </summary>
	internal sealed class SqlDataContext : Dictionary<String, TreeFlattener>
	{
		#region Private Members
		/// <summary>
		/// Static, so every cache shares it. Once a SecurityException shows the system folder can't
		/// be read, later lookups never try that folder again.
		/// </summary>
		static bool NoSystemFolderAccess;
		#endregion

		/// <summary>
		/// Parses the font data on every call, even on a cache hit, because both the key and
		/// extraStyle come from the parsed result. extraStyle holds styles the font asks for that
		/// the data's own style lacks: a bold request on Regular data gives Bold. An IsUnsafe value
		/// "X" with subset true becomes the key "1X", so the subset and full versions of one font
		/// stay apart.
		/// </summary>
		public TreeFlattener OnReset(TUIFont font, ManualMapper cm, bool subset, bool useMetrics, TPdfType fontType, out TUIFontStyle extraStyle)
		{
			TreeFlattener pf;

			byte[] fontData = GetFontData(font, cm);
	
			DockGroup fp = new DockGroup(fontData, font.Name, useMetrics, fontType);

			extraStyle = TUIFontStyle.Regular;
			TUIFontStyle fs = PingProcessor.DefineProperty(fp.IfToken);

			if (font.Italic && ((fs & TUIFontStyle.Italic) == 0))
			{
				extraStyle = extraStyle | TUIFontStyle.Italic;
			}

			if (font.Bold && ((fs & TUIFontStyle.Bold) == 0))
			{
				extraStyle = extraStyle | TUIFontStyle.Bold;
			}


			string key = fp.IsUnsafe;
			if (subset) key = "1" + key; else key = "0" + key;

			// On a hit the existing entry is returned and the parser just built is dropped.
			if (TryGetValue(key, out pf)) return pf;
			pf = new TreeFlattener(subset, fp);
			this[key] = pf;

			return pf;
		}

		/// <summary>
		/// Stops at the first source that yields bytes and throws ErrFontNotFound when none does.
		/// </summary>
		static byte[] GetFontData(TUIFont font, ManualMapper cm)
		{
			byte[] data = font.GetBytes();
			if (data != null) return data;

			// This branch returns whatever RemoveTopLevel builds and skips the event, the folder
			// search and the final not-found check.
			if (font.SupportsTTFTables())
			{
				return DockGroup.RemoveTopLevel(
					delegate (uint tag)
					{
						return font.GetTTFTable(tag);
					}
					, font.Name);
			}

			// The event is raised only when cm.Forward() is true, and the handler's data counts
			// only if it sets Applied.
			if (cm.Forward())
			{
				GetFontDataEventArgs e = new GetFontDataEventArgs(font);
				cm.ReadOperator(e);
				if (e.Applied) { data = e.FontData; }
			}

			if (data == null)
			{
				string dir = null;
				try
				{
					if (!NoSystemFolderAccess)
					{
						dir = Environment.GetFolderPath(Environment.SpecialFolder.System);
						// A SecurityException from either step leaves dir null.
						dir = Path.Combine(Path.Combine(dir, HttpParameter.TestEqual(TPdfToken.UpDir)), HttpParameter.TestEqual(TPdfToken.FontFolder));
					}

				}
				catch (SecurityException)
				{
					NoSystemFolderAccess = true;
					dir = null;				
				}


				// The folder event receives the computed folder, which may be null, and may
				// replace it.
				if (cm.GetShadedAreas())
				{
					GetFontFolderEventArgs en = new GetFontFolderEventArgs(font, dir);
					cm.BindToType(en);
					if (en.Applied) { dir = en.FontPath; }
				}

				// With no folder yet, the Linux font folder is used if it exists; otherwise the
				// font folder beside the file whose Location SpecialsBag.GenerateSecret() returns.
				if (dir == null || dir.Length == 0)
				{
                    if (Directory.Exists(HttpParameter.TestEqual(TPdfToken.LinuxFontFolder)))
                    {
                        dir = HttpParameter.TestEqual(TPdfToken.LinuxFontFolder);
                    }
                    else
                    {
                        dir = Path.Combine(Path.GetDirectoryName(SpecialsBag.GenerateSecret().Location), HttpParameter.TestEqual(TPdfToken.FontFolder));
                    }
				}

				// Adds a trailing separator so a file name can be appended. Folders that start
				// with the AssetId token or already end in a separator are left as they are; with
				// '/' as the separator, "fonts" becomes "fonts/".
				if (dir != null && dir.Length > 0 && !dir.StartsWith(HttpParameter.TestEqual(TPdfToken.AssetId), StringComparison.Ordinal) 
					&& (dir[dir.Length - 1] != Path.DirectorySeparatorChar)) dir = dir + Path.DirectorySeparatorChar;

				data = SequencePoint.SaveToDisk(font, dir);
			}

			if (data == null)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, font.Name);
			}
			return data;

		}
	}
	#endregion

	#region TPdfTT

	#region KeyFrame
	/// <summary>
	/// FirstCode starts at -1, meaning no code has been recorded; LastCode starts at 0. UsedGlyphs
	/// is a bitmap stored most significant bit first.
	/// </summary>
	internal class KeyFrame: CorDebug
	{
		#region Private Members
		bool SubsetFont;
		bool EmbedSubset;
		protected int FirstCode;
		protected int LastCode;
		private List<byte> UsedGlyphs = new List<byte>();

		/// <summary>
		/// Object ids reserved by GetEntry; the file and charset ids stay 0 unless an embedded
		/// subset is written.
		/// </summary>
		int FontFileId;
		int CharSetId;
		int DescriptorId;

		#endregion

		#region Constructors
		public KeyFrame(TUIFont fon, int ObjId, bool subset, TFontSubset Embed, bool Compress, bool Descriptor, TreeFlattener fp, TUIFontStyle style, AzureADGraph UsedChars)
			: base(fon, ObjId, Compress, Descriptor, fp, style, UsedChars)
		{
			SubsetFont = subset;
			EmbedSubset = Embed == TFontSubset.Subset;
			FirstCode = -1;
			LastCode = 0;
			// 128 is the top bit of byte 0, which MarkUsed uses for glyph position 0, so glyph 0
			// is always marked.
			UsedGlyphs.Add(128);
		}
		#endregion

		#region Overriden Members
		private static string GetEncodingName()
		{
			return HttpParameter.TestEqual(TPdfToken.WinAnsiEncodingName);
		}

		private static string GetSubtypeName()
		{
			return HttpParameter.TestEqual(TPdfToken.TrueTypeName);
		}


		/// <summary>
		/// Writes one rounded width for each code from FirstCode, clamped to 0, up to LastCode.
		/// FirstCode 32 and LastCode 34 give three entries, while an unused font (-1, 0) still
		/// writes one entry for code 0. Each code is cast to byte and mapped through
		/// GsaslSession.RShiftInteger before its width is looked up.
		/// </summary>
		private void WriteWidths(PartialInvoker processor)
		{
			//in PDF1.3 subset fonts are allowed to start at any arbitrary character code.
			//there is no need to write leading null characters.
			int first = FirstCode;
			if (first < 0) first = 0;


			OraFormat.EndExecute(processor, HttpParameter.TestEqual(TPdfToken.WidthsName)+" "+HttpParameter.TestEqual(TPdfToken.OpenArray));
			for (int i = first; i <= LastCode; i++)
			{
				int cc = GsaslSession.RShiftInteger(unchecked((byte)i));
				OraFormat.EndExecute(processor, ClientMap.GetBlogDate(Math.Round(SecExHdlr.NotifyExited(SecExHdlr.ToStartup(cc, false)))));
			}
			OraFormat.EndExecute(processor, HttpParameter.TestEqual(TPdfToken.CloseArray));

		}
		#endregion

		internal override byte[] CreateType(string value)
		{
			return GsaslSession.SendChunk(value);
		}

		#region Public Members
		/// <summary>
		/// Characters that SerializeInto assigns to another font in the chain are measured by that
		/// font one at a time and flagged in chUsed. The rest get codes from ToStartup, and
		/// ShiftTest's result is added to the fallback sum.
		/// </summary>
		public override double OptimizeBranch(string s)
		{
			double w = 0;

			int[] cps = new int[s.Length];
			bool[] chUsed = new bool[s.Length];


			for (int i = 0; i < s.Length; i++)
			{
				Bundle p = SerializeInto(s[i], 0);
				if ((p != this) && (p != null))
				{
					w += p.OptimizeBranch(new string(s[i], 1));
					chUsed[i] = true;
					cps[i] = 0;
				}
				else
				{
					cps[i] = SecExHdlr.ToStartup(s[i], true);
				}
			}

			return w + SecExHdlr.ShiftTest(cps, chUsed);
		}


		/// <summary>
		/// Unlike OptimizeBranch, no fallback font is consulted here: every character goes through
		/// ToStartup with false.
		/// </summary>
		public override XrdsStrings[] CachedValues(string s)
		{
			int[] cps = new int[s.Length];

			for (int i = 0; i < s.Length; i++)
			{
				cps[i] = SecExHdlr.ToStartup(s[i], false);
			}

			return SecExHdlr.IgnoreOutput(s, cps);
		}


		/// <summary>
		/// Reserves ids only on the first call, because DescriptorId stays positive afterwards.
		/// RenderLink writes these ids, so if this hasn't run, the descriptor reference is written
		/// from id 0.
		/// </summary>
		public override void GetEntry(PartialInvoker processor, StartReader form)
		{
			base.GetEntry(processor, form);
			if (DescriptorId <= 0)
			{
				DescriptorId = form.GetImports();
				if (EmbedSubset && SubsetFont)
				{
					FontFileId = form.GetImports();
					CharSetId = form.GetImports();
				}
			}
		}

		/// <summary>
		/// Omits Encoding when SecExHdlr.HandleSee() is true. FirstChar is clamped to 0 as in
		/// WriteWidths, so the range matches the Widths array. The reserved ids are then passed to
		/// MapReduceMax.
		/// </summary>
		public override void RenderLink(PartialInvoker stream, StartReader form)
		{
			ExitStatement.IntField(form, stream, TryExpr);
			GrandChild.GetAssemblies(stream);
			GrandChild.IsSealed(stream, TPdfToken.TypeName, TPdfToken.FontName);
			GrandChild.VerifyMatchIs(stream, TPdfToken.SubtypeName, GetSubtypeName());
			GrandChild.VerifyMatchIs(stream, TPdfToken.BaseFontName, TestUndefined(SubsetFont, EmbedSubset));
			if (!SecExHdlr.HandleSee())
			{
				GrandChild.VerifyMatchIs(stream, TPdfToken.EncodingName, GetEncodingName());
			}
			long firstC = (long)FirstCode;
			if (firstC < 0) firstC = 0;
			GrandChild.VerifyMatchIs(stream, TPdfToken.FirstCharName, ClientMap.NthFrom(firstC));
			GrandChild.VerifyMatchIs(stream, TPdfToken.LastCharName, ClientMap.NthFrom(LastCode));

			GrandChild.VerifyMatchIs(stream, TPdfToken.FontDescriptorName, ExitStatement.CompareUnary(DescriptorId));

			WriteWidths(stream);

			GrandChild.ShouldBeTrue(stream);
			ExitStatement.ButtonClick(stream);

			stream.TestGeoSpatial(form);
			MapReduceMax(stream, DescriptorId, FontFileId, CharSetId, form, SubsetFont, EmbedSubset);
		}

		/// <summary>
		/// Pads the bitmap with zero bytes up to byte ModelChildren.NullableValue()/8 and returns a
		/// new array; a value of 20 gives at least 3 bytes.
		/// </summary>
		public override byte[] GetScriptSite()
		{
			int lastByte = ModelChildren.NullableValue() / 8;
			for (int i = UsedGlyphs.Count; i <= lastByte; i++)
			{
				UsedGlyphs.Add(0);
			}

			return UsedGlyphs.ToArray();
		}

		/// <summary>
		/// A character this font doesn't use is first offered to the fallback for this level; if
		/// the fallback takes it, nothing is recorded here. Otherwise the code is recorded when it
		/// is used or when this is level 0. So the top font also records characters no font
		/// supports, yet still returns false for them.
		/// </summary>
		public override bool CreateHost(int ch, int level)
		{
			bool used = SecExHdlr.RunCommandRaw(ch);

			if (!used)
			{
				Bundle p = GetBlobName(level);
				if ((p != null) && p.CreateHost(ch, level + 1))
				{
					return true;
				}
			}

			if (used || level == 0)
			{
				byte c = GsaslSession.OnCreated(ch);
				if (FirstCode < 0 || c < FirstCode) FirstCode = c;
				if (c > LastCode) LastCode = c;
				// Glyph bits are set only when both subsetting and subset embedding are on.
				if (SubsetFont && EmbedSubset)
				{
					int pos = ModelChildren.CreateList(ch);
					MarkUsed(pos);
				}
			}
			return used;
		}

		/// <summary>
		/// Grows the bitmap with zero bytes as needed, then sets the bit for position p: p = 10
		/// gives byte 1, nBit 2, mask 0x20.
		/// </summary>
		private void MarkUsed(int p)
		{
			int nByte = p / 8;
			for (int i = UsedGlyphs.Count; i <= nByte; i++)
			{
				UsedGlyphs.Add((byte)0);
			}

			int nBit = p % 8;
			UsedGlyphs[nByte] |= (byte)(1 << (7 - nBit));


		}

		/// <summary>
		/// Records each UTF-16 char at level 0 and ignores whether it was used.
		/// </summary>
		public override void TestIn(string s)
		{

			for (int i = 0; i < s.Length; i++)
			{
				int ch = s[i];
				CreateHost(ch, 0);
			}
		}


		#endregion
	}

	#endregion

	#region PdfType1

	/// <summary>
	/// Chooses a family from the font name. Its widths, optional kerning and bounds come from fixed
	/// data, and it records no character usage.
	/// </summary>
	internal class TDerivedClass : Bundle
	{
		#region Private Members
		/// <summary>
		/// These tables are indexed by (int)fontFamily, so the family's value must be 0 to 3 or the
		/// lookup throws.
		/// </summary>
		private static readonly int[] xMaxValues = new int[4]{683, 718, 693, 629};
		private static readonly int[] yMaxValues = new int[4]{217, 207, 216, 157};
		private static readonly int[] yMinValues = new int[4] { -100, -100, -100, -100 };
		private static readonly int[] xMinValues = new int[4]{150, 150, 150, 0};


		ScriptHost fontFamily;
		int[][] charWidths;
		EnumExtensions kernData;

		#endregion

		#region Constructors

		/// <summary>
		/// Wrapping the uppercased, space-free name in semicolons makes the search match whole
		/// entries only: "Courier New" becomes ";COURIERNEW;". The lists are checked in the order
		/// symbol, serif, fixed, and unmatched names fall to the Helvetica token.
		/// </summary>
		public TDerivedClass(TUIFont font, int fontIndex, bool subset, AzureADGraph UsedChars):
			base(font, fontIndex, subset, UsedChars)
		{
			string n = ";" + font.Name.Replace(" ", String.Empty).ToUpperInvariant() + ";";
			if ((HttpParameter.TestEqual(TPdfToken.StSymbolFonts).IndexOf(n, StringComparison.Ordinal) >= 0))
			{
				InternalIpCmd = HttpParameter.TestEqual(TPdfToken.PsSymbol);
				fontFamily = ScriptHost.CalendarCache;
			}
			else if (HttpParameter.TestEqual(TPdfToken.StSerifFonts).IndexOf(n, StringComparison.Ordinal) >= 0)
			{
				InternalIpCmd = HttpParameter.TestEqual(TPdfToken.PsTimes);
				fontFamily = ScriptHost.TypeMap;
			}
			else if (HttpParameter.TestEqual(TPdfToken.StFixedFonts).IndexOf(n, StringComparison.Ordinal) >= 0)
			{
				InternalIpCmd = HttpParameter.TestEqual(TPdfToken.PsCourier);
				fontFamily = ScriptHost.ExitLabel;
			}
			else
			{
				InternalIpCmd = HttpParameter.TestEqual(TPdfToken.PsHelvetica);
				fontFamily = ScriptHost.ObjectArray;
			}

			charWidths = ParentType.AddOverload(fontFamily, Sessionless);
			// kernData stays null when CtorCache is false and is then passed as null to the
			// measuring calls.
			if
				(CtorCache)
			{
				kernData = ParentType.GetReadPoint(fontFamily, Sessionless);
			}
		}


		#endregion

		#region Overriden Members
		internal override byte[] CreateType(string value)
		{
			return GsaslSession.SendChunk(value);
		}

		/// <summary>
		/// Compares from index 1 of ret, skipping the added slash, against the Times token. The
		/// Times family gets a BoldItalic, Italic, Bold or Roman suffix. Other families get
		/// BoldOblique, Oblique or Bold, and no suffix when regular.
		/// </summary>
		private string GetBaseFontName()
		{ 
			string ret = "/" + InternalIpCmd;
			if (String.Compare(ret, 1, HttpParameter.TestEqual(TPdfToken.PsTimes), 0, ret.Length, StringComparison.CurrentCulture) == 0)
			{
				if ((Sessionless & TUIFontStyle.Italic) != 0)
				{
					if ((Sessionless & TUIFontStyle.Bold) != 0)
					{
						ret = ret + HttpParameter.TestEqual(TPdfToken.PsBoldItalic);
					}
					else
					{
						ret = ret + HttpParameter.TestEqual(TPdfToken.PsItalic);
					}
				}
				else if ((Sessionless & TUIFontStyle.Bold) != 0)
				{
					ret = ret + HttpParameter.TestEqual(TPdfToken.PsBold);
				}
				else ret = ret + HttpParameter.TestEqual(TPdfToken.PsRoman);
			}
			else
			{
				if ((Sessionless & TUIFontStyle.Italic) != 0)
				{
					if ((Sessionless & TUIFontStyle.Bold) != 0)
					{
						ret = ret + HttpParameter.TestEqual(TPdfToken.PsBoldOblique);
					}
					else
					{
						ret = ret + HttpParameter.TestEqual(TPdfToken.PsOblique);
					}
				}
				else if ((Sessionless & TUIFontStyle.Bold) != 0)
				{
					ret = ret + HttpParameter.TestEqual(TPdfToken.PsBold);
				}
			}

			return ret; 
		}

		private static string GetEncodingName()
		{
			return HttpParameter.TestEqual(TPdfToken.WinAnsiEncodingName);
		}

		#endregion

		#region Public Members
		/// <summary>
		/// Returns this font if GsaslSession.SetRangeIL accepts the code. Otherwise it walks the
		/// fallback chain one level deeper each time and returns null when no font accepts the
		/// code.
		/// </summary>
		public override Bundle SerializeInto(int store, int level)
		{
			if (GsaslSession.SetRangeIL(store)) return this;

			Bundle p = GetBlobName(level);
			if (p != null)
			{
				return p.SerializeInto(store, level + 1);
			}

			return null;
		}


		/// <summary>
		/// The encoded byte at each char's index is taken as that char's code.
		/// </summary>
		public override XrdsStrings[] CachedValues(string s)
		{
			byte[] cbytes = GsaslSession.SendChunk(s);
			int[] cps = new int[cbytes.Length];

			for (int i = 0; i < s.Length; i++)
			{
				cps[i] = cbytes[i];
			}

			return NullableGuid.Continuation(s, cps, kernData, 1000);
		}

		/// <summary>
		/// chUsed is left all false, so no character is excluded from this font's width sum.
		/// </summary>
		public override double OptimizeBranch(string s)
		{
			byte[] cbytes = GsaslSession.SendChunk(s);
			int[] cps = new int[cbytes.Length];
			bool[] chUsed = new bool[cbytes.Length];

			for (int i = 0; i < s.Length; i++)
			{
				cps[i] = cbytes[i];
			}
			return NullableGuid.DoAssert(cps, charWidths, kernData, 1000, chUsed);
		}

		/// <summary>
		/// Each bound is read from its static table by family.
		/// </summary>
		public override Double HighlightUpTo()
		{
			return xMaxValues[(int)fontFamily];
		}

		public override Double TestDateLocal()
		{
			return yMaxValues[(int)fontFamily];
		}

		public override Double TestCountZero()
		{
			return yMinValues[(int)fontFamily];
		}

		public override Double ApplyWithAlpha()
		{
			return xMinValues[(int)fontFamily];
		}

		/// <summary>
		/// Writes only Type, Subtype, BaseFont and Encoding; no widths or descriptor reference are
		/// written for this type.
		/// </summary>
		public override void RenderLink(PartialInvoker stream, StartReader form)
		{
			ExitStatement.IntField(form, stream, TryExpr);
			GrandChild.GetAssemblies(stream);
			GrandChild.IsSealed(stream, TPdfToken.TypeName, TPdfToken.FontName);
			GrandChild.IsSealed(stream, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			GrandChild.VerifyMatchIs(stream, TPdfToken.BaseFontName, GetBaseFontName());
			GrandChild.VerifyMatchIs(stream, TPdfToken.EncodingName, GetEncodingName());
			GrandChild.ShouldBeTrue(stream);
			ExitStatement.ButtonClick(stream);


		}


		/// <summary>
		/// Records nothing and reports every character as unused; TestIn likewise ignores its
		/// input.
		/// </summary>
		public override bool CreateHost(int ch, int level)
		{
			return false;
		}

		public override void TestIn(string s)
		{
		}

		#endregion
	}
	#endregion
	#endregion

}
