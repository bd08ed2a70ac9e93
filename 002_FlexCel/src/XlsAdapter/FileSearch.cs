/*
 * Wraps one object record as raw bytes held in TestTemplate. VariablesTest1 maps the kind code
 * taken at offset 4 to a TObjectType. The properties read anchor flags and integers at fixed
 * offsets and combine them into a TClientAnchor and a TObjectProperties. StartComment only looks
 * up the kind and changes nothing.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// NFtObject record. 
    /// <para>
    /// OBJ records are escher-related and FlexCel treats them as objects on their own, so the data on those records must be preserved.
    /// </para>
    /// </summary>
    internal class FileSearch : NLogHttpModule
    {
        /// <summary>
        /// Workbook passed to the constructor.
        /// </summary>
        internal ExcelFile BufferStream;

        internal FileSearch(byte[] IsBinary, ExcelFile QuotedName): base(93, IsBinary)
        {
            BufferStream = QuotedName;
        }

        #region Object Properties


        /// <summary>
        /// Codes not listed, including 0xA, give Undefined; Comment and MicrosoftOfficeDrawing are
        /// never returned here.
        /// </summary>
        internal TObjectType VariablesTest1()
        {
            switch (BaseType.Extract(TestTemplate, 4))
            {
                case 0x0: return TObjectType.Group;
                case 0x1: return TObjectType.Line;
                case 0x2: return TObjectType.Rectangle;
                case 0x3: return TObjectType.Oval;
                case 0x4: return TObjectType.Arc;

                case 0x5: return TObjectType.Chart;
                case 0x6: return TObjectType.Text;
                case 0x7: return TObjectType.Button;
                case 0x8: return TObjectType.Picture;
                case 0x9: return TObjectType.Polygon;

                case 0xB: return TObjectType.CheckBox;
                case 0xC: return TObjectType.OptionButton;
                case 0xD: return TObjectType.EditBox;
                case 0xE: return TObjectType.Label;
                case 0xF: return TObjectType.DialogBox;
                case 0x10: return TObjectType.Spinner;
                case 0x11: return TObjectType.ScrollBar;
                case 0x12: return TObjectType.ListBox;
                case 0x13: return TObjectType.GroupBox;
                case 0x14: return TObjectType.ComboBox;

                default: return TObjectType.Undefined;
            }
        }

        #endregion

        #region DataBinding

        /// <summary>
        /// Every branch only breaks, so the call leaves the record and all arguments as they were,
        /// whatever the kind.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal override void StartComment(Input3 LastCallToGo, NodeEndPoints JobHasFired, PatternMatcher TooltipText, ref NullableInfo CorModule2)
        {
            switch (VariablesTest1())
            {
                case TObjectType.Undefined:
                    //This could mean an unknown new record, or a OBJ record.  We do not handle OBJ records.
                    break;

                case TObjectType.Group: break;
                case TObjectType.Line: break;
                case TObjectType.Rectangle: break;
                case TObjectType.Oval: break;
                case TObjectType.Arc: break;
                case TObjectType.Chart: break;
                case TObjectType.Text: break;
                case TObjectType.Button: break;
                case TObjectType.Picture: break;
                case TObjectType.Polygon: break;
                case TObjectType.CheckBox: break;
                case TObjectType.OptionButton: break;
                case TObjectType.EditBox: break;
                case TObjectType.Label: break;
                case TObjectType.DialogBox: break;
                case TObjectType.Spinner: break;
                case TObjectType.ScrollBar: break;
                case TObjectType.ListBox: break;
                case TObjectType.GroupBox: break;
                case TObjectType.ComboBox: break;
                case TObjectType.Comment: break;
                case TObjectType.MicrosoftOfficeDrawing: break;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Builds a new anchor from the current bytes on each call. The argument order (offsets 14,
        /// 16, 10, 12, 22, 24, 18, 20) differs from the offset order, so keep it matched to
        /// TClientAnchor's parameters.
        /// </summary>
        public TClientAnchor TestMinValue()
        {
            return new TClientAnchor(BytesCopied, OnlyInB, Postpend, CustomKeys, OnceProperties, RewriteHtml, UnderlyingName, BTreeMatches, HandlerEnd);
        }

        public TFlxAnchorType BytesCopied
        {
            get
            {
                // Bit 0x2 of byte 8 means move with cells and bit 0x4 means size with cells. Size
                // without move still gives MoveAndDontResize, so 0x02 and 0x04 both map to it,
                // 0x06 maps to MoveAndResize and 0 maps to DontMoveAndDontResize.
                bool MoveWithCells = ((TestTemplate[8] & 0x2) != 0);
                bool SizeWithCells = ((TestTemplate[8] & 0x4) != 0);
                if (MoveWithCells)
                {
                    if (SizeWithCells) return TFlxAnchorType.MoveAndResize;
                    return TFlxAnchorType.MoveAndDontResize;
                }
                if (SizeWithCells) return TFlxAnchorType.MoveAndDontResize;
                return TFlxAnchorType.DontMoveAndDontResize;
            }
        }


        /// <summary>
        /// Each getter calls InsertRecords again at its own fixed offset, so a change to the bytes
        /// shows at the next read.
        /// </summary>
        public int OnlyInB { get { return InsertRecords(14); } }
        public int Postpend { get { return InsertRecords(16); } }
        public int CustomKeys { get { return InsertRecords(10); } }

        public int OnceProperties { get { return InsertRecords(12); } }
        public int RewriteHtml { get { return InsertRecords(22); } }

        public int UnderlyingName { get { return InsertRecords(24); } }

        public int BTreeMatches { get { return InsertRecords(18); } }
        public int HandlerEnd { get { return InsertRecords(20); } }



        /// <summary>
        /// Creates a fresh TObjectProperties on every access, so two reads give two separate
        /// objects.
        /// </summary>
        public TObjectProperties Business
        {
            get {

                TObjectProperties model = new TObjectProperties(TestMinValue());
                return model;
            }
        }
        #endregion
    }
}
