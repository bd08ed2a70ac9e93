/*
 * Reads and checks a fixed 76-byte header at the stream's current position, then maps sector
 * numbers to stream offsets for two helpers built on top of it. FlashProvider loads a table of
 * 4-byte entries from the sectors the header lists, and AssetReference caches one sector at a
 * time, reading and writing it with the same offset math. Both borrow a CsrfFixture, which must be
 * built first. Header setters change GlobalCounter in place, so LocateView writes the edited
 * header back out.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CsrfFixture
    {
        /// <summary>
        /// Set instead of throwing when KeystoreName allows a bad header; ExplicitTarget and
        /// RootNode then stay zero, so the offset math gives no real sector positions.
        /// </summary>
        internal bool CatchingUp;
        internal byte[] GlobalCounter;

        /// <summary>
        /// Sector data begins this many bytes after the header start; TestAndWithAll and
        /// AppendAction add it to every offset they compute.
        /// </summary>
        internal const int AbsoluteRadio = 512;
        internal const int SelectionEnd = 512 - 403;
        internal const int DirectCall = 512 - 76;

        internal const uint EventKind = 0xFFFFFFFE;
        internal const uint RelationalMask = 0xFFFFFFFC;
        internal const uint PendingError = 0xFFFFFFFD;
        internal const uint AssemblyNameID = 0xFFFFFFFF;

        private readonly byte[] CenterBefore = new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>
        /// Stream position where the header began, so sector offsets are relative to it rather than
        /// to the start of the stream.
        /// </summary>
        internal long InheritDemand;
        internal uint RootNode;

        /// <summary>
        /// Log2 of the sector size; after a successful read it is only 9 or 12, giving RootNode 512
        /// or 4096.
        /// </summary>
        internal int ExplicitTarget;

        internal uint TaskName;

        internal CsrfFixture(Stream BinaryValue, bool KeystoreName)
        {
            InheritDemand = BinaryValue.Position;
            GlobalCounter = new byte[76];
            // Fewer than 76 remaining bytes cannot hold the header. This and the two checks below
            // share one rule: with KeystoreName set, the object is returned half-built with
            // CatchingUp true, otherwise an IOException is thrown.
            if (BinaryValue.Length - InheritDemand < GlobalCounter.Length)
            {
                if (KeystoreName)
                {
                    CatchingUp = true;
                    return;
                }
                else
                    throw new IOException(XlsMessages.GetString(XlsErr.ErrFileIsNotXLS));
            }

            Sh.Read(BinaryValue, GlobalCounter, 0, GlobalCounter.Length);
            // The first eight header bytes must match CenterBefore exactly.
            if (!CreateSettings(GlobalCounter, CenterBefore, CenterBefore.Length))
            {
                if (KeystoreName)
                {
                    CatchingUp = true;
                    return;
                }
                else
                    throw new IOException(XlsMessages.GetString(XlsErr.ErrFileIsNotXLS));
            }

            ExplicitTarget = this.Projects;
            if (ExplicitTarget != 9 && ExplicitTarget != 12)
            {
                if (KeystoreName)
                {
                    CatchingUp = true;
                    return;
                }
                else
                    throw new IOException(XlsMessages.GetString(XlsErr.ErrFileIsNotXLS));
            }

            RootNode = 1u << (ExplicitTarget);
            // Copied once from header offset 56, which has no setter.
            TaskName = ShowEmailIndex;
        }

        /// <summary>
        /// Writes the 76 header bytes as they stand now, including changes made through the setters
        /// below.
        /// </summary>
        internal void LocateView(Stream Standalone)
        {
            Sh.Write(Standalone, GlobalCounter, 0, GlobalCounter.Length);
        }

        /// <summary>
        /// Compares the first BirthdayDT bytes of both arrays, so both must be at least that long.
        /// </summary>
        private static bool CreateSettings(byte[] IpAddress, byte[] Quoting, int BirthdayDT)
        {
            for (int i = 0; i < BirthdayDT; i++)
            {
                if (IpAddress[i] != Quoting[i])
                    return false;
            }
            return true;
        }

        internal int TryCacheChunk()
        {
            // For shift 9 this gives 7, that is 128 entries per sector.
            return ExplicitTarget - 2; //4 byte entries..
        }

        internal long TestAndWithAll(long ErrorPrinter)
        {
            // Offset of sector ErrorPrinter: shift 9, sector 3 and a header at position 100 give
            // 3*512 + 512 + 100 = 2148.
            return (ErrorPrinter << ExplicitTarget) + AbsoluteRadio + InheritDemand;
        }

        internal long AppendAction(long ShowTabs, long Megaphone)
        {
            // Same sector-to-offset math, but with a caller-supplied base Megaphone instead of the
            // recorded header position.
            return (ShowTabs << ExplicitTarget) + AbsoluteRadio + Megaphone;
        }

        /// <summary>
        /// Shift read from header offset 30; Products reads a second shift at offset 32, and
        /// FileSuffix turns it into a size the same way RootNode does.
        /// </summary>
        private int Projects { get { return MergeResult.RunAndWait(GlobalCounter, 30); } }
        private uint RightOperand { get { return 1u << this.Projects; } }

        internal int Products { get { return MergeResult.RunAndWait(GlobalCounter, 32); } }
        internal uint FileSuffix { get { return 1u << this.Products; } }

        /// <summary>
        /// Each property reads or writes a 32-bit value at a fixed header offset directly in
        /// GlobalCounter.
        /// </summary>
        internal uint CurrentExtents { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 40); } set { MergeResult.DeleteStream(GlobalCounter, 40, value); } }
        internal uint IsArbiterOnly { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 44); } set { MergeResult.DeleteStream(GlobalCounter, 44, value); } }
        internal uint AssertUser { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 48); } set { MergeResult.DeleteStream(GlobalCounter, 48, value); } }
        internal uint ShowEmailIndex { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 56); } }
        internal uint AllowsAmount { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 60); } set { MergeResult.DeleteStream(GlobalCounter, 60, value); } }
        internal uint PreviewLink { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 64); } set { MergeResult.DeleteStream(GlobalCounter, 64, value); } }
        internal uint ReverseOrder { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 68); } set { MergeResult.DeleteStream(GlobalCounter, 68, value); } }
        internal uint IsNegative { get { return (uint)MergeResult.FindValueIndex(GlobalCounter, 72); } set { MergeResult.DeleteStream(GlobalCounter, 72, value); } }
    }

    /// <summary>
    /// Table of 32-bit entries loaded from the sectors the header lists; values are read by index
    /// with GetSetting3 or followed as a chain with TestHsl.
    /// </summary>
    internal class FlashProvider : Artist
    {
        [Borrower]
        private CsrfFixture NullRoleId;
        /// <summary>
        /// Indices taken from OrderDtoString after loading; GetSetting3 refuses to return entries
        /// at these positions.
        /// </summary>
        private HashSet<int> RequireSuccess;

        private FlashProvider()
        {
        }

        internal static FlashProvider ResetsDefaults(CsrfFixture NavigateToData, Stream MatcherNames, SpecialInput ShortName)
        {
            FlashProvider r = new FlashProvider();
            r.NullRoleId = NavigateToData;

            // Room for PreviewLink full sectors of 4-byte entries plus 16 spare: PreviewLink 2
            // with shift 9 gives 2*128 + 16 = 272.
            int Capacity = (int)(NavigateToData.PreviewLink << (NavigateToData.ExplicitTarget - 2)) + 16;
            OrderDtoString IsLaunchedByCOM = new OrderDtoString(Capacity, null);
            r.Capacity = Capacity;
            // With no stream, the table stays empty but keeps this capacity.
            if (MatcherNames != null)
            {

                byte[] data = new byte[NavigateToData.RootNode];

                // The first sector number comes from header offset 60 and each following one from
                // ShortName.HandleAwait; exactly PreviewLink sectors are read.
                long offset = NavigateToData.AllowsAmount;
                for (uint i = 0; i < NavigateToData.PreviewLink; i++)
                {
                    // Reaching EventKind before PreviewLink sectors have been read means the chain
                    // is shorter than the header states, so the file is rejected.
                    if (offset == CsrfFixture.EventKind)
                        throw new System.IO.IOException(XlsMessages.GetString(XlsErr.ErrExcelInvalid));

                    MatcherNames.Seek(NavigateToData.TestAndWithAll(offset), SeekOrigin.Begin);
                    Sh.Read(MatcherNames, data, 0, data.Length);
                    r.CreateAnswer(data, IsLaunchedByCOM);
                    offset = ShortName.HandleAwait(offset);
                }
            }

            r.RequireSuccess = IsLaunchedByCOM.GetShowCmd();
            return r;
        }

        internal long GetSetting3(long Protected)
        {
            // Indices found in RequireSuccess raise ErrExcelInvalid instead of being returned.
            if (RequireSuccess != null && RequireSuccess.Contains((int)Protected))
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            return this[(int)Protected];
        }

        internal long TestHsl(long DeviceId, long Keyboard)
        {
            long r = DeviceId;
            // Follows the chain Keyboard times, treating each entry as the index of the next one;
            // Keyboard 0 returns DeviceId unchanged.
            for (int i = 0; i < Keyboard; i++)
            {
                r = this[(int)r];
            }

            return r;
        }

        private void CreateAnswer(byte[] Website, OrderDtoString WriteState)
        {
            // Splits one sector into RootNode/4 values (128 for 512 bytes), appending each one and
            // passing it with the new Count to WriteState.
            for (int i = 0; i < NullRoleId.RootNode; i += 4)
            {
                uint val = (uint)MergeResult.FindValueIndex(Website, i);
                Add(val);
                WriteState.LoadSession(val, Count);
            }
        }
    }

    /// <summary>
    /// Holds one sector of the stream in ActualSmtpHost; VoidResult is its sector number (-1 for
    /// none) and CurrentSearch marks it as changed but not yet written.
    /// </summary>
    internal class AssetReference
    {
        readonly byte[] ActualSmtpHost;

        bool CurrentSearch;

        [Borrower]
        readonly CsrfFixture GenericTask;
        [Borrower]
        readonly Stream InlineType;

        long VoidResult = -1;
        internal long SimpleValue { get { return VoidResult; } }

        internal AssetReference(CsrfFixture DeleteAllTasks, Stream MyLookup)
        {
            GenericTask = DeleteAllTasks;
            InlineType = MyLookup;

            ActualSmtpHost = new byte[GenericTask.RootNode];
            CurrentSearch = false;
            VoidResult = -1;
        }

        internal void ClearRules(long Political)
        {
            // A changed sector is written back first, even when the same sector is requested
            // again.
            if (CurrentSearch)
                TestRange();

            if (Political == VoidResult)
                return;

            InlineType.Seek(GenericTask.TestAndWithAll(Political), SeekOrigin.Begin);
            // Cleared during the read so that a failed read does not leave the buffer labelled
            // with the new sector.
            VoidResult = -1;
            Sh.Read(InlineType, ActualSmtpHost, 0, ActualSmtpHost.Length);
            VoidResult = Political;
        }

        internal void TestRange()
        {
            if (CurrentSearch)
            {
                InlineType.Seek(GenericTask.TestAndWithAll(VoidResult), SeekOrigin.Begin);
                Sh.Write(InlineType, ActualSmtpHost, 0, ActualSmtpHost.Length);
                CurrentSearch = false;
            }
        }

        /// <summary>
        /// Copies up to ValueIndex bytes from buffer position BaseText, clipped at IconForeground,
        /// and returns the count in DefaultCreator: BaseText 500, IconForeground 512 and ValueIndex
        /// 100 give 12. A null BagType only computes the count.
        /// </summary>
        internal void BuildPartial(byte[] BagType, long StartTimeOfDay, ref long DefaultCreator, long BaseText, long ValueIndex, long IconForeground)
        {
            if (ValueIndex > IconForeground - BaseText)
                DefaultCreator = IconForeground - BaseText;
            else
                DefaultCreator = ValueIndex;

            if (BagType != null)
                Array.Copy(ActualSmtpHost, (int)BaseText, BagType, (int)StartTimeOfDay, (int)DefaultCreator);
        }

        internal void ExecuteUndo(long NumericValue, byte[] PaddingLeft, int Verifier)
        {
            // Data that would run past the sector end is dropped without error, and the buffer
            // stays unchanged and unmarked.
            if (NumericValue + PaddingLeft.Length > ActualSmtpHost.Length) return;

            Array.Copy(PaddingLeft, 0, ActualSmtpHost, (int)NumericValue, PaddingLeft.Length);
            CurrentSearch = true;
        }
    }
}
