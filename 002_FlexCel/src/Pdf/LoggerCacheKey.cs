using System;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    //Information about an embedded font.
    internal class LoggerCacheKey : ReadEventsBody
    {
        /// <summary>
        /// Family index that picks one entry from each four-element metric array below, so its
        /// integer value must lie between 0 and 3.
        /// </summary>
        private readonly MongoMinKey OldOffset;

        private static readonly int[] FnDo3 = new [] { 683, 718, 693, 629 };
        private static readonly int[] SameBundle = new [] { 217, 207, 216, 157 };
        private static readonly int[] CreatedAt = new [] { -100, -100, -100, -100 };
        private static readonly int[] TypeOfPattern = new [] { 50, 50, 50, 50 };
        private static readonly int[] CurrentTab = new [] { 150, 150, 150, 150 };

        /// <summary>
        /// Width table from PapeUtilities.IsDims for the chosen family and style, read by
        /// ReadByName and SetCheckSum.
        /// </summary>
        private readonly int[] Interface;

        /// <summary>
        /// Lookup keyed by the number ListViews builds from two adjacent bytes; it is filled only
        /// when TheFacility is set and stays null otherwise.
        /// </summary>
        [Borrower]
        private readonly ServiceFactory Groups;

        public LoggerCacheKey(TUIFont font, int archivePosition, bool numberScanned, ConventionBase primary)
          : base(font, archivePosition, numberScanned, primary)
        {
            // Spaces are removed and the name is upper-cased and wrapped in semicolons, so
            // "Courier New" becomes ";COURIERNEW;" before the ordinal search of each list.
            string upFace = ";" + font.Name.Replace(" ", String.Empty).ToUpperInvariant() + ";";

            if (SizeOf.CreateMiniNode(TPdfToken.StSymbolFonts).IndexOf(upFace, StringComparison.Ordinal) >= 0)
            {
                Configs = SizeOf.CreateMiniNode(TPdfToken.PsSymbol);
                OldOffset = MongoMinKey.FileNames;
            }
            else if (SizeOf.CreateMiniNode(TPdfToken.StSerifFonts).IndexOf(upFace, StringComparison.Ordinal) >= 0)
            {
                Configs = SizeOf.CreateMiniNode(TPdfToken.PsTimes);
                OldOffset = MongoMinKey.Interrupted;
            }
            else if (SizeOf.CreateMiniNode(TPdfToken.StFixedFonts).IndexOf(upFace, StringComparison.Ordinal) >= 0)
            {
                Configs = SizeOf.CreateMiniNode(TPdfToken.PsCourier);
                OldOffset = MongoMinKey.OffsetPattern;
            }
            else
            {
                // A name found in none of the three lists falls back to the Helvetica family.
                Configs = SizeOf.CreateMiniNode(TPdfToken.PsHelvetica);
                OldOffset = MongoMinKey.SelectedPlugin;
            }
            // Both tables depend on the family and on the style ReqTimedOut, so they are built
            // only after the branches above fix OldOffset.
            Interface = PapeUtilities.IsDims(OldOffset, ReqTimedOut);
            if (TheFacility) Groups = PapeUtilities.PullComments(OldOffset, ReqTimedOut);
        }

        protected override TUIFontStyle ThisParam
        {
            get { return TUIFontStyle.Regular; }
        }

        /// <summary>
        /// With isCMap, each step g first adds the width of byte g-1. When the value built from
        /// bytes g-1 and g is found in Groups, bytes i to g-1 become one entry carrying that width
        /// and the found value. For length 3 with a hit at g 2, bytes 0 and 1 form one entry and
        /// byte 2 forms the closing entry, whose found value is 0.
        /// </summary>
        internal override Invocation ReadByName(InputTarget file, int start, int length, bool isCMap)
        {
            if (isCMap)
            {
                Invocation result = new Invocation();

                int i = 0;
                double width = 0;
                for (int g = 1; g < length; g++)
                {
                    width += OraFormat.BuildNew(file.LineInput[start + g - 1], Interface);
                    uint gid16 = OraFormat.ListViews(file.LineInput[start + g], file.LineInput[start + g - 1]);

                    int key;
                    if (!Groups.TryGetValue(gid16, out key)) continue;

                    result.Summary.Add(new GoogleClient(WithSym32.FillPolygonal(InsertedBlock.SetupProcess(file.LineInput, start + i, g - i)),
                        0, 0, width, key, 0, 0));
                    i = g;
                    width = 0;
                }
                // The last byte's width is added here because the loop only counts the byte before
                // g.
                width += OraFormat.BuildNew(file.LineInput[start + length - 1], Interface);

                result.Summary.Add(new GoogleClient(WithSym32.FillPolygonal(InsertedBlock.SetupProcess(file.LineInput, start + i, length - i)),
                    0, 0, width, 0, 0, 0));
                return result;
            }

            // Without a CMap the whole range becomes a single entry whose number is the width from
            // SetCheckSum.
            return new Invocation(WithSym32.FillPolygonal(InsertedBlock.SetupProcess(file.LineInput, start, length)), SetCheckSum(file, isCMap, start, length));
        }

        /// <summary>
        /// Builds a slash plus Configs. Only the Times family gets Roman, Bold, Italic or
        /// BoldItalic suffixes. The others get Bold, Oblique or BoldOblique, and no suffix when
        /// regular.
        /// </summary>
        private string DoDelete()
        {
            string style = "/" + Configs;

            // Compares the text after the slash with the Times name, which amounts to testing
            // whether Configs equals it.
            if (String.Compare(style, 1, SizeOf.CreateMiniNode(TPdfToken.PsTimes), 0, style.Length, StringComparison.Ordinal) == 0)
            {
                if ((ReqTimedOut & TUIFontStyle.Italic) != 0)
                {
                    if ((ReqTimedOut & TUIFontStyle.Bold) != 0) style += SizeOf.CreateMiniNode(TPdfToken.PsBoldItalic);
                    else style += SizeOf.CreateMiniNode(TPdfToken.PsItalic);
                }
                else if ((ReqTimedOut & TUIFontStyle.Bold) != 0) style += SizeOf.CreateMiniNode(TPdfToken.PsBold);
                else style += SizeOf.CreateMiniNode(TPdfToken.PsRoman);
            }
            else if ((ReqTimedOut & TUIFontStyle.Italic) != 0)
            {
                if ((ReqTimedOut & TUIFontStyle.Bold) != 0) style +=SizeOf.CreateMiniNode(TPdfToken.PsBoldOblique);
                else style +=SizeOf.CreateMiniNode(TPdfToken.PsOblique);
            }
            else if ((ReqTimedOut & TUIFontStyle.Bold) != 0) style +=SizeOf.CreateMiniNode(TPdfToken.PsBold);
            return style;
        }

        private static string TestNewDateYMD()
        {
            return SizeOf.CreateMiniNode(TPdfToken.WinAnsiEncodingName);
        }

        /// <summary>
        /// Returns this font when InsertedBlock.WriteType accepts the character. Otherwise it asks
        /// PrintBoolean for the font at ansiStart and repeats the test there with ansiStart one
        /// higher, giving null once PrintBoolean returns none.
        /// </summary>
        public override ReadEventsBody PragmaWarning(int charIndex, int ansiStart)
        {
            if (InsertedBlock.WriteType(charIndex)) return this;
            ReadEventsBody mc = PrintBoolean(ansiStart);
            if (mc != null) return mc.PragmaWarning(charIndex, ansiStart + 1);
            return null;
        }

        /// <summary>
        /// Bytes are widened one by one into ints and every skipped flag stays false. AddEdgeToSEL
        /// then measures them with the family table and Groups at a scale of 1000.
        /// </summary>
        public override double SetCheckSum(InputTarget file, bool vert, int start, int length)
        {
            byte[] s = InsertedBlock.SetupProcess(file.LineInput, start, length);
            int[] bg = new int[s.Length];
            bool[] skipped = new bool[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                bg[i] = s[i];
            }
            return OraFormat.AddEdgeToSEL(bg, vert, Interface, Groups, 1000.0, skipped);
        }

        public override double CallAMB()
        {
            return CurrentTab[(int)OldOffset];
        }

        public override double DumpObject()
        {
            return FnDo3[(int)OldOffset];
        }

        public override double LogicalAndTest()
        {
            return SameBundle[(int)OldOffset];
        }

        public override double GetHotkey()
        {
            return CreatedAt[(int)OldOffset];
        }

        public override double TestPopLast()
        {
            return TypeOfPattern[(int)OldOffset];
        }

        public override double TestAccess()
        {
            return 0;
        }

        public override double TestInnerEnums()
        {
            return 0;
        }

        /// <summary>
        /// Writes one object numbered MongoDefault, bracketed by FindAnyProject and TestDivideInt.
        /// Its entries give the Type1 subtype, the DoDelete base name and the WinAnsi encoding
        /// name.
        /// </summary>
        public override void GetHeapSizes(AddNoiseEffect font, StringPair tm)
        {
            MvxTraceLevel.FindAnyProject(tm, font, MongoDefault);

            ForceParse.SetVisible(font);

            ForceParse.MarkAsInvalid(font, TPdfToken.TypeName, TPdfToken.FontName);
            ForceParse.MarkAsInvalid(font, TPdfToken.SubtypeName, TPdfToken.Type1Name);
            ForceParse.IsNumericType(font, TPdfToken.BaseFontName, DoDelete());
            ForceParse.IsNumericType(font, TPdfToken.EncodingName, TestNewDateYMD());
            ForceParse.GetTargetName(font);
            MvxTraceLevel.TestDivideInt(font);
        }
    }
}
