/*
 * Models PDF functions that map a gradient parameter to color components, with a sampled variant
 * (FunctionType 0) and an exponential interpolation variant (FunctionType 2). The base class holds
 * the function type, Domain, Range and a lazily assigned object number. It compares and hashes
 * these so equal functions can be found in a sorted list and written once. FindOperator writes a
 * function object: it assigns the number, writes FunctionType, Domain and Range, and lets the
 * subclass add entries through CreateMap. It then closes the dictionary and calls PostUser, which
 * the sampled variant uses for its sample bytes.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class PushNegation : IComparable
    {
        /// <summary>
        /// PDF FunctionType number; FindOperator writes it and CompareTo compares it first.
        /// </summary>
        protected readonly int NewBodyPos; //TPdfFunctionType
        /// <summary>
        /// Object number; 0 means not yet assigned, see OnCompletion.
        /// </summary>
        public int GitHubBaseUri;
        /// <summary>
        /// Domain and Range arrays. Either may be null, in which case FindOperator omits that
        /// entry.
        /// </summary>
        protected double[] ParameterTypes;
        protected double[] NotFoundValue;


        protected PushNegation(int FontHeight, double[] DECREASING, double[] ParsedOperator)
        {

            NewBodyPos = FontHeight;
            ParameterTypes = DECREASING;
            NotFoundValue = ParsedOperator;
        }



        /// <summary>
        /// Orders by function type, then Domain, then Range; anything that is not a PushNegation
        /// sorts as 1. Subclasses extend this and Equals relies on it, so GetHashCode must stay
        /// consistent with any change here.
        /// </summary>
        public virtual int CompareTo(object CallbackHash)
        {
            PushNegation cp = CallbackHash as PushNegation;
            if (cp == null) return 1;

            int result = NewBodyPos.CompareTo(cp.NewBodyPos);
            if (result != 0) return result;

            result = CloneStampTool.GetHostAddress(ParameterTypes, cp.ParameterTypes);
            if (result != 0) return result;

            result = CloneStampTool.GetHostAddress(NotFoundValue, cp.NotFoundValue);
            return result != 0 ? result : 0;
        }

        public override bool Equals(object RevertToSelf)
        {
            return CompareTo(RevertToSelf) == 0;
        }

        /// <summary>
        /// Hashes an array by seeding with its length and folding each element in as hash * 31 +
        /// element hash, wrapping on overflow; null hashes to 0. For [0, 1], seed 2 becomes 2 * 31
        /// + hash(0.0), which is then multiplied by 31 and added to hash(1.0).
        /// </summary>
        protected static int ProcessError(double[] ReferenceCount)
        {
            if (ReferenceCount == null) return 0;
            int Result = ReferenceCount.Length;
            foreach (double d in ReferenceCount) Result = unchecked(Result * 31 + d.GetHashCode());
            return Result;
        }

        public override int GetHashCode()
        {
            int[] i = new int[] { NewBodyPos.GetHashCode(), ProcessError(ParameterTypes), 
                ProcessError(NotFoundValue)};

            return i.ToInputAsync();
        }

        /// <summary>
        /// The order is fixed: number, object start, dictionary entries, subclass entries,
        /// dictionary close, PostUser, then UndoLast. Anything PostUser writes therefore comes
        /// after the closed dictionary.
        /// </summary>
        public void FindOperator(MD5Wrapper LineId, NilExpr LastYYValue, bool ResourceHash)
        {
            OnCompletion(LastYYValue);
            LastYYValue.AddKeyword(LineId, GitHubBaseUri);
            LineId.TryGetByFirst();

            LineId.ReadInternal(TPdfToken.FunctionTypeName, NewBodyPos);

            if (ParameterTypes != null)
            {
                LineId.AsInLastLine(TPdfToken.DomainName, ParameterTypes.WithPriority(true));
            }

            if (NotFoundValue != null)
            {
                LineId.AsInLastLine(TPdfToken.RangeName, NotFoundValue.WithPriority(true));
            }

            CreateMap(LineId, LastYYValue, ResourceHash);
            LineId.RollbackTo();
            PostUser(LineId, LastYYValue, ResourceHash);

            LineId.UndoLast();
        }

        protected virtual void PostUser(MD5Wrapper LabelText, NilExpr IntProperty3, bool IsInt32)
        {
        }


        protected abstract void CreateMap(MD5Wrapper Metrics, NilExpr CalendarName, bool Implementation);

        /// <summary>
        /// Assigns an object number once and keeps it on later calls, so every reference to a
        /// shared function points to the same object.
        /// </summary>
        internal void OnCompletion(NilExpr SpaRoom7)
        {
            if (GitHubBaseUri == 0) GitHubBaseUri = SpaRoom7.ToHtmlString();
        }
    }

    /// <summary>
    /// Sampled function (FunctionType 0). It keeps the raw sample bytes alongside an alternate form
    /// from MD5Wrapper.WithinCircle, and the choice between them is made at write time.
    /// </summary>
    internal class EsDriveInfo : PushNegation
    {
        private readonly byte[] DataStrategy;
        private readonly byte[] Inherits;
        private readonly int Canvas;
        private readonly int[] JobExecDates;

        internal EsDriveInfo(double[] CurrentTab, double[] ADouble, byte[] IsEmptyChanged, int LineTotal, int[] SourceContext) :
base(0, CurrentTab, ADouble)
        {
            DataStrategy = IsEmptyChanged;
            Inherits = MD5Wrapper.WithinCircle(IsEmptyChanged);
            Canvas = LineTotal;
            JobExecDates = SourceContext;
        }

        /// <summary>
        /// Reaching the cast means base.CompareTo found equal function types, so among the shown
        /// types the argument is also a sampled function. Sample bytes, sizes and bits per sample
        /// then decide.
        /// </summary>
        public override int CompareTo(object Deselect)
        {
            int result = base.CompareTo(Deselect);
            if (result != 0) return result;

            EsDriveInfo e = Deselect as EsDriveInfo;

            result = CloneStampTool.SourceType(DataStrategy, e.DataStrategy);
            if (result != 0) return result;

            result = CloneStampTool.HasInterfaces(JobExecDates, e.JobExecDates);
            if (result != 0) return result;

            result = Canvas.CompareTo(e.Canvas);
            return result;
        }

        /// <summary>
        /// Hashes only the sample count, not the bytes. Equal functions still hash alike because
        /// CompareTo requires equal bytes.
        /// </summary>
        public override int GetHashCode()
        {
            int[] i = new int[] { NewBodyPos.GetHashCode(), ProcessError(ParameterTypes), 
                ProcessError(NotFoundValue), DataStrategy.Length, Canvas.GetHashCode()
                };

            return i.ToInputAsync();
        }

        private byte[] ExecuteSync(bool OsVersion)
        {
            if (LoadFromYAML(OsVersion)) return Inherits;
            return DataStrategy;
        }

        /// <summary>
        /// The alternate bytes are used only when the flag is set and they save more than 30 bytes.
        /// With 100 raw bytes, 60 alternate bytes qualify (100 &gt; 90), but 75 do not (100 &gt;
        /// 105 fails).
        /// </summary>
        private bool LoadFromYAML(bool Emptyweight)
        {
            return Emptyweight && DataStrategy.Length > Inherits.Length + 30;
        }

        protected override void CreateMap(MD5Wrapper Bounds, NilExpr RootPath, bool ItemChanging)
        {
            // Length must come from the same ExecuteSync choice as the bytes PostUser writes, so
            // both calls receive the same flag.
            Bounds.AsInLastLine(TPdfToken.LengthName, ExecuteSync(ItemChanging).Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (LoadFromYAML(ItemChanging)) DestValue.AsStringValue(Bounds);

            // There is one sample count per input dimension, and BitsPerSample is the value the
            // function was built with.
            Bounds.AsInLastLine(TPdfToken.SizeName, JobExecDates.HandleJoins(true));
            Bounds.ReadInternal(TPdfToken.BitsPerSampleName, Canvas);
        }

        /// <summary>
        /// Writes the chosen bytes between DestValue.FuncForWrapper and DestValue.LogLevelTest,
        /// after the dictionary has been closed.
        /// </summary>
        protected override void PostUser(MD5Wrapper Geometries, NilExpr UriElements, bool TypeLoadHelper)
        {
            DestValue.FuncForWrapper(Geometries);
            Geometries.ConvertInvoke(ExecuteSync(TypeLoadHelper));

            DestValue.LogLevelTest(Geometries);
        }
    }

    /// <summary>
    /// Exponential interpolation function (FunctionType 2) from C0 to C1 with exponent N.
    /// ListItemFields passes N = 1 and leaves Range null.
    /// </summary>
    internal class TabGlyphRun : PushNegation
    {
        private readonly double[] Horizontal;
        private readonly double[] FinallyScope;
        private readonly double JoinInner;

        internal TabGlyphRun(double[] HasInput, double[] IsPartialOnly, double[] KeysAsStrings, double[] SkipPhrases, double DateTimeUtc) :
            base(2, HasInput, IsPartialOnly)
        {
            Horizontal = KeysAsStrings;
            FinallyScope = SkipPhrases;
            JoinInner = DateTimeUtc;
        }

        public override int CompareTo(object BsonType)
        {
            int result = base.CompareTo(BsonType);
            if (result != 0) return result;

            // As in EsDriveInfo, equal base types mean the argument is also of this type; C0, C1
            // and N then decide.
            TabGlyphRun e = BsonType as TabGlyphRun;

            result = CloneStampTool.GetHostAddress(Horizontal, e.Horizontal);
            if (result != 0) return result;

            result = CloneStampTool.GetHostAddress(FinallyScope, e.FinallyScope);
            if (result != 0) return result;

            result = JoinInner.CompareTo(e.JoinInner);
            return result;
        }

        public override int GetHashCode()
        {
            int[] i = new int[] { NewBodyPos, ProcessError(ParameterTypes), ProcessError(NotFoundValue), ProcessError(Horizontal), 
                ProcessError(FinallyScope), JoinInner.GetHashCode()
                };

            return i.ToInputAsync();
        }

        protected override void CreateMap(MD5Wrapper ImagePathName, NilExpr Component1, bool SpaFacial)
        {
            ImagePathName.AsInLastLine(TPdfToken.C0Name, Horizontal.WithPriority(true));
            ImagePathName.AsInLastLine(TPdfToken.C1Name, FinallyScope.WithPriority(true));
            ImagePathName.AsInLastLine(TPdfToken.NName, JoinInner.TestHours());
        }
    }
}
