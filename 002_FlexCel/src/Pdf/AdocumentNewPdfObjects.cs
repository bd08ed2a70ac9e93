/*
 * Defines three kinds of PDF function object on top of ChunkedCons, each passing its own type
 * number (0, 2 or 3) and two double arrays to the base constructor. MetricsLevel holds sample
 * bytes with a size array and a bit count, FooEvent holds two double arrays and a single number,
 * and UpdateFinished holds child functions plus two more arrays. Each one orders itself by calling
 * the base comparison first and then comparing its own fields. Each hashes base and own fields
 * through RgbFixture.Uncache and writes its own dictionary entries in ValidateIndex.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class MetricsLevel : ChunkedCons
    {
        private readonly byte[] DbPathDescr;
        private readonly byte[] RemoteAddress;
        private readonly int Microsoft;
        private readonly int[] OrderIds;

        internal MetricsLevel(double[] ImportFromFile, double[] MojeIme, byte[] Evaluating, int WrappedProxy, int[] Reduce)
            : base(0, ImportFromFile, MojeIme)
        {
            DbPathDescr = Evaluating;
            // An alternate byte form of the data is built once here, and SetStrictMode later picks
            // between it and the original.
            RemoteAddress = ComponentDTO.GetTargetName(Evaluating);
            Microsoft = WrappedProxy;
            OrderIds = Reduce;
        }

        public override int CompareTo(object ControllerType)
        {
            int c = base.CompareTo(ControllerType);
            if (c != 0) return c;

            MetricsLevel ImgIm = ControllerType as MetricsLevel;

            // Ties are broken in this order: the data bytes, then the size array, then the bit
            // count.
            c = HttpResponse.AddChildUnsafe(DbPathDescr, ImgIm.DbPathDescr);
            if (c != 0) return c;

            c = HttpResponse.FindOrder(OrderIds, ImgIm.OrderIds);
            if (c != 0) return c;

            c = Microsoft.CompareTo(ImgIm.Microsoft);
            return c;
        }

        public override int GetHashCode()
        {
            // Neither the data bytes themselves nor the size array enter the hash, only the data
            // length. Objects that differ only there share a hash and are told apart by CompareTo.
            return RgbFixture.Uncache(new int[] {
                   Misuse.GetHashCode(), ChunkedCons.CreateStream(OrdinaryUser), ChunkedCons.CreateStream(Typearg), DbPathDescr.Length, Microsoft.GetHashCode()});

        }

        private byte[] SetStrictMode(bool IsPartialPart)
        {
            if (ReplaceAll(IsPartialPart)) return RemoteAddress;
            return DbPathDescr;
        }

        private bool ReplaceAll(bool Comments)
        {
            // The alternate is used only when the flag is set and it is more than 30 bytes
            // shorter. Example: 100 bytes of data with a 60-byte alternate gives 100 > 90, which
            // is true. With a 75-byte alternate, 100 > 105 is false, so the original is kept.
            return Comments && DbPathDescr.Length > RemoteAddress.Length + 30;
        }

        protected override void ValidateIndex(ComponentDTO ByteProperty, CatchClause ZipCode, bool DisplayTime)
        {
            // The length comes from the same choice that ResolveTypeId writes, so the declared
            // length matches the bytes written only if both calls get the same flag.
            ByteProperty.IntersectWith(TPdfToken.LengthName, SetStrictMode(DisplayTime).Length.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // This extra call is made only when the alternate form is in use.
            if (ReplaceAll(DisplayTime))
                ByteProperty.LineUp2();

            ByteProperty.IntersectWith(TPdfToken.SizeName, JsonSchemaNode.CreateEval(OrderIds, true));
            // Each sample uses the stored number of bits.
            ByteProperty.TryGetIndex(TPdfToken.BitsPerSampleName, Microsoft);

        }

        protected override void ResolveTypeId(ComponentDTO IsMetaData, CatchClause ActionMethod, bool Easting)
        {
            // The chosen bytes are written between InvokeCallback and AddBlockMap, and the three
            // calls keep this order.
            IsMetaData.InvokeCallback();
            IsMetaData.FindTreeNode(SetStrictMode(Easting));
            IsMetaData.AddBlockMap();
        }
    }

    internal class FooEvent : ChunkedCons
    {
        private readonly double[] NOrbitals;
        private readonly double[] MyThread;
        private readonly double BeginArray;
        internal FooEvent(double[] WarningAssert, double[] RightMost, double[] PendingInvite, double[] NoConflicts, double TokensList)
            : base(2, WarningAssert, RightMost)
        {
            NOrbitals = PendingInvite;
            MyThread = NoConflicts;
            BeginArray = TokensList;
        }

        public override int CompareTo(object DoubleValue)
        {
            int c = base.CompareTo(DoubleValue);
            if (c != 0) return c;

            FooEvent RG = DoubleValue as FooEvent;

            // Ties fall through to the first array, then the second, then the single number.
            c = HttpResponse.AsOctal(NOrbitals, RG.NOrbitals);
            if (c != 0) return c;

            c = HttpResponse.AsOctal(MyThread, RG.MyThread);
            if (c != 0) return c;

            c = BeginArray.CompareTo(RG.BeginArray);
            return c;
        }

        public override int GetHashCode()
        {
            return RgbFixture.Uncache(new int[] { 
                Misuse, ChunkedCons.CreateStream(OrdinaryUser), ChunkedCons.CreateStream(Typearg), ChunkedCons.CreateStream(NOrbitals), ChunkedCons.CreateStream(MyThread), BeginArray.GetHashCode()
            });
        }

        protected override void ValidateIndex(ComponentDTO CtorParams, CatchClause ProcessingLag, bool MyLookup)
        {
            CtorParams.IntersectWith(TPdfToken.C0Name, JsonSchemaNode.InstallService(NOrbitals, true));
            CtorParams.IntersectWith(TPdfToken.C1Name, JsonSchemaNode.InstallService(MyThread, true));
            CtorParams.IntersectWith(TPdfToken.NName, JsonSchemaNode.SetModuleProps(BeginArray));
        }
    }

    internal class UpdateFinished : ChunkedCons
    {
        private readonly ChunkedCons[] ChunkEndNumber;
        private readonly double[] PapePolicies;
        private readonly double[] DefaultTarget;

        internal UpdateFinished(double[] FieldType, double[] IndexLocals, ChunkedCons[] Generator, double[] Endtime, double[] SourceVersion)
            : base(3, FieldType, IndexLocals)
        {
            ChunkEndNumber = Generator;
            PapePolicies = Endtime;
            DefaultTarget = SourceVersion;
        }

        public override int CompareTo(object HasTypes)
        {
            int c = base.CompareTo(HasTypes);
            if (c != 0) return c;

            UpdateFinished RG = HasTypes as UpdateFinished;

            // Differing child counts decide the result first, so the loop below only runs when
            // both arrays have equal length and never indexes past either.
            c = ChunkEndNumber.Length.CompareTo(RG.ChunkEndNumber.Length);
            if (c != 0) return c;

            for (int i = 0; i < ChunkEndNumber.Length; i++)
            {
                c = ChunkEndNumber[i].CompareTo(RG.ChunkEndNumber[i]);
                if (c != 0) return c;
            }

            c = HttpResponse.AsOctal(PapePolicies, RG.PapePolicies);
            if (c != 0) return c;

            c = HttpResponse.AsOctal(DefaultTarget, RG.DefaultTarget);
            return c;
        }

        public override int GetHashCode()
        {
            // Children enter the hash only by their count, while their content is compared in
            // CompareTo.
            return RgbFixture.Uncache(new int[] { 
                Misuse, ChunkedCons.CreateStream(OrdinaryUser), ChunkedCons.CreateStream(Typearg), ChunkEndNumber.Length, ChunkedCons.CreateStream(PapePolicies), ChunkedCons.CreateStream(DefaultTarget)
            });
        }

        protected override void ValidateIndex(ComponentDTO Optimization, CatchClause KeyMaker, bool DataTokens)
        {
            // The child list is written wrapped in array open and close tokens. With no children,
            // only the two tokens appear.
            Optimization.IntersectWith(TPdfToken.FunctionsName, TGsubTable.IsVisible(TPdfToken.OpenArray) + FormatLines(Optimization, KeyMaker) + TGsubTable.IsVisible(TPdfToken.CloseArray));
            Optimization.IntersectWith(TPdfToken.BoundsName, JsonSchemaNode.InstallService(PapePolicies, true));
            Optimization.IntersectWith(TPdfToken.EncodeName, JsonSchemaNode.InstallService(DefaultTarget, true));
        }

        private string FormatLines(ComponentDTO HttpNotFound, CatchClause ListenPort)
        {
            // The capacity is an estimate of ten characters per child, and the builder grows if
            // more are needed.
            StringBuilder TermSize = new StringBuilder(ChunkEndNumber.Length * 10);
            foreach (ChunkedCons f in ChunkEndNumber)
            {
                // Each child gets GetNameByType with the same second argument before its Variant10
                // is read and appended. A space follows each child, so the list ends with a
                // trailing space.
                f.GetNameByType(ListenPort);

                TermSize.Append(GeneralDTO.GetKeyNames(f.Variant10));
                TermSize.Append(" ");
            }
            return TermSize.ToString();
        }
    }
}
