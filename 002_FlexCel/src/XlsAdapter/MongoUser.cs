/*
 * Reads a drawing object's record (id 93): its type, its anchor, an optional name and, for
 * pictures, a formula. Every value comes from fixed offsets in RecordData. The variable-length
 * parts are found by chaining sizes, so NameBlockSize and MacroFormulaSize shift where the picture
 * formula sits. MoreParens and EndCreate both require a Picture type. When xlsVersion is below 5,
 * EndCreate returns no name, and MoreParens resolves a name index instead of parsing an embedded
 * formula.
 */
using FlexCel.Core;
using System;
using System.Text;

namespace FlexCel.XlsAdapter;
internal class MongoUser : TXlsRecord
{
    [Borrower]
    internal ExcelFile PauseAtStart;
    internal Encoding Outlining;

    internal MongoUser(byte[] data, ExcelFile xls, TContinueRecord next, Encoding encoding)
        : base(93, data, next)
    {
        PauseAtStart = xls;
        Outlining = encoding;
    }


    /// <summary>
    /// The 16-bit value at offset 4 selects the type. For example, 8 gives Picture, while 10 and
    /// anything above 20 give Undefined.
    /// </summary>
    internal TObjectType AddBefore()
    {
        switch (FlexCel.Core.ByteArrayConverter.GetUInt16(RecordData, 4))
        {
            case 0: return TObjectType.Group;
            case 1: return TObjectType.Line;
            case 2: return TObjectType.Rectangle;
            case 3: return TObjectType.Oval;
            case 4: return TObjectType.Arc;
            case 5: return TObjectType.Chart;
            case 6: return TObjectType.Text;
            case 7: return TObjectType.Button;
            case 8: return TObjectType.Picture;
            case 9: return TObjectType.Polygon;
            case 11: return TObjectType.CheckBox;
            case 12: return TObjectType.OptionButton;
            case 13: return TObjectType.EditBox;
            case 14: return TObjectType.Label;
            case 15: return TObjectType.DialogBox;
            case 16: return TObjectType.Spinner;
            case 17: return TObjectType.ScrollBar;
            case 18: return TObjectType.ListBox;
            case 19: return TObjectType.GroupBox;
            case 20: return TObjectType.ComboBox;
            default:
                return TObjectType.Undefined;
        }
    }

    /// <summary>
    /// The record stores columns before rows: column and offset at 10 and 12, row and offset at 14
    /// and 16, then the end cell the same way at 18 to 24.
    /// </summary>
    public TClientAnchor AddDirectory()
    {
        return new TClientAnchor(
            AnchorType, Row, RowOffset, Col, ColOffset, EndRow, EndRowOffset, EndCol, EndColOffset);
    }

    public TFlxAnchorType AnchorType
    {
        get
        {
            // Bit values 2 and 4 of byte 8 decide the anchor. For example, 0x06 gives
            // MoveAndResize, 0x02 gives MoveAndDontResize and 0x00 gives DontMoveAndDontResize.
            bool moves = (RecordData[8] & 2) != 0;
            bool resizes = (RecordData[8] & 4) != 0;

            if (moves)
            {
                if (resizes) return TFlxAnchorType.MoveAndResize;
                else return TFlxAnchorType.MoveAndDontResize;
            }
            else
            {
                if (resizes) return TFlxAnchorType.MoveAndDontResize;
                else return TFlxAnchorType.DontMoveAndDontResize;

            }
        }
    }

    public int Row
    {
        get
        {
            return GenericEnum(14); //Row
        }
    }

    public int RowOffset
    {
        get
        {
            return GenericEnum(16); //RowOffset
        }
    }

    public int Col
    {
        get
        {
            return GenericEnum(10); //Col
        }
    }

    public int ColOffset
    {
        get
        {
            return GenericEnum(12); //ColOffset
        }
    }

    public int EndRow
    {
        get
        {
            return GenericEnum(22); //EndRow
        }
    }

    public int EndRowOffset
    {
        get
        {
            return GenericEnum(24); //EndRowOffset
        }
    }

    public int EndCol
    {
        get
        {
            return GenericEnum(18); //EndCol
        }
    }

    public int EndColOffset
    {
        get
        {
            return GenericEnum(20); //EndColOffset
        }
    }

    public TObjectProperties ObjectProperties
    {
        get
        {
            return new TObjectProperties(AddDirectory(), null);
        }
    }

