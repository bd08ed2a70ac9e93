/*
 * Reads and writes a header-and-footer record and a few small fixed records. AreSame parses a byte
 * block into a THeaderAndFooter: a GUID at offset 12 that must resolve through EnterBusy, a flags
 * byte at 28, four string lengths at 30 to 36, and strings packed from 38. EnumFields writes the
 * same layout through a SparkleRepo, with SetCairoColor giving its size and GetPeopleAsync
 * deciding whether the record is needed at all. The remaining classes write or size one double or
 * one 16-bit value each.
 */
using System;
using System.Runtime.InteropServices;


namespace FlexCel.XlsAdapter
{
	internal  class BlobType : BsonString
    {
        /// <summary>
        /// Each string is read only when its flag is set and its length is positive. Reshow reports
        /// the bytes it consumed, and those counts add up to the offset of the next string, so the
        /// four strings must be read in this order.
        /// </summary>
        internal static void AreSame(byte[] ShouldValidate, MetadataSystem OmitRootObject, out FlexCel.Core.THeaderAndFooter SpaRoom3, out MvxFileStore Containers) 
        {
            SpaRoom3 = new FlexCel.Core.THeaderAndFooter();
            Containers = null;

            // Guid's byte-array constructor needs exactly 16 bytes, so the GUID is copied out
            // first.
            byte[] WorkOrder = new byte[16];
            // The flags byte at index 28 is read later, so anything shorter than 29 bytes is
            // skipped.
            if (ShouldValidate.Length < 29) return;

            Array.Copy(ShouldValidate, 12, WorkOrder, 0, 16);
            Guid UnopenedCount = new Guid(WorkOrder);
            Containers = OmitRootObject.EnterBusy(UnopenedCount);
            // If EnterBusy finds nothing, SpaRoom3 keeps its defaults, flags included.
            if (Containers == null) return;

            byte BinRows = ShouldValidate[28];
            SpaRoom3.DiffEvenPages = (BinRows & 0x01) != 0;
            SpaRoom3.DiffFirstPage = (BinRows & 0x02) != 0;   
            SpaRoom3.ScaleWithDoc = (BinRows & 0x04) != 0;    
            SpaRoom3.AlignMargins = (BinRows & 0x08) != 0;    

            long LastStart2 = 0;
            long TempCount = 0;
            string DisplayLoadListId = null;

            // Strings start at offset 38, so a block of 38 bytes or less holds none.
            if (ShouldValidate.Length > 38) //we have the strings.
            {
                if (SpaRoom3.DiffEvenPages)
                {
                    int MoveVisitedLocality = FlexCel.Core.BehaviorNode.RenameArea(ShouldValidate, 30);
                    if (MoveVisitedLocality>0)
                    {
                        TwilioCallList.Reshow(true, ShouldValidate, 38, false, MoveVisitedLocality, out DisplayLoadListId, out LastStart2);
                        SpaRoom3.EvenHeader = DisplayLoadListId;
                    }

                    MoveVisitedLocality = FlexCel.Core.BehaviorNode.RenameArea(ShouldValidate, 32);
                    if (MoveVisitedLocality>0)
                    {
                        TwilioCallList.Reshow(true, ShouldValidate, 38 + (int)LastStart2, false, MoveVisitedLocality, out DisplayLoadListId, out TempCount);
                        SpaRoom3.EvenFooter = DisplayLoadListId;
                    }
                }            
                if (SpaRoom3.DiffFirstPage)
                {
                    long LastOccurrenceFlushList = 0;
                    int MoveVisitedLocality = FlexCel.Core.BehaviorNode.RenameArea(ShouldValidate, 34);
                    if (MoveVisitedLocality>0)
                    {
                        // First-page offsets include the even-page string sizes, which stay 0 when
                        // those strings were absent or not read.
                        TwilioCallList.Reshow(true, ShouldValidate, 38 + (int)(LastStart2 + TempCount), false, MoveVisitedLocality, out DisplayLoadListId, out LastOccurrenceFlushList);
                        SpaRoom3.FirstHeader = DisplayLoadListId;
                    }

                    long TabOutTabOut = 0;
                    MoveVisitedLocality = FlexCel.Core.BehaviorNode.RenameArea(ShouldValidate, 36);
                    if (MoveVisitedLocality>0)
                    {
                        TwilioCallList.Reshow(true, ShouldValidate, 38 + (int)(LastStart2 + TempCount + LastOccurrenceFlushList), false, MoveVisitedLocality, out DisplayLoadListId, out TabOutTabOut);
                        SpaRoom3.FirstFooter = DisplayLoadListId;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the encoded byte size of one string, 0 for null or empty. Strings over 255
        /// characters are reported as XlsErr.ErrHeaderFooterStringTooLong through
        /// ClientType.NewObjectId.
        /// </summary>
        private static int OnSuspending(string LastCheckpoint)
        {
            if (LastCheckpoint == null || LastCheckpoint.Length == 0) return 0;
            if (LastCheckpoint.Length > 255)
                ClientType.NewObjectId(XlsErr.ErrHeaderFooterStringTooLong, LastCheckpoint, 255);
            BinderNarc FillHelper = new BinderNarc(AuthFlow.ExtraEmpty, LastCheckpoint, null, false);
            return FillHelper.BeforeStart();
        }

        /// <summary>
        /// The record is needed only when something differs from the defaults: DiffEvenPages,
        /// DiffFirstPage or AlignMargins set, or ScaleWithDoc turned off.
        /// </summary>
        internal static bool GetPeopleAsync(FlexCel.Core.THeaderAndFooter TokenResponse) 
        {
            return TokenResponse.DiffEvenPages || TokenResponse.DiffFirstPage               || TokenResponse.AlignMargins ||
                  !TokenResponse.ScaleWithDoc        ;              
        }

        /// <summary>
        /// Gives the total record size, 0 when the record is not needed. The 42 fixed bytes are the
        /// 38 bytes before the strings, matching AreSame's offsets, plus the 4 that EnumFields
        /// subtracts before writing the length.
        /// </summary>
        internal static int SetCairoColor(FlexCel.Core.THeaderAndFooter Friends) 
        {
            if (!GetPeopleAsync(Friends)) return 0;
            return 42 + OnSuspending(Friends.EvenHeader) + OnSuspending(Friends.EvenFooter) + OnSuspending(Friends.FirstHeader) + OnSuspending(Friends.FirstFooter);
        }

        /// <summary>
        /// Returns the encoded bytes of one string and, through Decimal1, the length of
        /// FillHelper.BlobNotFound, which is written as that string's length field; null or empty
        /// gives an empty array and 0.
        /// </summary>
        private static byte[] FromRgbColor(string SqlFilter, out int Decimal1)
        {
            Decimal1 = 0;
            if (SqlFilter == null || SqlFilter.Length == 0) return System.Array.Empty<byte>();
            if (SqlFilter.Length > 255)
                ClientType.NewObjectId(XlsErr.ErrHeaderFooterStringTooLong, SqlFilter, 255);
            BinderNarc FillHelper = new BinderNarc(AuthFlow.ExtraEmpty, SqlFilter, null, false);
            Decimal1 = FillHelper.BlobNotFound.Length;
            var LogDebug = new byte[FillHelper.BeforeStart()];
            FillHelper.ReplyTryAgain(LogDebug, 0);
            return LogDebug;
        }

        /// <summary>
        /// Writes bytes in the order AreSame reads them: 2204 at offset 0, ten zero bytes up to
        /// offset 11, the GUID at 12 to 27, flags at 28, four lengths at 30 to 37, then the
        /// strings. Example with no strings: SetCairoColor gives 42, and the length passed to
        /// EvalNested is 38.
        /// </summary>
        internal static void EnumFields(SparkleRepo AgeSpecified, Guid EventBus, FlexCel.Core.THeaderAndFooter BaseAddTask) 
        {
            if (!GetPeopleAsync(BaseAddTask)) return;

            int FinishDate = SetCairoColor(BaseAddTask);
            if (FinishDate>0) FinishDate -= 4;
            AgeSpecified.EvalNested(2204, (ushort)FinishDate);
            AgeSpecified.UpdateTestPlan(2204);

            AgeSpecified.SetContent(new byte[10], 10);
            AgeSpecified.SetContent(EventBus.ToByteArray(), 16);

            // The flags are passed in AreSame's bit order: DiffEvenPages, DiffFirstPage,
            // ScaleWithDoc and AlignMargins for bits 0 to 3.
            int Lines = FlexCel.Core.BehaviorNode.GetJobDetail(new [] {BaseAddTask.DiffEvenPages, BaseAddTask.DiffFirstPage, BaseAddTask.ScaleWithDoc, BaseAddTask.AlignMargins});
            AgeSpecified.UpdateTestPlan((ushort)Lines);

            int DisplayAppend, DisplayAppendAndFlushList, LastWriteScriptError, AttachmentName;
            var AttachmentResponse = FromRgbColor(BaseAddTask.EvenHeader, out DisplayAppend);
            var LogSignature = FromRgbColor(BaseAddTask.EvenFooter, out DisplayAppendAndFlushList);
            var AttachProofContents = FromRgbColor(BaseAddTask.FirstHeader, out LastWriteScriptError);
            var CompileChapter = FromRgbColor(BaseAddTask.FirstFooter, out AttachmentName);

            // All four lengths precede any string, which is why every string is encoded before
            // anything past the flags is written.
            AgeSpecified.UpdateTestPlan((ushort)DisplayAppend);
            AgeSpecified.UpdateTestPlan((ushort)DisplayAppendAndFlushList);
            AgeSpecified.UpdateTestPlan((ushort)LastWriteScriptError);
            AgeSpecified.UpdateTestPlan((ushort)AttachmentName);

            AgeSpecified.SetContent(AttachmentResponse, AttachmentResponse.Length);
            AgeSpecified.SetContent(LogSignature, LogSignature.Length);
            AgeSpecified.SetContent(AttachProofContents, AttachProofContents.Length);
            AgeSpecified.SetContent(CompileChapter, CompileChapter.Length);
        }
    }

    internal abstract class Setting : PluginFinder
    {
        /// <summary>
        /// Writes a record with id TheImage holding one 8-byte double. A negative value writes
        /// nothing, and values above 49 are stored as 49.
        /// </summary>
        protected static void StartImmCoord(PanTool TheImage, SparkleRepo OptionValues, double ByteProperty)
        {
            if (ByteProperty < 0) return;
            if (ByteProperty>49) ByteProperty=49;

            OptionValues.EvalNested((ushort)TheImage, 8);
            OptionValues.SetContent(BitConverter.GetBytes(ByteProperty), 8);
        }

        /// <summary>
        /// Gives the size matching StartImmCoord: 0 when the value is negative and nothing is
        /// written, otherwise 12, the 8-byte double plus the same 4 extra bytes as in
        /// SetCairoColor.
        /// </summary>
        internal static int DoEvents(  double  SerializerType)
        {
            return SerializerType<0? 0 : 12;
        }
    }

    internal class BadJob2 : Setting
    {
        internal static void LoadScript(SparkleRepo CacheKey, double IsFirstPage)
        {
            StartImmCoord(PanTool.ReadOnlyS, CacheKey, IsFirstPage);
        }
    }
    internal class UntypedExpr : PluginFinder
    {
        /// <summary>
        /// Fixed size of what ReduceBigInt writes; unlike Setting, no value is skipped or clamped,
        /// so the size is always 12.
        /// </summary>
        internal static int CoalesceTest()
        {
            return 12;
        }

        internal static void ReduceBigInt(SparkleRepo TrimTo, double AddAnnotations)
        {
            TrimTo.EvalNested(16, 8);
            TrimTo.SetContent(BitConverter.GetBytes(AddAnnotations), 8);
        }
    }

    internal class Reporting : EncodeMethod
    {
        internal Reporting(int HasScopes, byte[] CurrentSize, TimeoutHandler InpcProperty) : base(HasScopes, CurrentSize, InpcProperty)
        {}
    }

    internal class EmitContext : ChildModel
    {
        /// <summary>
        /// Writes record 4097 with a 2-byte payload holding IsLcid truncated to 16 bits.
        /// </summary>
        internal static void GetAncestors(SparkleRepo DocumentHeight, int IsLcid) 
        {
            DocumentHeight.EvalNested(4097, 2);
            DocumentHeight.UpdateTestPlan((ushort)IsLcid);
        }
    }

    
    internal abstract class OpcodeCast : EncodeMethod
    {
        protected int TypeIdentity;
        [FlexCel.Core.Borrower]
        protected Attributable PluginsPath;

        internal OpcodeCast(int ValidationData, byte[] DownloadPath, Attributable ExpiredMessage, TimeoutHandler IsFire) : base(ValidationData, DownloadPath, IsFire)
        {
            PluginsPath = ExpiredMessage;
        }

        internal abstract bool AssertJObject();
        internal abstract ModelValidator ExistsById();
    }
}
