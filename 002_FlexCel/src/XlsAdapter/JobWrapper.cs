/*
 * Reads the fields of a drawing object record from the TextConvert byte buffer at fixed offsets.
 * EvalTop maps the value at offset 4 to a TObjectType. The anchor properties read flag bits in
 * byte 8 and positions at offsets 10 to 24, which RequestPurge bundles into a TClientAnchor. The
 * later properties read trailing data only when the buffer is long enough and return 0 otherwise.
 * MakeUrl and HasField use those values to locate a picture's string and formula, and ReadSingle
 * re-encodes the formula bytes into a FixedField.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Drawing;


namespace FlexCel.XlsAdapter
{
    internal class JobWrapper: ToplevelBlock
    {
        [Borrower]
        internal  ExcelFile IsLeaf;
        internal Encoding DragStarted;

        internal JobWrapper(byte[] ConditionType, ExcelFile ColumnTemplate, TFormulaChain LBracketToken, Encoding NumberTwo): base(0x5D, ConditionType, LBracketToken)
        {
            IsLeaf = ColumnTemplate;
            DragStarted = NumberTwo;
        }

        internal TObjectType EvalTop()
        {
            // Codes 0–9 and 11–20 map directly. Code 10 and anything above 20 fall through to
            // Undefined.
            switch(MergeResult.RunAndWait(TextConvert, 4))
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

        public TClientAnchor RequestPurge()
        {
            // Argument order matters: anchor type, then offsets 14, 16, 10, 12, 22, 24, 18, 20 in
            // that sequence.
            return new TClientAnchor(OnFailure, CausesDirty, AgeSpecified, HasConstraints, LockToken, BindableWidth, RunTicks, RequestLimit, EmployeeId);
        }

        public TFlxAnchorType OnFailure
        {
            get
            {
                // Bit 0x2 of byte 8 is the move flag and bit 0x4 the size flag.
                bool MoveWithCells = ((TextConvert[8] & 0x2) != 0);
                bool SizeWithCells = ((TextConvert[8] & 0x4) != 0);

                if (MoveWithCells)
                {
                    if (SizeWithCells) return TFlxAnchorType.MoveAndResize;

                    return TFlxAnchorType.MoveAndDontResize;
                }

                // Size without move still yields MoveAndDontResize. For example, byte 8 = 0x04
                // reaches here and returns MoveAndDontResize, while 0x06 returns MoveAndResize
                // earlier.
                if (SizeWithCells) return TFlxAnchorType.MoveAndDontResize;


                return TFlxAnchorType.DontMoveAndDontResize;
            }
        }
        
        public int CausesDirty
        {
            get
            {
               // Reads at offset 14; the same value appears written as 0x10 - 2.
               return Calculate(0x10 - 2);
            }
        }

        public int AgeSpecified
        {
            get
            {
                return Calculate(0x12 - 2);
            }
        }

        public int HasConstraints
        {
            get
            {
                return Calculate(10);
            }
        }

        public int LockToken
        {
            get
            {
                return Calculate(0xC);
            }
        }

        public int BindableWidth
        {
            get
            {
                return Calculate(22);
            }
        }

        public int RunTicks
        {
            get
            {
                return Calculate(24);
            }
        }

        public int RequestLimit
        {
            get
            {
                return Calculate(18);
            }
        }

        public int EmployeeId
        {
            get
            {
                return Calculate(20);
            }
        }

        public TObjectProperties ReaderType
        {
            get
            {
                return new TObjectProperties(RequestPurge());
            }            
        }

        public int CanonicalName
        {
            get
            {
                // Trailing field: 0 when the buffer is 26 bytes or shorter, so older short records
                // read as having none.
                if (TextConvert.Length <= 26) return 0;
                return Calculate(0x1A);
            }
        }

        public int FlyWeight
        {
            get
            {
                int Offset = 50;

                if (TextConvert.Length <= Offset) return 0;
                return Calculate(Offset);
            }
        }

        public int IsExpando
        {
            get
            {
                // Byte 60 counts only when RenderResult is nonzero. MakeUrl uses it as the string
                // length at offset 61.
                if (RenderResult == 0) return 0;
                if (TextConvert.Length <= 60) return 0;
                return TextConvert[60];

            }
        }

        public int RenderResult
        {
            get
            {
                // Byte 30 maps 0 to 0 and 1 to 4. Any other value b gives 2 + (b/2)*2, using
                // integer division, so 2 or 3 give 4 and 4 or 5 give 6. HasField uses the result
                // to skip ahead.
                if (TextConvert.Length <= 30 || TextConvert[30] == 0) return 0;
                if (TextConvert[30] == 1) return 4;

                return 2 + ((TextConvert[30] / 2) * 2); 
            }
        }

        public string MakeUrl(Encoding CustomerId, int PrimaryKeySql)
        {
            // Requires PrimaryKeySql of at least 5, a Picture object and a positive length at byte
            // 60. Otherwise it returns null.
            if (PrimaryKeySql < 5) return null;
            if (EvalTop() != TObjectType.Picture) return null;
            if (IsExpando <= 0) return null;            
            return ThingService.AsyncNewString(false, TextConvert, 61, IsExpando, CustomerId);
        }

        public FixedField HasField(Encoding ParsedValue, int HasFiles, ViewModel3 RequestedSeats, OpenIdButton IsRoot, NoRootModule MessageHandler, ParentPrivate CharacterSet)
        {
            if (EvalTop() != TObjectType.Picture) return null;

            // Below 5, the data is looked up by index in RequestedSeats instead of read from the
            // buffer.
            if (HasFiles < 5)
                return MakeConfig(RequestedSeats);

            if (FlyWeight <= 0) return null;

            // Both offsets shift by RenderResult + CanonicalName. For example, with 4 and 0, the
            // formula length is read at 64 and the formula bytes start at 70.
            return ReadSingle(checked(66 + RenderResult + CanonicalName), Calculate(checked(60 + RenderResult + CanonicalName)), ParsedValue, HasFiles, RequestedSeats, IsRoot, MessageHandler, CharacterSet);
        
        }

        private FixedField MakeConfig(ViewModel3 SavePalette)
        {
            if (TextConvert.Length < 60) return null;
            // Byte 59 is a 1-based index, so 0 gives -1 and returns null, like any index past
            // NumberUpdated.
            int Index = TextConvert[59] - 1;
            if (Index < 0 || Index >= SavePalette.NumberUpdated) return null;
            BuilderBase Worksheet = SavePalette[Index];

            if (Worksheet == null || Worksheet.BtnDock == null) return null;
            
            // Only when IsUnicodeClass has more than one byte and its first byte is 1 is the
            // entry's own text used. Otherwise the result is a reference built from VersionKey and
            // the 1-based index.
            if (Worksheet.IsUnicodeClass != null && Worksheet.IsUnicodeClass.Length > 1 && Worksheet.IsUnicodeClass[0] == 1)
                return new FixedField(Worksheet.BtnDock.ReadSerString());

            return new FixedField(new CommandScript(new NullAstType(TChartSeriesLinkList.VersionKey, Index + 1)));
        }

        private FixedField ReadSingle(int CanThrow, int Resident, Encoding PrivateGetter, int SimpleVersion, ViewModel3 Humidity, OpenIdButton MD5Checksum, NoRootModule ReceivedEvents, ParentPrivate WebSiteName)
        {
            FakeEndpoint Control = new FakeEndpoint();
            // Parses bytes from CanThrow up to CanThrow + Resident.
            Control.TestHue(TextConvert, CanThrow, CanThrow + Resident, 
                ReceivedEvents, WebSiteName, Reversible.FunctionTypes, PrivateGetter, SimpleVersion, false); 

            int CountCharExpandoAssemblyMemberDefinitions = Control.IsShuttingDown;
            // Eight header bytes precede the parsed data copied in at offset 8.
            byte[] Ret = new byte[8 + CountCharExpandoAssemblyMemberDefinitions];

            Control.MergeTo2(Ret, 8);
            int ShapeType = (CountCharExpandoAssemblyMemberDefinitions - Control.SqlServer);

            // The same value, total parsed size minus SqlServer, goes at offsets 0 and 2. For
            // example, IsShuttingDown 20 and SqlServer 6 give a 28-byte buffer with 14 in both
            // slots.
            MergeResult.EditColor(Ret, 0, ShapeType);
            MergeResult.EditColor(Ret, 2, ShapeType);
            int BytesRead = 0;
            // The buffer is read back from offset 0 into a FixedField.
            return new FixedField(Ret, ref BytesRead, Humidity, MD5Checksum);

        }
    }
}
