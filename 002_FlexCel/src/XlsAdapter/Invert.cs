/*
 * Wraps a drawing object's record bytes, held in LChevron by the LayerManager base, and reads
 * typed values from fixed offsets: the object kind from offset 4, anchor flags from byte 8, and
 * the anchor's cells and offsets from offsets 10 through 24. GetRawValue and Permanant combine the
 * anchor getters into one TClientAnchor. Later fields sit at shifting positions: XlsVersion and
 * MacroName move the start of the picture formula, and AltText gives a string length. GetImage
 * uses these to find a picture, either by list index for BIFF versions below 5 or by parsing an
 * embedded formula. LogEntry only forwards its arguments to the same base.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A set of properties for an object.
	/// </summary>
	internal class Invert : LayerManager
	{
		[Borrower]
		internal ExcelFile FXlsFile;
		internal System.Text.Encoding Encoding;

		/// <summary>
		/// The record id 93 is fixed here, so callers pass only the data, the owning file and the
		/// text encoding used later to read strings.
		/// </summary>
		internal Invert(byte[] iData, ExcelFile xlsFile, PortsHelper hHelper, System.Text.Encoding encoding): base(93, iData, hHelper)
		{
			FXlsFile = xlsFile;
			Encoding = encoding;
		}

        internal TObjectType GetObjectType()
        {
            // Code 10 has no case and falls to Undefined, like any code above 20.
            switch (KeyProcessor.FullPath(LChevron, 4))
            {
                case 0:
                    return TObjectType.Group;
                case 1:
                    return TObjectType.Line;
                case 2:
                    return TObjectType.Rectangle;
                case 3:
                    return TObjectType.Oval;
                case 4:
                    return TObjectType.Arc;
                case 5:
                    return TObjectType.Chart;
                case 6:
                    return TObjectType.Text;
                case 7:
                    return TObjectType.Button;
                case 8:
                    return TObjectType.Picture;
                case 9:
                    return TObjectType.Polygon;
                case 11:
                    return TObjectType.CheckBox;
                case 12:
                    return TObjectType.OptionButton;
                case 13:
                    return TObjectType.EditBox;
                case 14:
                    return TObjectType.Label;
                case 15:
                    return TObjectType.DialogBox;
                case 16:
                    return TObjectType.Spinner;
                case 17:
                    return TObjectType.ScrollBar;
                case 18:
                    return TObjectType.ListBox;
                case 19:
                    return TObjectType.GroupBox;
                case 20:
                    return TObjectType.ComboBox;

                default:
                    return TObjectType.Undefined;
            }
        }

        /// <summary>
        /// Creates a TClientAnchor struct from the record.
        /// </summary>
        /// <returns></returns>
        public TClientAnchor GetRawValue()
        {
            // Each getter reads the record again, so this snapshot reflects the bytes as they are
            // at the time of the call.
            return new TClientAnchor(AnchorType, FirstRow, FirstRowOffset, FirstCol, FirstColOffset, LastRow, LastRowOffset, LastCol, LastColOffset);
        }

        /// <summary>
        /// Returns the anchor type.
        /// </summary>
        public TFlxAnchorType AnchorType
        {
            get
            {
                // Bits 1 and 2 of byte 8 decide the anchor; when only bit 1 is set the result is
                // MoveAndDontResize, the same as when only bit 2 is set.
                bool moveCellsProp = (LChevron[8] & 2) != 0;
                // Example: byte 8 = 6 sets both bits and gives MoveAndResize; byte 8 = 0 gives
                // DontMoveAndDontResize.
                bool resizeCells = (LChevron[8] & 4) != 0;
                if (moveCellsProp)
                {
                    if (resizeCells) return TFlxAnchorType.MoveAndResize;
                    return TFlxAnchorType.MoveAndDontResize;

                }
                if (resizeCells) return TFlxAnchorType.MoveAndDontResize;
                return TFlxAnchorType.DontMoveAndDontResize;

            }
        }

        /// <summary>
        /// FirstRow
        /// </summary>
        public int FirstRow
		{
			get
			{
                return DoInsert(14);
			}
        }

        /// <summary>
        /// FirstRowOffset
        /// </summary>
        public int FirstRowOffset
		{
			get
            {
                return DoInsert(16);
            }
		}

		/// <summary>
		/// FirstCol
		/// </summary>
		public int FirstCol
		{
			get
            {
                return DoInsert(10);
            }
		}

		/// <summary>
		/// FirstColOffset
		/// </summary>
		public int FirstColOffset
		{
			get
            {
                return DoInsert(12);
            }
		}

        /// <summary>
        /// LastRow
        /// </summary>
        public int LastRow
		{
			get
			{
                return DoInsert(22);
            }
		}

		/// <summary>
		/// LastRowOffset
		/// </summary>
		public int LastRowOffset
		{
			get
            {
                return DoInsert(24);
            }
		}

        /// <summary>
        /// LastColumn
        /// </summary>
        public int LastCol
		{
			get
            {
                return DoInsert(18);
            }
		}

		/// <summary>
		/// LastColOffset
		/// </summary>
		public int LastColOffset
		{
			get
            {
                return DoInsert(20);
            }
		}

        /// <summary>
        /// Returns a copy of this read only object with permanent values.
        /// </summary>
        public TObjectProperties Permanant
        {
            get
            {
                // Passes a new anchor struct from GetRawValue, so the result carries anchor values
                // rather than a reference to this record.
                return new TObjectProperties(GetRawValue());
            }
        }

        /// <summary>
        /// MacroName
        /// </summary>
        public int MacroName
        {
            get
            {
                // Records of 26 bytes or fewer have no value here, and 0 is returned so GetImage
                // can add MacroName to offsets without a check.
                if (LChevron.Length <= 26) return 0;
                return DoInsert(26);
            }
        }

        /// <summary>
        /// RawValues
        /// </summary>
        public int RawValues
        {
            get
            {
                const int RawValues = 50;
                // Like MacroName, a record too short to reach offset 50 reports 0, which GetImage
                // treats as having no formula.
                if (LChevron.Length <= RawValues) return 0;
                return DoInsert(RawValues);
            }
        }

        /// <summary>
        /// AltText
        /// </summary>
        public int AltText
        {
            get
            {
                // The string length at byte 60 is only read when byte 30 marks a version; a zero
                // version means no length is stored.
                if (XlsVersion == 0) return 0;
                if (LChevron.Length <= 60) return 0;
                return LChevron[60];
            }
        }

        /// <summary>
        /// XlsVersion
        /// </summary>
        public int XlsVersion
        {
            get
            {
                // Maps byte 30 to an even count: 0 gives 0, 1 gives 4, and other values round down
                // to even and add 2, so 3 gives 4 and 5 gives 6.
                if (LChevron.Length <= 30 || LChevron[30] == 0) return 0;
                if (LChevron[30] == 1) return 4;
                return 2 + LChevron[30] / 2 * 2;
            }
        }

        /// <summary>
        /// Gets the sheet name of a picture.
        /// </summary>
        /// <returns></returns>
        public string GetImageSheetName(Encoding encoding, int biffVersion)
        {
            // Only Picture objects with a positive AltText length yield a name; all other cases
            // return null.
            if (biffVersion < 5) return null;
            if (GetObjectType() != TObjectType.Picture) return null;
            if (AltText <= 0) return null;
            // The string starts at offset 61, right after the length byte at 60, and spans AltText
            // units in the given encoding.
            return UnaryPixelOp.TestTwoStrings(false, LChevron, 61, AltText, encoding);
        }

        /// <summary>
        /// Gets the image for an object, or null if the object does not have an image.
        /// </summary>
        public UrlHelpers GetImage(Encoding encoding, int biffVersion, DateRequest pictures, ResponseIds options, CSharpAssembly globals, ReliefData names)
        {
            if (GetObjectType() != TObjectType.Picture) return null;
            // Versions below 5 keep a picture index in the record instead of a formula, so the
            // lookup goes to the list.
            if (biffVersion < 5) return GetImageFromList(pictures);
            if (RawValues <= 0) return null;

            // The formula length sits at 60 plus both shifts and the formula starts 6 bytes later;
            // with XlsVersion 4 and MacroName 0, the length is read at 64 and parsing starts at
            // 70.
            return GetImageFromFormula(66 + XlsVersion + MacroName, DoInsert(60 + XlsVersion + MacroName), encoding, biffVersion, pictures, options, globals, names);
        }

        private UrlHelpers GetImageFromList(DateRequest pictures)
        {
            if (LChevron.Length < 60) return null;
            // Byte 59 holds a 1-based index, so 0 becomes -1 and returns null, as does any index
            // at or past OuterSelector.
            int entry = LChevron[59] - 1;
            if (entry < 0 || entry >= pictures.OuterSelector) return null;
            DataBuilder picture = pictures[entry];
            if (picture == null || picture.PublicKeyRead == null) return null;
            // Only a RefNum longer than one byte whose first byte is 1 builds the result from the
            // picture's PublicKeyRead data; otherwise a one-token expression refers to the same
            // 1-based index.
            if (picture.RefNum != null && picture.RefNum.Length > 1 && picture.RefNum[0] == 1)
            {
                return new UrlHelpers(picture.PublicKeyRead.ToDoubleWorks());
            }
            return new UrlHelpers(new SuspensionHost(new EqualValidator[] { new LocatedToken(CompileContext.IpBoth, entry + 1) }));
        }

        private UrlHelpers GetImageFromFormula(int start, int length, Encoding encoding, int biffVersion, DateRequest pictures, ResponseIds options, CSharpAssembly globals, ReliefData names)
        {
            SizeQualifier parser = new SizeQualifier();
            parser.Rulesets(LChevron, start, start + length, globals, names, SelectTool.Postfix, encoding, biffVersion, false);
            int totalLength = parser.AnotherId;
            // The first 8 bytes are kept free for a header; the parsed data is copied in after
            // them.
            byte[] formulaData = new byte[8 + totalLength];
            parser.CtorGoodXri(formulaData, 8);
            // The token length leaves out the parser's IndexFilePath bytes; it is written at
            // offsets 0 and 2 of the header.
            int tokensLength = totalLength - parser.IndexFilePath;
            KeyProcessor.FindFieldInfo(formulaData, 0, tokensLength);
            KeyProcessor.FindFieldInfo(formulaData, 2, tokensLength);
            // Reading starts at position 0, so UrlHelpers reads the header before the tokens.
            int position = 0;
            return new UrlHelpers(formulaData, ref position, pictures, options);
        }
    }

	/// <summary>
	/// Adds no members; the caller supplies the record position along with the data and helper.
	/// </summary>
	internal class LogEntry : LayerManager
	{
        internal LogEntry(int position, byte[] iData, PortsHelper hHelper)
            : base(position, iData, hHelper)
		{
		}

	}
}
