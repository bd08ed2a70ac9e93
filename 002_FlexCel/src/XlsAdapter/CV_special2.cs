/*
 * Models a record with type code 133 that holds a value kept in four bytes, a 16-bit flag word and
 * a string. The byte constructor reads these at offsets 0, 4 and 6, and FindTool writes them back
 * in the same order. The flag word is split into a low byte, exposed as ResponseText, and a high
 * byte, CurrentLayer. CallReset emits output only while the high byte is zero. HistCount and
 * GetIntProperty derive sizes from the encoded string length, and TestEditRed copies every field
 * into a new instance.
 */
using FlexCel.Core;
using DefinedName5 = FlexCel.XlsAdapter.Biff8.DefinedName;
using DefinedName = FlexCel.XlsAdapter.Biff3.DefinedName;
using EDFXDocumentInformation = FlexCel.XlsAdapter.Biff8.DocumentInformation;
using FileSharing = FlexCel.XlsAdapter.Biff8.FileSharing;







namespace FlexCel.XlsAdapter
{
    internal class CV_special2 : TheBuildMethod
    {
        /// <summary>
        /// Set only by the three- and four-argument constructors and copied by TestEditRed;
        /// FindTool does not write it and HistCount does not count it.
        /// </summary>
        internal readonly string NoBuffering;
        internal string LastStatsCount;
        /// <summary>
        /// Low byte is read and written through ResponseText, high byte through CurrentLayer.
        /// </summary>
        internal ushort Hints;
        internal long InvalidGrant;

        internal CV_special2(int CanTimeout, byte[] CreateDirs, BindingInit DesiredWidth)
        {
            // Field offsets match the layout FindTool writes: value at 0, flags at 4, string from
            // 6 onward; the decoded string length in StringLen is discarded.
            InvalidGrant = FlexCel.Core.ChildDto.TestCredential(CreateDirs, 0);
            Hints = (ushort)FlexCel.Core.ChildDto.GetAndSet(CreateDirs, 4);
            long StringLen; DoubleClass.CountOfOneItem(false, CreateDirs, 6, false, 0, out LastStatsCount, out StringLen);
        }

        internal CV_special2(long ColorReference, int AccessorSecond, string ImageFormats)
        {
            LastStatsCount = ImageFormats;
            Hints = (ushort)AccessorSecond;
            InvalidGrant = ColorReference;
        }

        /// <summary>
        /// Passes 0 as the stored value, so DwordDivMod returns 0 unless InitEntities later sets
        /// it.
        /// </summary>
        internal CV_special2(int LineContent, string CursorID, string WebRootUrl) : this(0, LineContent, CursorID)
        {
            NoBuffering = WebRootUrl;
        }

        internal CV_special2(long HasFixedSize, int AdapterType, string QuitMenuItem, string Pooled) : this(HasFixedSize, AdapterType, QuitMenuItem)
        {
            NoBuffering = Pooled;
        }

        internal byte ResponseText
        {
            get { return (byte)Hints; }
            // Keeps the high byte: with Hints 0x1234, setting 0x56 gives 0x1256.
            set { Hints = (ushort)((Hints & 0xFF00) | value); }
        }

        private byte CurrentLayer
        {
            // For Hints 0x1234 this yields 0x12; a nonzero result makes CallReset skip its own
            // output.
            get { unchecked { return (byte)(Hints >> 8); } }
            set { Hints = unchecked((ushort)((Hints & 0xFF) | (value << 8))); }
        }

        internal void InitEntities(long SendCallbacks)
        {
            InvalidGrant = SendCallbacks;
        }
        internal string LastResult
        {
            get { return LastStatsCount; }
            set { LastStatsCount = value; }
        }

        internal override void FindTool(JReMatcher TrueExpression, CompletionData CreatedType, int EqualsKeyword)
        {
            // The string is encoded here and again in HistCount, so both sizes agree as long as
            // they use the same mode.
            var Bstr = new QnAMakerResult(Attendee.Ckfinite, LastStatsCount, null, false);
            var BstrByteString = new byte[Bstr.SpecAbsTests()];
            Bstr.TestNaN(BstrByteString, 0);

            // Body size is 4 bytes of value plus 2 of flags plus the string; checked makes a body
            // over 65535 bytes throw instead of wrapping.
            TrueExpression.DeserializeId(133, checked((ushort)(6 + BstrByteString.Length)));
            byte[] Bytes = new byte[4];
            FlexCel.Core.ChildDto.AddAfterSelf(Bytes, 0, InvalidGrant);
            TrueExpression.TimeFind(Bytes, Bytes.Length);
            TrueExpression.TestSQLite10((ushort)Hints);
            TrueExpression.FakeMessage(BstrByteString, 0, BstrByteString.Length);
        }

        internal override void CallReset(OidGenerator DialogName, int LoggingRules, WriteDelegate IsOver9000)
        {
            base.CallReset(DialogName, LoggingRules, IsOver9000);
            // The base output is still written before this check.
            if (CurrentLayer != 0) return;

            DialogName.ScheduleExpire(133);
            DialogName.ScheduleExpire(0);
            DialogName.UpdateChooser(LastResult);
        }

        internal long DwordDivMod()
        {
            return InvalidGrant;
        }

        protected override TheBuildMethod TestEditRed(FakePolicy3 Yesterday)
        {
            return new CV_special2(InvalidGrant, Hints, LastResult, NoBuffering);
        }

        internal override int GetIntProperty()
        {
            // For an encoded string of 10 bytes, HistCount is 16 and this returns 20.
            return checked(HistCount() + 4);
        }

        internal override int HistCount()
        {
            var Bstr = new QnAMakerResult(Attendee.Ckfinite, LastStatsCount, null, false);
            return checked(Bstr.SpecAbsTests() + 4 + 2);
        }

        internal override int RawValues
        {
            get { return 133; }
        }
    }
}
