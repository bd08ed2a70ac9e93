/*
 * Base for the PDF font objects, holding the factory that picks a concrete font and the state and
 * output helpers every font shares. BeforeAfter returns an SMHasher when standard fonts replace
 * the request, a MethodRefSig when miniMap is set or info.InlinePhi.AsHandled() holds, and
 * otherwise a MockLayout after deciding embedding. A license downgrade restarts the factory with
 * the replacement font. Subclasses reach fallback fonts through WriteChunk, and callers select a
 * font with AddUrlSegment and write its resource entry with VerifyBlobMD5.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	#region PosMap
	
	
	internal abstract class PosMap
	{
		#region Start
		#region Private static internal methods
		internal static PosMap BeforeAfter(TFontMapping fontMapping, TUIFont font, bool miniMap, int fontIndex, TFontEmbed embed, TFontSubset subset, bool fontFlag, bool useKerning, TPdfType pdfType, XmlMockAdapter guiFonts, Twitter adapt, MvxContentType fallbackFonts, ManyTypRef fontReplacement) 
		{
			// With ReplaceStandardFonts, only names that IsStandardFont accepts are swapped for a
			// standard font. ReplaceAllFonts swaps every font.
			if (pdfType == TPdfType.None && !miniMap && (fontMapping == TFontMapping.ReplaceAllFonts || (fontMapping == TFontMapping.ReplaceStandardFonts && IsStandardFont(font.Name))))
			{
				return new SMHasher(font, fontIndex, useKerning, fallbackFonts);
			}

			TUIFontStyle faux;
			// GetGacPaths also returns faux; any value other than Regular is traced as a
			// TPdfFauxBoldOrItalicsError.
			ExitKind info = adapt.GetGacPaths(font, guiFonts, subset == TFontSubset.Subset, useKerning, pdfType, out faux);

			if (faux != TUIFontStyle.Regular && FlexCelTrace.NoConflicts)
			{
				FlexCelTrace.NodeStart(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, font.Name, StyleName(faux)), font.Name, faux)); //Do not localize
			}


			bool downgraded;
			// This path skips the embedding decision below, but the license is still checked; a
			// downgrade reruns the factory with the replacement name at the same size and style,
			// passing ManyTypRef.AsMapped() as the replacement setting.
			if (miniMap || info.InlinePhi.AsHandled())
			{
				PosMap res;
				CheckEmbeddingLicense(info.InlinePhi, font.Name, fontReplacement.EntityNotFound, out downgraded);
				if (downgraded)
				{
					res = BeforeAfter(fontMapping, TUIFont.Create(fontReplacement.Unsubscribed(), font.SizeInPoints, font.Style), miniMap, fontIndex, embed, subset, fontFlag, useKerning, pdfType, guiFonts, adapt, fallbackFonts, ManyTypRef.AsMapped());
					return res;
				}
				return new MethodRefSig(font, fontIndex, subset, fontFlag, useKerning, info, faux, fallbackFonts);
			}


			// Embedding starts from the embed option or GetOrdinal, a handler may change it
			// through FontEmbedEventArgs, and any pdfType other than None then forces it on, so
			// the handler cannot turn it off there.
			bool table = embed == TFontEmbed.Embed || info.InlinePhi.GetOrdinal(embed);
			if (guiFonts.GetBlendOps())
			{
				FontEmbedEventArgs ea = new FontEmbedEventArgs(font, table);
				guiFonts.IsAccessible(ea);
				table = ea.Embed;
			}

			if (pdfType != TPdfType.None) 
				table = true;

			downgraded = false;
			// The license is checked only when embedding, so a font that is not embedded is never
			// downgraded.
			if (table)
				CheckEmbeddingLicense(info.InlinePhi, font.Name, fontReplacement.EntityNotFound, out downgraded);
				
			if (downgraded)
			{
				return BeforeAfter(fontMapping, TUIFont.Create(fontReplacement.Unsubscribed(), font.SizeInPoints, font.Style), miniMap, fontIndex, embed, subset, fontFlag, useKerning, pdfType, guiFonts, adapt, fallbackFonts, ManyTypRef.AsMapped());
			}
			// table becomes the Embedded flag of the MockLayout.
			return new MockLayout(font, fontIndex, table, subset, fontFlag, useKerning, info, faux, fallbackFonts);
		}
		private static void CheckEmbeddingLicense(SparkleBackend info, string name, TUnlicensedFontAction noEmbed, out bool downgraded)
		{
			// Nothing happens unless info.GetAllUrl is set. Replace sets downgraded and traces;
			// Ignore keeps embedding and traces only when IsIndexer is Installable, else calls
			// ThrowException; any other action calls ThrowException.
			downgraded = false;
			if (!info.GetAllUrl) return;

			switch (noEmbed)
			{
				case TUnlicensedFontAction.Replace:
					downgraded = true;
					if (FlexCelTrace.NoConflicts)
						FlexCelTrace.NodeStart(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, name), name)); //Do not localize
					break;


				case TUnlicensedFontAction.Ignore:
					if (info.IsIndexer != TEmbedBits.Installable)
					{
						FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, name);
						return;
					}
					if (FlexCelTrace.NoConflicts)
						FlexCelTrace.NodeStart(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, name), name)); //Do not localize
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, name);
					return;
			}			
		}

		private static bool IsStandardFont(string fontName) 
		{
			// Spaces are removed first, so "Courier New" is compared as "CourierNew", ignoring
			// case under the current culture, against eight names.
			fontName = fontName.Replace(" ", string.Empty); //Do not localize

			return 
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) || //Do not localize
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) || //Do not localize
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) || //Do not localize
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) || //Do not localize
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) || //Do not localize
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) || //Do not localize
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) || //Do not localize
				string.Equals(fontName, IsExpression.EmitArrayNew(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase); //Do not localize

		}

		private static string StyleName(TUIFontStyle style) 
		{
			// Builds the style name for the faux-style trace message; Bold with Italic gives
			// "BoldItalic", neither gives "Regular".
			if ((style & TUIFontStyle.Bold) != 0)
			{
				if ((style & TUIFontStyle.Italic) != 0)
				{
					return "BoldItalic"; //do not localize //this is never used outside FlexCel.
				}
				else
				{
					return "Bold";  //Do not localize //this is never used outside FlexCel
				}
			}
			else
			{
				if ((style & TUIFontStyle.Italic) != 0)
				{
					return "Italic";  //Do not localize //this is never used outside FlexCel
				}
				else
				{
					return "Regular"; //Do not localize //this is never used outside FlexCel
				}
			}
        }
		#endregion
		
		#region Variables
		/// <summary>
		/// Forms the resource name that VerifyBlobMD5 and AddUrlSegment write: FontPrefix followed
		/// by this index.
		/// </summary>
		protected int FontIndex;
		protected string FontName;
		protected TUIFontStyle FontStyle;
		protected bool UseKerning;
		/// <summary>
		/// Reserved on the first VerifyBlobMD5 call; 0 means not yet reserved.
		/// </summary>
		protected int FontObjId;


		/// <summary>
		/// Cache for the first fallback font, filled by WriteChunk(0).
		/// </summary>
		[CommentType] protected PosMap FallbackFont;
		protected MvxContentType FallbackFonts;
		
		/// <summary>
		/// Set by AddUrlSegment, even when the command is skipped as a repeat.
		/// </summary>
		internal bool Used;
		#endregion

		#region Constructor
		protected PosMap(TUIFont font, int fontIndex, bool useKerning, MvxContentType fallbackFonts)
		{
			FontName = font.Name;
			UseKerning = useKerning;
			FontStyle = font.Style;
			FallbackFonts = fallbackFonts;
			FontIndex = fontIndex;
			Used = false;
		}
		#endregion

		#region Abstract
		internal abstract byte[] TestBsonInt32(string s);
		public abstract PosMap MD5BigDataTest(int ch, int fallbackIndex);
		public abstract double NotTest(string s);
		public abstract AnyActionMatch[] PopContext(string s);
		public abstract double TryGetPairFrom();
		public abstract double InternalCreate();
		public abstract double SwapPoints();
		public abstract double TestOneDouble();
		public abstract double BuildSections();
		public abstract double ResolveAlias();
		public abstract double Start1();
		public abstract void CanCutOrCopy(SpinLock2 dataStream, BlackBranchVal xRef);
		public abstract void EntryPoint(string str);
		public abstract bool FixHoleLinkage(int c, int index);
		#endregion

		#endregion

		#region Internals
		public string DefaultLayout
		{
			get
			{
				return FontName;
			}
		}
		#endregion

		#region Protected
		/// <summary>
		/// Returns the fallback font at fontIndex, or null without FallbackFonts. Only index 0 is
		/// cached; deeper indexes call GetIDList every time. Index 0 also passes the cached font to
		/// AsRange on every call, even when it is null.
		/// </summary>
		protected PosMap WriteChunk(int fontIndex) 
		{
			if (fontIndex > 0)
			{
				return FallbackFonts != null ? FallbackFonts.GetIDList(fontIndex, FontStyle, UseKerning) : null;
			}
			else
			{
				if (FallbackFont == null && FallbackFonts != null)
				{
					FallbackFont = FallbackFonts.GetIDList(fontIndex, FontStyle, UseKerning);
				}

				if (FallbackFonts != null)
					FallbackFonts.AsRange(FallbackFont);

				return FallbackFont;
			}
		}
		#endregion

		#region Public

		public virtual void VerifyBlobMD5(SpinLock2 dataStream, BlackBranchVal xRef)
		{
			// Writes the resource name with a trailing space, then passes FontObjId to
			// PdbLine.Configured; the id is reserved once, so repeated calls use the same object.
			SimpleProperty.GenTestForInts(dataStream, IsExpression.EmitArrayNew(TPdfToken.FontPrefix) + FontIndex.ToString(CultureInfo.InvariantCulture) + " ");
			if (FontObjId <= 0) FontObjId = xRef.KeyDown6();
			PdbLine.Configured(dataStream, FontObjId);
		}
		public void AddUrlSegment(SpinLock2 dataStream, double size, ref string lastFont)
		{
			Used = true;
			// The full command (name, size, font operator) is compared with lastFont, which the
			// caller keeps across calls, so the same font at the same size twice in a row is
			// written once; a new size is written again.
			string mf = IsExpression.EmitArrayNew(TPdfToken.FontPrefix) + FontIndex.ToString(CultureInfo.InvariantCulture) + " " + Direction.GetTreeHeight(size) + " " + IsExpression.EmitArrayNew(TPdfToken.CommandFont);

			if (lastFont == mf) return;

			lastFont = mf;
			SimpleProperty.IsString(dataStream, mf);
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// HasOutput reports Italic and Height reports Bold in the requested FontStyle.
		/// </summary>
		public bool HasOutput
		{
			get
			{
				return (FontStyle & TUIFontStyle.Italic) != 0;
			}
		}
		public bool Height 
		{
			get
			{
				return (FontStyle & TUIFontStyle.Bold) != 0;
			}
		}
		#endregion
	}
	
	#endregion
}
