/*
 * Models PDF function objects, compares them by content, and writes each one as a function
 * dictionary. The base class holds the FunctionType value, the Domain and Range arrays, and an
 * object number that is assigned lazily. It defines ordering, equality and hashing, and each
 * subclass extends these with its own fields. InTimeZone fixes the write order: the object number,
 * the shared entries, the subclass entries through GetRevert, the dictionary close, and then
 * GetLocals. SubBarr writes type 0 functions with byte sample data, and HostControl writes type 2
 * functions with C0, C1 and N.
 */
using System;



using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{

    internal abstract class SqliteDialect : IComparable
    {
        /// <summary>
        /// Written as the FunctionType entry. Subclasses pass 0 or 2.
        /// </summary>
        protected readonly int BehaviorId;
        /// <summary>
        /// Object number. Zero means not yet assigned, and CompleteNonRaw fills it in on the first
        /// write.
        /// </summary>
        public int SectionName;
        /// <summary>
        /// Written as Domain. When null, the entry is skipped.
        /// </summary>
        protected double[] ThisCall;
        /// <summary>
        /// Written as Range. When null, the entry is skipped.
        /// </summary>
        protected double[] DefaultGen;


        /// <summary>
        /// Writes the subclass's own dictionary entries, after Domain and Range and before the
        /// dictionary is closed.
        /// </summary>
        protected abstract void GetRevert(AsyncAction StreetName, Return Producttitle, bool PixelGrid);

        protected SqliteDialect(int Details, double[] FormatVersion, double[] FilterChain)
        {
            BehaviorId = Details;
            ThisCall = FormatVersion;
            DefaultGen = FilterChain;
        }

        /// <summary>
        /// Orders by BehaviorId first, then by the Domain arrays, then by the Range arrays. The
        /// first nonzero result decides. Null or non-SqliteDialect arguments sort after this
        /// object, so they never compare equal.
        /// </summary>
        public virtual int CompareTo(object RunningVersion)
        {
            SqliteDialect d = RunningVersion as SqliteDialect;

            if (d == null)
            {
                return 1;
            }

            int returnValue = BehaviorId.CompareTo(d.BehaviorId);
            if (returnValue != 0) { return returnValue; }
            returnValue = LATextReader.SaveChanges(this.ThisCall, d.ThisCall);
            if (returnValue != 0) { return returnValue; }
            returnValue = LATextReader.SaveChanges(this.DefaultGen, d.DefaultGen);
            if (returnValue != 0) { return returnValue; }

            return 0;
        }

        public override bool Equals(object Lexeme)
        {
            // Equality is the same as a zero CompareTo, so the subclass overrides, which add their
            // own fields, also decide equality.
            return CompareTo(Lexeme) == 0;
        }

        /// <summary>
        /// Hashes the array by content. Null gives 0. For {1.0} the result is 17*31 +
        /// 1.0.GetHashCode(). Overflow wraps in the default unchecked context.
        /// </summary>
        protected static int EnumTypeDefs(double[] RawValue)
        {
            if (RawValue == null)
            {
                return 0;
            }

            int result = 17;
            for (int i = 0; i < RawValue.Length; i++)
            {
                result = result * 31 + RawValue[i].GetHashCode();
            }
            return result;
        }

        public override int GetHashCode()
        {
            // Equal objects must hash alike for sharing; the arrays are hashed by content, so
            // equal contents in different arrays give the same hash.
            return HeightTreeNode.Exception2(BehaviorId.GetHashCode(), EnumTypeDefs(this.ThisCall), EnumTypeDefs(this.DefaultGen));
        }

        /// <summary>
        /// SectionName must be known before the object header is written, so CompleteNonRaw runs
        /// first. Subclass entries come after the shared entries, and GetLocals runs only after
        /// NestedGenerics has closed the dictionary.
        /// </summary>
        public void InTimeZone(AsyncAction StepRanges, Return Artist, bool DoubleValue)
        {
            CompleteNonRaw(Artist);
            FadeInFunction.Unprocessed(Artist, StepRanges, SectionName);

            DateAuto.GetUserState(StepRanges);
            DateAuto.Detect(StepRanges, TPdfToken.FunctionTypeName, BehaviorId);
            if (this.ThisCall != null)
            {
                DateAuto.Current(StepRanges, TPdfToken.DomainName, HmacAlgorithms.GetTypesString(this.ThisCall, true));
            }
            if (this.DefaultGen != null)
            {
                DateAuto.Current(StepRanges, TPdfToken.RangeName, HmacAlgorithms.GetTypesString(this.DefaultGen, true));
            }
            GetRevert(StepRanges, Artist, DoubleValue);
            DateAuto.NestedGenerics(StepRanges);
            GetLocals(StepRanges, Artist, DoubleValue);

            FadeInFunction.PutAsString(StepRanges);
        }

        /// <summary>
        /// Writes nothing by default. The base only needs this for subclasses that write data after
        /// the dictionary.
        /// </summary>
        protected virtual void GetLocals(AsyncAction TestValue, Return AllPlans, bool CustomerId)
        {
        }

        /// <summary>
        /// Once set, the number is kept, so a second write of the same object reuses it instead of
        /// calling TryGet again.
        /// </summary>
        internal void CompleteNonRaw(Return Iteration)
        {
            if (this.SectionName == 0)
            {
                this.SectionName = Iteration.TryGet();
            }
        }
    }

    internal class SubBarr : SqliteDialect
    {
        /// <summary>
        /// Raw sample bytes. These are also the bytes used for comparing and hashing.
        /// </summary>
        private readonly byte[] RequestPathKey;
        /// <summary>
        /// Derived from the raw bytes by AsyncAction.SetQuery. It is written only when StartAsync
        /// allows it.
        /// </summary>
        private readonly byte[] WasSelected;
        private readonly int FNaked;
        private readonly int[] TransPixel200;

        internal SubBarr(double[] SpaFacial, double[] SendQueueSize, byte[] ClientMode, int BTreeMatches, int[] IsCancel)
            : base(0, SpaFacial, SendQueueSize)
        {
            RequestPathKey = ClientMode;
            WasSelected = AsyncAction.SetQuery(ClientMode);
            FNaked = BTreeMatches;
            TransPixel200 = IsCancel;
        }

        public override int CompareTo(object IsByReference)
        {
            int result = base.CompareTo(IsByReference);
            if (result != 0) { return result; }

            // A zero from the base means the BehaviorId is the same. Among these classes that
            // means both are SubBarr, so x is not null here.
            SubBarr x = IsByReference as SubBarr;
            result = LATextReader.UpdateFoldings(this.RequestPathKey, x.RequestPathKey);
            if (result != 0) { return result; }

            // Size takes part in equality but not in GetHashCode. Objects that differ only in Size
            // share a hash, but they still compare unequal.
            result = LATextReader.Test3x0(this.TransPixel200, x.TransPixel200);
            if (result != 0) { return result; }

            result = this.FNaked.CompareTo(x.FNaked);
            return result;
        }

        public override int GetHashCode()
        {
            return HeightTreeNode.OnCommit(BehaviorId.GetHashCode(), SqliteDialect.EnumTypeDefs(this.ThisCall), SqliteDialect.EnumTypeDefs(this.DefaultGen), HashBytes(RequestPathKey), FNaked.GetHashCode());
        }

        /// <summary>
        /// Adds each byte as 0 to 255. For {1, 2}: 17*31+1 = 528, then 528*31+2 = 16370.
        /// </summary>
        private static int HashBytes(byte[] Data)
        {
            if (Data == null)
            {
                return 0;
            }

            int result = 17;
            for (int i = 0; i < Data.Length; i++)
            {
                result = result * 31 + Data[i];
            }
            return result;
        }

        private byte[] AddNewChunk(bool OptionalList)
        {
            return StartAsync(OptionalList) ? WasSelected : RequestPathKey;
        }

        /// <summary>
        /// The derived bytes are used only when the flag is set and they save more than 30 bytes.
        /// With 100 raw bytes, 60 derived bytes qualify because 100 &gt; 90, but 75 do not because
        /// 100 &gt; 105 is false.
        /// </summary>
        private bool StartAsync(bool WasSuccessful)
        {
            return WasSuccessful && this.RequestPathKey.Length > this.WasSelected.Length + 30;
        }

        protected override void GetRevert(AsyncAction ContextInfo, Return MaxSideLength, bool Browser)
        {
            // Length is computed from AddNewChunk with the same flag that GetLocals later uses, so
            // the written length matches the bytes written after the dictionary.
            DateAuto.Current(ContextInfo, TPdfToken.LengthName, AddNewChunk(Browser).Length.ToString(CultureInfo.InvariantCulture));
            // The extra entry is added only when the derived bytes are the ones written.
            if (StartAsync(Browser)) { ArrayComparer.OnTimerFired(ContextInfo); }
            DateAuto.Current(ContextInfo, TPdfToken.SizeName, HmacAlgorithms.MaskChanged(TransPixel200, true));
            // BitsPerSample is the value the function was built with.
            DateAuto.Detect(ContextInfo, TPdfToken.BitsPerSampleName, FNaked);
        }

        protected override void GetLocals(AsyncAction KeepConnection, Return RelativeUrl, bool IsEverAssigned)
        {
            // The sample bytes go between these two calls, after the dictionary has been closed.
            ArrayComparer.ReportMatch(KeepConnection);
            KeepConnection.GetMagnitude(AddNewChunk(IsEverAssigned));
            ArrayComparer.TestIsEmpty(KeepConnection);
        }
    }

    internal class HostControl : SqliteDialect
    {
        private readonly double[] SemErr;
        private readonly double[] NumRoundsLeft;
        private readonly double ChildModels;

        internal HostControl(double[] HasCookies, double[] SymbolFile, double[] FontSize, double[] Subtract, double ThirdItem)
            : base(2, HasCookies, SymbolFile)
        {
            this.SemErr = FontSize;
            this.NumRoundsLeft = Subtract;
            this.ChildModels = ThirdItem;
        }

        /// <summary>
        /// As in SubBarr, a zero from the base implies both objects are HostControl.
        /// double.CompareTo treats two NaN values of N as equal.
        /// </summary>
        public override int CompareTo(object AllHidden)
        {
            int result = base.CompareTo(AllHidden);
            if (result != 0) { return result; }

            HostControl x = AllHidden as HostControl;
            result = LATextReader.SaveChanges(this.SemErr, x.SemErr);
            if (result != 0) { return result; }

            result = LATextReader.SaveChanges(this.NumRoundsLeft, x.NumRoundsLeft);
            if (result != 0) { return result; }

            result = this.ChildModels.CompareTo(x.ChildModels);
            return result;
        }

        public override int GetHashCode()
        {
            // BehaviorId is passed directly, because an int's hash is its own value. All fields
            // compared in CompareTo also feed this hash.
            return HeightTreeNode.GetBackend(BehaviorId, SqliteDialect.EnumTypeDefs(this.ThisCall), SqliteDialect.EnumTypeDefs(this.DefaultGen), SqliteDialect.EnumTypeDefs(SemErr), SqliteDialect.EnumTypeDefs(NumRoundsLeft), ChildModels.GetHashCode());
        }

        /// <summary>
        /// C0 and C1 are written as arrays, and N as a single number.
        /// </summary>
        protected override void GetRevert(AsyncAction FindAppData, Return BottomFrames, bool BaseMarkTask)
        {
            DateAuto.Current(FindAppData, TPdfToken.C0Name, HmacAlgorithms.GetTypesString(this.SemErr, true));
            DateAuto.Current(FindAppData, TPdfToken.C1Name, HmacAlgorithms.GetTypesString(this.NumRoundsLeft, true));
            DateAuto.Current(FindAppData, TPdfToken.NName, HmacAlgorithms.OnScrollEvent(ChildModels));
        }
    }
}
