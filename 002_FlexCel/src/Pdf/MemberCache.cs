/*
 * Keeps one cross-reference entry per object number, starting at 1, and writes them either as a
 * text table (AppendMany) or as a binary stream object (GetFieldType). Numbers are reserved first
 * and hold -1 until GetPosition or GetFdgRules fills them; any entry still negative at write time
 * raises an internal error. Both writers record the output position where they begin, readable
 * through ReplicaSetName.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class MemberCache : SliceQualifier
    {
        /// <summary>
        /// Index i holds object number i + 1; object 0 is written separately by each writer.
        /// </summary>
        List<ArgbFunction> WhitespaceName = new List<ArgbFunction>();


        long LoggerCache;
        internal MemberCache() : base() { }
        //returns the new entry number.
        internal int CheckNotNull()
        {
            // With four entries this adds a fifth and returns 5.
            WhitespaceName.Add(new ArgbFunction(-1));
            return WhitespaceName.Count;
        }

        //returns the first entry number.
        internal int BeginClear(int DockItem)
        {
            // Reserves consecutive numbers: with four entries and DockItem 3 it adds 5, 6 and 7
            // and returns 5. Zero or a negative count adds nothing and returns -1.
            if (DockItem <= 0) return -1;

            int FirstEntry = WhitespaceName.Count;
            for (int i = 0; i < DockItem; i++)
            {
                WhitespaceName.Add(new ArgbFunction(-1));
            }
            return FirstEntry + 1;
        }

        internal void GetPosition(int BeforeMap, NodeWrapper IsRendering)
        {
            // BeforeMap is 1-based; the writer's current position becomes that object's offset.
            WhitespaceName[BeforeMap - 1] = new ArgbFunction(IsRendering.OnFirstWrite);
        }

        internal void GetFdgRules(int IssueDate, int CultureService, int Marker)
        {
            // Marker is cast to byte, so only its low byte is kept.
            WhitespaceName[IssueDate - 1] = new ArgbFunction(CultureService, (byte)Marker);
        }

        public long ReplicaSetName
        {
            get
            {
                return LoggerCache;
            }
        }

        public int NameSpecified
        {
            get
            {
                return WhitespaceName.Count;
            }
        }

        internal void AppendMany(NodeWrapper ContextType)
        {
            LoggerCache = ContextType.OnFirstWrite;
            string s = " 00000 n ";
            AXmlDocument.SafePeekString(ContextType, TPdfTokens.GetString(TPdfToken.XRef));
            // The size is Count + 1 because object 0's free entry, written next, comes first.
            AXmlDocument.SafePeekString(ContextType, "0 " + (WhitespaceName.Count + 1).ToString(CultureInfo.InvariantCulture));
            int Count = WhitespaceName.Count;
            AXmlDocument.SafePeekString(ContextType, "0000000000 65535 f ");

            for (int i = 0; i < Count; i++)
            {
                if (WhitespaceName[i].PostLiteral < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                // Offsets are padded to ten digits, so 1234 becomes 0000001234.
                AXmlDocument.SafePeekString(ContextType, WhitespaceName[i].PostLiteral.ToString("0000000000", CultureInfo.InvariantCulture) + s);
            }
        }

        internal void GetFieldType(NodeWrapper Subscriptions, bool IsSynchronized, int Basename, int PassedModules, string IsNLogPresent)
        {
            // The xref stream is itself an object, so it reserves its own number before writing.
            LoggerCache = Subscriptions.OnFirstWrite;
            int xFirstEntry = CheckNotNull();
            VBLexerMemento.TimeInsert(this, Subscriptions, xFirstEntry);

            NullableEnums.NoEndComment(Subscriptions);
            NullableEnums.Passes(Subscriptions, TPdfToken.TypeName, TPdfToken.XRefName);

            RareFields.PagedQuery(Subscriptions, this, 1, Basename, PassedModules, IsNLogPresent);

            int IndexSize = Calculate();
            // W is [1 IndexSize 1]: a type byte, IndexSize offset bytes and a trailing byte,
            // matching the rows ShortAndInt builds.
            NullableEnums.WriteRaw(Subscriptions, TPdfToken.WName, TPdfTokens.GetString(TPdfToken.OpenArray) + "1 " + IndexSize.ToString(CultureInfo.InvariantCulture) + " 1" + TPdfTokens.GetString(TPdfToken.CloseArray));
            byte[] b = ShortAndInt(IsSynchronized, IndexSize);
            // Length needs the final byte count, which is why the rows are built before the
            // dictionary is closed.
            NullableEnums.HeaderMotion(Subscriptions, TPdfToken.LengthName, b.Length);
            if (IsSynchronized) OutputCache.AsAttachment(Subscriptions);

            NullableEnums.EvalComplete(Subscriptions);
            OutputCache.SetMemberName(Subscriptions);

            // DoFlowAnalysis is off only for the raw write and is restored in finally, even if the
            // write throws.
            bool StoreOld = Subscriptions.DoFlowAnalysis;
            try
            {
                Subscriptions.DoFlowAnalysis = false;
                Subscriptions.ReadLine(b);
            }
            finally
            {
                Subscriptions.DoFlowAnalysis = StoreOld;
            }
            OutputCache.PostEvents(Subscriptions);
            VBLexerMemento.CreateNode(Subscriptions);

            RareFields.OnAgeChanged(Subscriptions, this);
        }

        /// <summary>
        /// Sizes the offset field from the last entry whose SecureToken is false, and returns 2
        /// when there is none.
        /// </summary>
        private int Calculate()
        {
            for (int i = WhitespaceName.Count - 1; i >= 0; i--)
            {
                if (!WhitespaceName[i].SecureToken) return SetSummary(WhitespaceName[i].PostLiteral);
            }
            return 2;
        }
        private int SetSummary(long AsBsonMaxKey)
        {

            // Comparisons are strict: 60000 needs 2 bytes, while 65535 and 70000 need 4.
            if (AsBsonMaxKey < ushort.MaxValue) return 2;
            if (AsBsonMaxKey < uint.MaxValue) return 4;
            return 8;
        }

        private byte[] ShortAndInt(bool PreField, int CompensationId)
        {
            if (PreField) return CreateFrom(CompensationId);
            return Reset1(CompensationId);
        }

        private byte[] Reset1(int Permanant)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The first row is object 0: Permanant + 2 zero bytes.
                for (int i = 0; i < Permanant + 2; i++)
                {
                    ms.WriteByte(0);
                }
                int Count = WhitespaceName.Count;

                for (int i = 0; i < Count; i++)
                {
                    if (WhitespaceName[i].PostLiteral < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                    // Each row is a type byte (2 for SecureToken entries, 1 otherwise), the
                    // offset, then IdParent.
                    if (WhitespaceName[i].SecureToken) ms.WriteByte(2); else ms.WriteByte(1);
                    ms.Write(DoAsGetAsync(WhitespaceName[i].PostLiteral, Permanant), 0, Permanant);
                    ms.WriteByte(WhitespaceName[i].IdParent);
                }

                return ms.ToArray();
            }
        }
        private byte[] CreateFrom(int SessionId)
        {
            byte[] b1 = new byte[1];
            byte[] b2 = new byte[1]; b2[0] = 1;
            byte[] b3 = new byte[1]; b3[0] = 2;

            using (BsonInt32 bs = new BsonInt32())
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bs.GetToken();

                    int Count = WhitespaceName.Count;

                    // Same rows as Reset1, but passed through bs into ms between GetToken and
                    // GetNameByType.
                    bs.IsDbReference(new byte[SessionId + 2], 0, ms);
                    for (int i = 0; i < Count; i++)
                    {
                        if (WhitespaceName[i].PostLiteral < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                        if (WhitespaceName[i].SecureToken) bs.IsNotDynamic(b3, 0, 1, ms);
                        else bs.IsNotDynamic(b2, 0, 1, ms);
                        bs.IsNotDynamic(DoAsGetAsync(WhitespaceName[i].PostLiteral, SessionId), 0, SessionId, ms);
                        b1[0] = WhitespaceName[i].IdParent;
                        bs.IsNotDynamic(b1, 0, 1, ms);
                    }

                    bs.GetNameByType(ms);
                    return ms.ToArray();
                }
            }
        }

        private byte[] DoAsGetAsync(long VisibilityMask, int EnableRunAs)
        {
            byte[] b = new byte[EnableRunAs];
            for (int i = 0; i < EnableRunAs; i++)
            {
                // Big-endian, keeping only the low EnableRunAs bytes: 70000 (0x11170) in four
                // bytes gives 00 01 11 70.
                b[EnableRunAs - i - 1] = (byte)(VisibilityMask >> (i * 8));
            }
            return b;
        }
    }
    #region BinaryXRefData
    /// <summary>
    /// Pairs a byte array with a string; HoistedReturn runs ClassWithGuid.BindSetIndex on the array
    /// on every read.
    /// </summary>
    internal struct PartitionKind
    {
        public readonly byte[] EsNeither;
        public readonly string InitialState;
        public PartitionKind(byte[] CausesDirty, string ThreadExecutor)
        {
            EsNeither = CausesDirty;
            InitialState = ThreadExecutor;
        }
        public byte[] HoistedReturn { get { return ClassWithGuid.BindSetIndex(EsNeither, true); } }
    }
    #endregion
}
