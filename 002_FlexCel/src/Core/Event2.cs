/*
 * Holds a Connection value for a token and supplies static helpers that wrap integer indices into
 * fixed ranges, either unsigned (0 to a maximum) or signed (centred on zero), plus a bounds check
 * for a sheet, row and column triple. SetRole picks the maximum from an AttachedEvent, and the
 * wrap helpers that take an AttachedEvent get it there. Subclasses supply ExceptWith, which
 * OnSending calls when a shifted index leaves its range; DefineMethod and AssertMany add an offset
 * unless their flag is set.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal abstract class Event2 : Client3
    {
        /// <summary>
        /// The Connection this token reports through AverageColor; ConditionalOr overwrites it in
        /// place and RegisterPing compares it.
        /// </summary>
        protected Connection RecoverField;

        #region Abstract Methods
        internal abstract void ExceptWith();
        #endregion

        internal Event2(int TextBackground, Connection Tracking)
            :base(TextBackground)
        {
            RecoverField = Tracking;
        }


        /// <summary>
        /// Largest index for the given kind: 16383 for IsRunningDebug, 65535 for GlobalMsgId and
        /// FlxConsts.Max_Rows otherwise; the wrap helpers step by this value plus one.
        /// </summary>
        internal static int SetRole(AttachedEvent Brightness)
        {
            switch (Brightness)
            {
                case AttachedEvent.IsRunningDebug:
                    return 16383;
                case AttachedEvent.GlobalMsgId:
                    return 65535;
                default:
                    return FlxConsts.Max_Rows;
            }
        }

        /// <summary>
        /// Wraps ItemType into 0..dim in steps of dim + 1; with dim 65535, -1 becomes 65535 and
        /// 65536 becomes 0. A value several cycles away takes several passes of the loop.
        /// </summary>
        internal static int DownloadItem(int ItemType, AttachedEvent ShouldReset)
        {
            int dim = SetRole(ShouldReset);

            while (ItemType < 0) ItemType += dim + 1;
            while (ItemType > dim) ItemType -= (dim + 1);

            return ItemType;
        }

        /// <summary>
        /// With DefaultSize set the value is returned as it is; otherwise it is wrapped into
        /// -half..half-1. With dim 16383, half is 8192, so 8192 becomes -8192 and -8193 becomes
        /// 8191.
        /// </summary>
        internal static int GetMean(int ConcreteType, bool DefaultSize, AttachedEvent ModuleName)
        {
            if (DefaultSize) return ConcreteType;

            int dim = SetRole(ModuleName);
            int half = (dim + 1) / 2;

            int start = -half;
            int end = half - 1;

            while (ConcreteType < start) ConcreteType += (dim + 1);
            while (ConcreteType > end) ConcreteType -= (dim + 1);

            return ConcreteType;
        }

        /// <summary>
        /// Unsigned wrap like DownloadItem, but the maximum is FlxConsts.Max_Columns for MainClass
        /// and 255 for any other kind; with 255, 256 becomes 0 and -1 becomes 255.
        /// </summary>
        internal static int TestIncDouble(int HasExited, AttachedEvent Member6)
        {
            int dim = Member6 == AttachedEvent.MainClass ? FlxConsts.Max_Columns:  255;

            while (HasExited < 0) HasExited += dim + 1;
            while (HasExited > dim) HasExited -= (dim + 1);

            return HasExited;
        }

        /// <summary>
        /// Signed counterpart of TestIncDouble, skipped when NodeProvider is set; with dim 255 the
        /// range is -128..127, so 200 becomes -56.
        /// </summary>
        internal static int AbortCopyAsync(int NumberMoved, bool NodeProvider, AttachedEvent IsUnpausing)
        {
            if (NodeProvider) return NumberMoved;

            int dim = IsUnpausing == AttachedEvent.MainClass ? FlxConsts.Max_Columns : 255;
            int half = (dim + 1) / 2;

            int start = -half;
            int end = half - 1;

            while (NumberMoved < start) NumberMoved += (dim + 1);
            while (NumberMoved > end) NumberMoved -= (dim + 1);

            return NumberMoved;
        }

        /// <summary>
        /// Signed wrap with the maximum passed in directly: IsUserDefined 255 gives -128..127, and
        /// 130 becomes -126.
        /// </summary>
        internal static int SetSerializer(int Location, int IsUserDefined)
        {
            int half = (IsUserDefined + 1) / 2;

            int start = -half;
            int end = half - 1;

            while (Location < start) Location += (IsUserDefined + 1);
            while (Location > end) Location -= (IsUserDefined + 1);

            return Location;
        }

        /// <summary>
        /// Accepts a sheet number from 1 to the source file's SheetCount, a row from 0 to Max_Rows
        /// and a column from 0 to Max_Columns, all bounds inclusive; anything else yields false.
        /// </summary>
        internal static bool GetMembers(CaseLabel Contents, int LoggingRules, int CairoColor, int Mutator)
        {
            if (LoggingRules < 1 || LoggingRules > Contents.SourceFile.SheetCount) return false;
            if (CairoColor < 0 || CairoColor > FlxConsts.Max_Rows || Mutator < 0 || Mutator > FlxConsts.Max_Columns) return false;
            return true;
        }

        #region Override
        internal override Connection AverageColor
        {
            get
            {
                return RecoverField;
            }
        }

        /// <summary>
        /// Changes this instance rather than a copy, so every holder of the token sees the new
        /// Connection.
        /// </summary>
        internal override Client3 ConditionalOr(Connection CodeValue2, HttpEncoder MaxPageSize)
        {
            RecoverField = CodeValue2;
            return this;
        }

        internal bool SimpleType()
        {
            // The stored Connection is first mapped through Client3.IncludeTypes, and the result
            // must be one of the four listed values.
            Connection suggestedType = Client3.IncludeTypes(RecoverField);
            return (suggestedType == Connection.PipeLocal || suggestedType == Connection.DbghdrSize || suggestedType == Connection.SubMissing || suggestedType == Connection.ExitProcess);
        }


        /// <summary>
        /// Two tokens match only when the base comparison holds, the other is also an Event2 and
        /// both carry the same Connection.
        /// </summary>
        internal override bool RegisterPing(Client3 TypeOfToken)
        {
            if (!base.RegisterPing(TypeOfToken)) return false;
            Event2 dc = TypeOfToken as Event2;
            if (dc == null) return false;

            if (dc.RecoverField != RecoverField) return false;
            return true;
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Adds the offset ReduceFunction unless SimpleVersion is set: 10 with offset 5 gives 15,
        /// or 10 when set. The base ignores the second and fourth arguments, which overrides
        /// receive.
        /// </summary>
        internal virtual int DefineMethod(int Successors, bool ResultString, bool SimpleVersion, int TitleCaps, int ReduceFunction)
        {
            if (!SimpleVersion) return Successors + ReduceFunction;

            return Successors;
        }

        internal virtual int AssertMany(int IsActive, bool AcceptTypes, bool TestMethod, int ExpectedType, int Trashcan)
        {
            if (!TestMethod) return IsActive + Trashcan;
            return IsActive;
        }

        internal int EvenMinuteDate(int InLock, bool ItemsInflight, bool DelayStatus, CaseLabel XriResolver)
        {
            return DefineMethod(InLock, ItemsInflight, DelayStatus, XriResolver.DLeftToRight, XriResolver.GssymStream);
        }

        internal int TestToBson(int SaveAll, bool OpenFileImpl, bool RequiredArity, CaseLabel InvalidScheme)
        {
            return AssertMany(SaveAll, OpenFileImpl, RequiredArity, InvalidScheme.EmptyTypes, InvalidScheme.IsAbstract);
        }
        #endregion

        internal virtual bool SkipReason
        {
            get { return false; }
        }

        /// <summary>
        /// Reports ErrInternal through FlxMessages.ThrowException for kinds that don't override
        /// this; null is returned only if that call comes back.
        /// </summary>
        internal virtual Event2 DeclineEvent(int AllDay, int SocketTimeout, AttachedEvent ProxyType)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return null;
        }

        internal virtual void GetOuterLeft(int Weights, int PrimaryAddress, AttachedEvent Int64Property)
        {
        }

        #region Operations
        /// <summary>
        /// Shifts DefaultIntent by IsAttached in long arithmetic so the sum can't overflow before
        /// the check. With IsolationLevel set and a negative shift, a value among the -IsAttached
        /// positions starting at IsOnce calls ExceptWith: with IsOnce 10 and IsAttached -3, values
        /// 10 to 12 do, while 15 becomes 12. A result below 0 or above DefaultPoint also calls
        /// ExceptWith, and in both cases DefaultIntent keeps its old value.
        /// </summary>
        internal void OnSending(ref int DefaultIntent, int IsOnce, int IsAttached, int DefaultPoint, bool IsolationLevel)
        {
            long val = DefaultIntent;
            if (IsolationLevel && IsAttached < 0 && IsOnce >= 0 && val >= IsOnce && val < IsOnce - IsAttached)
            {
                ExceptWith();
                return;
            }

            val += IsAttached;
            if (val < 0 || val > DefaultPoint) { ExceptWith(); return;}

            DefaultIntent = (int)val;
        }

        #endregion
    }
}