    /// <summary>
    /// Read at offset 26, this size shifts where MoreParens looks for the picture formula.
    /// </summary>
    public int MacroFormulaSize
    {
        get
        {
            if (RecordData.Length <= 26) return 0;  //obj was empty
            return GenericEnum(26);
        }
    }

    public int PictureFormulaSize
    {
        get
        {
            const int PictureFormulaSizeOffset = 50;
            if (RecordData.Length <= PictureFormulaSizeOffset) return 0;  //obj was empty
            return GenericEnum(PictureFormulaSizeOffset);
        }
    }

    /// <summary>
    /// The name's length is the single byte at offset 60, and it counts only when NameBlockSize is
    /// nonzero.
    /// </summary>
    public int NameLength
    {
        get
        {
            if (NameBlockSize == 0) return 0;

            if (RecordData.Length <= 60) return 0;  //obj was empty
            return RecordData[60];
        }
    }

    /// <summary>
    /// Byte 30 is rounded down to even and 2 is added, except that 0 gives 0 and 1 gives 4. For
    /// example, 5 gives 6 and 6 gives 8.
    /// </summary>
    public int NameBlockSize
    {
        get
        {
            if (RecordData.Length <= 30 || RecordData[30] == 0)
                return 0;

            if (RecordData[30] == 1)
                return 4;

            return 2 + (RecordData[30] / 2) * 2;
        }
    }

    public string EndCreate(Encoding encoding, int xlsVersion)
    {
        if (xlsVersion < 5)
            return null;

        if (AddBefore() != TObjectType.Picture)
            return null;

        if (NameLength <= 0)
            return null;

        // The name text starts right after its length byte, at offset 61.
        return TRecordStrings.IsSwitchMode(false, RecordData, 61, NameLength, encoding);
    }

    public ResponseTypes MoreParens(Encoding encoding, int xlsVersion, TNameList names, TTokenCache nonce, TSheetRangeReferenceList ids, GraphVizEdge edges)
    {
        if (AddBefore() != TObjectType.Picture)
            return null;

        if (xlsVersion < 5)
        {
            return ToSentenceCase(names);
        }

        if (PictureFormulaSize <= 0) return null;  //obj was empty


        // The formula's length sits at 60 plus the two variable block sizes, and its bytes start 6
        // bytes later. For example, NameBlockSize 6 with MacroFormulaSize 0 reads the length at
        // offset 66 and the formula from offset 72.
        return JobExists(66 + NameBlockSize + MacroFormulaSize,
            GenericEnum(60 + NameBlockSize + MacroFormulaSize),
            encoding, xlsVersion, names, nonce, ids, edges);

    }

    private ResponseTypes ToSentenceCase(TNameList names)
    {
        if (RecordData.Length < 60)
            return null;

        // Byte 59 is a 1-based name index, so 0 becomes -1 and yields null. For example, 3 picks
        // names[2].
        int index = RecordData[59] - 1;
        if (index < 0 || index >= names.Count)
            return null;

        TNameRecord FF = names[index];

        if (FF == null || FF.RefKeywordRole == null)
            return null;


        // When the low byte of the name's option flags (the first byte of its record) is 1, its
        // stored reference is used; otherwise the result refers to the name by its 1-based index.
        if ((FF.OptionFlags & 0xFF) == 1)
            return new ResponseTypes(FF.RefKeywordRole.Reshow());

        return new ResponseTypes(new TParsedTokenList(new NullableValues(FlexCel.Core.TParsedTokenKind.Name, index + 1)));

    }

    private ResponseTypes JobExists(int start, int length, Encoding encoding, int xlsVersion, TNameList names, TTokenCache nonce, TSheetRangeReferenceList ids, GraphVizEdge edges)
    {
        SparkleSetup output = new SparkleSetup();

        // Converts the bytes in [start, start + length) into a buffer whose total and tail lengths
        // drive the layout below.
        output.StepRange(RecordData, start, start + length, ids, edges, TRecordLayout.StringUpper, encoding, xlsVersion, false);

        int totalLength = output.TotalLength;

        // The 8 leading bytes hold the length without the tail, written twice, at offsets 0 and 2.
        // For example, a total of 20 with a tail of 4 gives a 28-byte array with 16 at both
        // offsets.
        byte[] result = new byte[8 + totalLength];
        output.AddAfterStop(result, 8);

        int formulaLength = totalLength - output.TailLength;
        FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, formulaLength);
        FlexCel.Core.ByteArrayConverter.SetUInt16(result, 2, formulaLength);

        int position = 0;
        return new ResponseTypes(result, ref position, names, nonce);


    }
}
