/*
 * Stands in for a system font by using one of the PDF standard Type 1 fonts, with metrics taken
 * from fixed tables instead of a font file. The constructor sorts the font into a family by its
 * name and picks a base font and a family index. That index selects each value in the four-entry
 * metric arrays and the width data used for measuring text. Text is turned into single-byte codes
 * by CascadeMode.NDCTest1, and the font dictionary declares WinAnsiEncoding to match.
 */
using System;
using System.Drawing.Printing;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
#region Emulation

internal class TrackWrapper: MockBuilder
{

	/// <summary>
	/// The family chosen in the constructor. Its numeric value indexes the four metric arrays
	/// below, so it must be between 0 and 3.
	/// </summary>
	private InstallBuilder GetHttpContext = InstallBuilder.DontCare;

	#region ByValue
	private static readonly int[] ByValueDict = new int[]{683, 718, 693, 629};
	#endregion

	#region Ascent
	private static readonly int[] MethodDef = new int[]{217, 207,  216, 157};
	#endregion

	#region Descent
	private static readonly int[] DesiredLength = new int[]{-100, -100, -100, -100};
	#endregion

	#region LineHeight
	private static readonly int[] StateNormal = new int[]{150, 150, 150, 0};
	#endregion

	/// <summary>
	/// Width data for the chosen family and style, used by ToArgb.
	/// </summary>
	int[] Persistence2 = null;
	MINMAXINFO SharedCache;

	/// <summary>
	/// Equivalent to a TUIFont using PDF base 14 fonts.
    /// </summary>
    /// <remarks>This classe will always use Windows-1252 encoding.</remarks>
    public TrackWrapper(TUIFont LanguageVendor, int IterationCount, bool SomeSource, BsonObject FixedValue): base(LanguageVendor, IterationCount, SomeSource, FixedValue)
	{
		// Spaces are removed, the name is uppercased and wrapped in semicolons, so only a whole
		// entry in a semicolon-separated list matches. For example, "Times New Roman" becomes
		// ";TIMESNEWROMAN;", and ";ARIAL;" cannot match inside ";ARIALBLACK;".
		string Active = (";" + LanguageVendor.Name.Replace(" ", string.Empty)).ToUpperInvariant() + ";";

		// Lists are checked in order: symbol, serif, then fixed. Any other name falls back to
		// Helvetica.
		if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(Active, StringComparison.Ordinal) >= 0)
		{
			NoCodecs = TPdfTokens.GetString(TPdfToken.PsSymbol);
			GetHttpContext = InstallBuilder.DontCare;
		}
		else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(Active, StringComparison.Ordinal) >= 0)
		{
			NoCodecs = TPdfTokens.GetString(TPdfToken.PsTimes);
			GetHttpContext = InstallBuilder.CommaArray;
		}
		else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(Active, StringComparison.Ordinal) >= 0)
		{
			NoCodecs = TPdfTokens.GetString(TPdfToken.PsCourier);
			GetHttpContext = InstallBuilder.TwoBytesOpCode;
		}
		else
		{
			NoCodecs = TPdfTokens.GetString(TPdfToken.PsHelvetica);
			GetHttpContext = InstallBuilder.OsFlavor;
		}

		Persistence2 = RequestTrace.SetItemsSource(GetHttpContext, DockBarBottom);
		// Extra metric data is loaded only when PROTOCOL is set. Otherwise SharedCache keeps its
		// default, and that default is what MergeInto and ToArgb pass on.
		if (PROTOCOL) SharedCache = RequestTrace.WriteAsXml(GetHttpContext, DockBarBottom);
	}

    internal override byte[]  ToUInt16(string StickyVisible)
    {
        return CascadeMode.NDCTest1(StickyVisible);
    }


	private string GetMetaInfo()
	{
		string fontName = ("/" + NoCodecs);
		// Compares the name after its leading '/' with the Times base name. Only Times uses Roman
		// and Italic suffixes; the other families use Oblique, and a plain non-Times face gets no
		// suffix.
		if (String.Compare(fontName, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, fontName.Length, StringComparison.CurrentCulture) == 0)
		{
			if ((DockBarBottom & TUIFontStyle.Italic) != 0)
			{
				if ((DockBarBottom & TUIFontStyle.Bold) != 0) fontName += TPdfTokens.GetString(TPdfToken.PsBoldItalic); 
				else fontName += TPdfTokens.GetString(TPdfToken.PsItalic);
			}
			else
			{
				if ((DockBarBottom & TUIFontStyle.Bold) != 0) fontName += TPdfTokens.GetString(TPdfToken.PsBold); 
				else fontName += TPdfTokens.GetString(TPdfToken.PsRoman);
			}
		}
		else
		{
			if ((DockBarBottom & TUIFontStyle.Italic) != 0)
			{
				if ((DockBarBottom & TUIFontStyle.Bold) != 0) fontName += TPdfTokens.GetString(TPdfToken.PsBoldOblique); 
				else fontName += TPdfTokens.GetString(TPdfToken.PsOblique);
			}
			else
			{
				if ((DockBarBottom & TUIFontStyle.Bold) != 0) fontName += TPdfTokens.GetString(TPdfToken.PsBold); 
			}
		}
		return fontName;
	}

	private static string WriteToken()
    {
        return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
    }


	public override MockBuilder CheckName(int WriteCount2, int BackgroundFill)
	{
		// Returns this font if it can encode the character. Otherwise it tries the fallback at
		// position BackgroundFill, then the next one, and returns null once PerformPaste has no
		// more.
		if (CascadeMode.FixAllTypes(WriteCount2)) return this;
		MockBuilder ret = PerformPaste(BackgroundFill);
		if (ret != null) return ret.CheckName(WriteCount2, BackgroundFill + 1);
		return (null);
	}

	public override BigDecimalOps[] MergeInto(string Active)
	{
		byte[] Dims = CascadeMode.NDCTest1(Active);
		int[] CharCodes = new int[Dims.Length];
		// Assumes the encoding gives one byte per character, so byte i lines up with character i.
		for (int i = 0; i < Active.Length; i++) CharCodes[i] = Dims[i];
		return PdbFileHeader.AssignNewAlias(Active, CharCodes, SharedCache, 1000);
	}

	public override double ToArgb(string PositionMode)
	{
		byte[] Dims = CascadeMode.NDCTest1(PositionMode);
		int[] CharCodes = new int[Dims.Length];
		bool[] UnicodeFound = new bool[Dims.Length];
		for (int i = 0; i < PositionMode.Length; i++) CharCodes[i] = Dims[i];
		// Widths are in units of 1000 per em. UnicodeFound is passed as all false, because the
		// encoding here is single-byte.
		return PdbFileHeader.GetSignature(CharCodes, Persistence2, SharedCache, 1000, UnicodeFound);
	}

    public override double AddBody()
	{
		// Line height from the LineHeight table, by family index.
		return StateNormal[(int)GetHttpContext];
	}
	
	public override double StopWatching()
	{
		return ByValueDict[(int)GetHttpContext];
	}
	
	public override double AreaUrl()
	{
		return MethodDef[(int)GetHttpContext];
	}

	public override double WriteData()
	{
		// Descent is -100 for every family.
		return DesiredLength[(int)GetHttpContext];
	}

    public override void CompileModule(NodeWrapper InsertionTime, MemberCache NamespaceCount)
    {
        // Writes a Type 1 font dictionary with the computed base font name and WinAnsiEncoding. No
        // widths or font file are embedded.
        VBLexerMemento.TimeInsert(NamespaceCount, InsertionTime, Exclamation);
        NullableEnums.NoEndComment(InsertionTime);

        NullableEnums.Passes(InsertionTime, TPdfToken.TypeName, TPdfToken.FontName);
        NullableEnums.Passes(InsertionTime, TPdfToken.SubtypeName, TPdfToken.Type1Name);
        NullableEnums.WriteRaw(InsertionTime, TPdfToken.BaseFontName, GetMetaInfo());
        NullableEnums.WriteRaw(InsertionTime, TPdfToken.EncodingName, WriteToken());

        NullableEnums.EvalComplete(InsertionTime);
        VBLexerMemento.CreateNode(InsertionTime);
    }


    public override bool IListCount(int MinimumValue, int IsPrimary)
    {
        // Always false, whatever the arguments.
        return false;
    }


    public override void SeqReturnsSelf(string SlaveOk)
    {
    }

}
#endregion
}
