/*
 * Evaluates formula nodes to doubles: most TextAnalysis subclasses combine operand values read
 * through BodyRegion, TabSize and BackendError with arithmetic or trigonometry, while CastType and
 * Tracer compute a value without operands. Callers outside the hierarchy evaluate through
 * GetValues, which checks a nesting counter before calling the overridden AddUnwrapper. SQLite3,
 * SqlDbTypeEx and ClassCast read their angle operand in degrees times 60000 and convert it to
 * radians with VkKeyScan. AssemblyEx, BreakStatement and Stepper hold FileInput and TheLoadMethod
 * data with field-by-field equality, and their copy methods rebuild each field through ReadVersion
 * or ToColorBgra with one ComLogManager.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Base for evaluable nodes: subclasses supply AddUnwrapper for the value, AttackOnValue and
    /// Disable for the two text parts ScanTypes joins, and EvenMinuteDate to produce an instance
    /// for a given ComLogManager.
    /// </summary>
    internal abstract class TextAnalysis
    {
        protected TextAnalysis()
        {
        }
        protected abstract double AddUnwrapper(int GenderEnum, TDrawingRelativeRect IdleWaitTime, Guid LocalTime);

        public double GetValues(int StrokeText, TDrawingRelativeRect SeatTypeId, Guid OnlyFor)
        {
            // The int is a nesting counter: it is raised by one before AddUnwrapper runs, and
            // subclasses pass the raised value on to their operands, so once it passes 1024 the
            // node yields 0 instead of evaluating further. Example: GetValues(1024, ...) evaluates
            // with 1025, while GetValues(1025, ...) returns 0.
            if (StrokeText > 1024) return 0;
            return AddUnwrapper(StrokeText + 1, SeatTypeId, OnlyFor);
        }
        internal abstract string AttackOnValue();

        internal abstract string Disable();

        /// <summary>
        /// Joins the two text parts with one space even when either part is empty; CastType
        /// therefore yields a space before its string, and Tracer yields a lone space.
        /// </summary>
        internal string ScanTypes()
        {
            return AttackOnValue() + " " + Disable();
        }

        public abstract TextAnalysis EvenMinuteDate(ComLogManager CommitPosition);

        /// <summary>
        /// Radians to degrees times 60000: π/2 gives 90 × 60000 = 5,400,000.
        /// </summary>
        protected static double BuildFrom(double OptionFlags)
        {
           return OptionFlags * 180.0 / Math.PI * 60000;
        }

        /// <summary>
        /// Inverse of BuildFrom: 5,400,000 gives π/2, which is why the trigonometric nodes pass
        /// their angle operand through it before Math.Cos, Math.Sin or Math.Tan.
        /// </summary>
        protected static double VkKeyScan(double DesiredValue)
        {
           return DesiredValue / 180.0 * Math.PI / 60000;
        }

    }

    internal class SystemRoles : XmlBamlReader
    {
        protected override double AddUnwrapper(int ReduceFunction, TDrawingRelativeRect AttendeeCount, Guid LoginName)
        {
            // First operand times second, divided by third; operands 6, 4 and 3 give 8. A zero
            // third operand yields Infinity or NaN under double arithmetic rather than an
            // exception.
            return BodyRegion.AppendIndexer(ReduceFunction, AttendeeCount, LoginName) * TabSize.AppendIndexer(ReduceFunction, AttendeeCount, LoginName) /
                BackendError.AppendIndexer(ReduceFunction, AttendeeCount, LoginName);
        }

        internal override string AttackOnValue()
        {
            return "*/";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager ShowBaseTypes)
        {
            return CreateEventA(new SystemRoles(), ShowBaseTypes);
        }
    }

    internal class MethodExpr : FieldsDocument
    {
        protected override double AddUnwrapper(int LastCallToGo, TDrawingRelativeRect Children, Guid LockType)
        {
            // Reads only the first operand and returns its magnitude, so -2.5 gives 2.5.
            return Math.Abs(BodyRegion.AppendIndexer(LastCallToGo, Children, LockType));
        }

        internal override string AttackOnValue()
        {
            return "abs";
        }
        public override TextAnalysis EvenMinuteDate(ComLogManager ScanInterval)
        {
            return GetSqlDbType(new MethodExpr(), ScanInterval);
        }
    }


    internal class GacEntry : XmlBamlReader
    {
        protected override double AddUnwrapper(int TypeOfToken, TDrawingRelativeRect IsSingleLine, Guid SendCallbacks)
        {
            // Scales the first operand by the cosine of Math.Atan2(third, second), that is by
            // second / sqrt(second² + third²). Operands 10, 3 and 4 give 10 × 3/5 = 6. When second
            // and third are both 0, Atan2 returns 0 and the first operand comes back unchanged.
            return BodyRegion.AppendIndexer(TypeOfToken, IsSingleLine, SendCallbacks) * Math.Cos(Math.Atan2(BackendError.AppendIndexer(TypeOfToken, IsSingleLine, SendCallbacks), TabSize.AppendIndexer(TypeOfToken, IsSingleLine, SendCallbacks)));
        }
        
        internal override string AttackOnValue()
        {
            return "cat2";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager Subject)
        {
            return CreateEventA(new GacEntry(), Subject);
        }
    }

    internal class SQLite3 : InvalidFilter3
    {
        protected override double AddUnwrapper(int MaxVersion, TDrawingRelativeRect UseRegex, Guid DisabledMode)
        {
            // The second operand is an angle in degrees times 60000, turned into radians before
            // the cosine: first 10 and second 3,600,000 (60 degrees) give 10 × 0.5 = 5.
            return BodyRegion.AppendIndexer(MaxVersion, UseRegex, DisabledMode) * Math.Cos(VkKeyScan( TabSize.AppendIndexer(MaxVersion, UseRegex, DisabledMode)));
        }

        internal override string AttackOnValue()
        {
            return "cos";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager TestLogger)
        {
            return GetHandleType(new SQLite3(), TestLogger);
        }
    }

    internal class AtomicBoolean : InvalidFilter3
    {
        protected override double AddUnwrapper(int Selectors, TDrawingRelativeRect AutoDetect, Guid InXmlMode)
        {
            // Larger of the first two operands; Math.Max returns NaN when either operand is NaN.
            return Math.Max(BodyRegion.AppendIndexer(Selectors, AutoDetect, InXmlMode), TabSize.AppendIndexer(Selectors, AutoDetect, InXmlMode));
        }

        internal override string AttackOnValue()
        {
            return "max";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager Sensitive)
        {
            return GetHandleType(new AtomicBoolean(), Sensitive);
        }
    }

    internal class Product : InvalidFilter3
    {
        protected override double AddUnwrapper(int UseRegexText, TDrawingRelativeRect EventTimestamp, Guid EmptyTemplate)
        {
            // Smaller of the first two operands, with the same NaN behaviour as Math.Max.
            return Math.Min(BodyRegion.AppendIndexer(UseRegexText, EventTimestamp, EmptyTemplate), TabSize.AppendIndexer(UseRegexText, EventTimestamp, EmptyTemplate));
        }

        internal override string AttackOnValue()
        {
            return "min";
        }
        
        public override TextAnalysis EvenMinuteDate(ComLogManager LevelOrdinal)
        {
            return GetHandleType(new Product(), LevelOrdinal);
        }
    }

    internal class OperatorCast : XmlBamlReader
    {
        protected override double AddUnwrapper(int HasContent, TDrawingRelativeRect BindingMode, Guid IsPInvokeImpl)
        {
            // Length of the three-operand vector: operands 1, 2 and 2 give sqrt(1 + 4 + 4) = 3.
            // Squaring removes signs, so finite inputs never produce a negative result.
            return Math.Sqrt(Math.Pow(BodyRegion.AppendIndexer(HasContent, BindingMode, IsPInvokeImpl), 2) + Math.Pow(TabSize.AppendIndexer(HasContent, BindingMode, IsPInvokeImpl), 2) + Math.Pow(BackendError.AppendIndexer(HasContent, BindingMode, IsPInvokeImpl), 2));
        }

        internal override string AttackOnValue()
        {
            return "mod";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager IgnoredIfNull)
        {
            return CreateEventA(new OperatorCast(), IgnoredIfNull);
        }
    }

    internal class MouseDown : XmlBamlReader
    {
        protected override double AddUnwrapper(int IsObsolete, TDrawingRelativeRect SqlFilter, Guid IoTHubDeviceId)
        {
            // Sine counterpart of GacEntry: the first operand times third / sqrt(second² +
            // third²). Operands 10, 3 and 4 give 10 × 4/5 = 8. When second and third are both 0, a
            // finite first operand gives 0.
            return BodyRegion.AppendIndexer(IsObsolete, SqlFilter, IoTHubDeviceId) * Math.Sin(Math.Atan2(BackendError.AppendIndexer(IsObsolete, SqlFilter, IoTHubDeviceId), TabSize.AppendIndexer(IsObsolete, SqlFilter, IoTHubDeviceId)));
        }

        internal override string AttackOnValue()
        {
            return "sat2";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager SessionHandle)
        {
            return CreateEventA(new MouseDown(), SessionHandle);
        }
    }

    internal class SqlDbTypeEx : InvalidFilter3
    {
        protected override double AddUnwrapper(int TargetObject, TDrawingRelativeRect SpaPackage3, Guid Derived)
        {
            // Sine counterpart of SQLite3: first 10 and second 1,800,000 (30 degrees) give 10 ×
            // 0.5 = 5.
            return BodyRegion.AppendIndexer(TargetObject, SpaPackage3, Derived) * Math.Sin(VkKeyScan( TabSize.AppendIndexer(TargetObject, SpaPackage3, Derived)));
        }

        internal override string AttackOnValue()
        {
            return "sin";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager Outputs)
        {
            return GetHandleType(new SqlDbTypeEx(), Outputs);
        }
    }

    internal class ClassCast : InvalidFilter3
    {
        protected override double AddUnwrapper(int TestMode, TDrawingRelativeRect Cancel, Guid Template)
        {
            // Tangent of the converted angle: first 10 and second 2,700,000 (45 degrees) give
            // about 10. Near 5,400,000 (90 degrees) the tangent grows very large instead of
            // failing.
            return BodyRegion.AppendIndexer(TestMode, Cancel, Template) * Math.Tan(VkKeyScan( TabSize.AppendIndexer(TestMode, Cancel, Template)));
        }

        internal override string AttackOnValue()
        {
            return "tan";
        }

        public override TextAnalysis EvenMinuteDate(ComLogManager PromptText)
        {
            return GetHandleType(new ClassCast(), PromptText);
        }
    }

    /// <summary>
    /// Node carrying only a fixed string: it evaluates to 0 whatever the counter or rectangle, its
    /// text is the string with an empty first part, and equality and hashing use that string alone.
    /// </summary>
    internal class CastType : TextAnalysis
    {
        #region Private Fields
        readonly string CommandGet;
        #endregion
        
        #region "Ctor"
        
        internal CastType(string DirectlyToMe)
       {
           CommandGet = DirectlyToMe;
       }

        #endregion
        
        protected override double AddUnwrapper(int ConsumerSecret, TDrawingRelativeRect Tasklist, Guid RetrieveRowKey)
        {
            return 0;
        }

        internal override string AttackOnValue()
        {
            return "";
        }

        internal override string Disable()
        {
            return CommandGet;
        }

        #region " Equals & HashCode "

        public override bool Equals(Object ActiveArgument)
        {
            CastType o = ActiveArgument as CastType;
            if (o == null) return false;
            
            if (!object.Equals(this.CommandGet, o.CommandGet)) return false;
             
            return true;
        }

        public override int GetHashCode()
        {
            return AudienceScope.NDCTest1(CommandGet);
        }
        #endregion

        public override TextAnalysis EvenMinuteDate(ComLogManager DailyToken)
        {
            // The ComLogManager is not used; the new instance gets the same string.
            return new CastType(CommandGet);
        }
    }

    #region " AssemblyEx "

    /// <summary>
    /// Four optional FileInput slots with null-tolerant field-by-field equality; the hash takes the
    /// same four slots in the same order.
    /// </summary>
    internal class AssemblyEx
    {
        #region " Properties "

        internal FileInput InXmlTag;
        internal FileInput FrameFunc;
        internal FileInput AccessDenied;
        internal FileInput InlineType;

        #endregion

        public override bool Equals(Object MainModule)
        {
            AssemblyEx o = MainModule as AssemblyEx;
            if (o == null) return false;
            
            if (!object.Equals(InXmlTag, o.InXmlTag)) return false;
            if (!object.Equals(FrameFunc, o.FrameFunc)) return false;
            if (!object.Equals(AccessDenied, o.AccessDenied)) return false;
            if (!object.Equals(InlineType, o.InlineType)) return false;
            
            return true;
        }

        public override int GetHashCode()
        {
            return AudienceScope.NDCTest1(InXmlTag, FrameFunc, AccessDenied, InlineType);
        }
        public AssemblyEx AskUser(ComLogManager Comments)
        {
            // Each non-null slot is passed to ReadVersion with the same ComLogManager; null slots
            // stay null in the result.
            AssemblyEx Result = new AssemblyEx();

            if (InXmlTag != null) Result.InXmlTag = InXmlTag.ReadVersion(Comments);
            if (FrameFunc != null) Result.FrameFunc = FrameFunc.ReadVersion(Comments);
            if (AccessDenied != null) Result.AccessDenied = AccessDenied.ReadVersion(Comments);
            if (InlineType != null) Result.InlineType = InlineType.ReadVersion(Comments);

            return Result;
        }
    }


    /// <summary>
    /// Content equality by position and count; the hash is built from the items, so equal lists
    /// hash alike.
    /// </summary>
    internal class WhileStatement : List<Joiner>
    {
        #region " Equals & HashCode"

        public override bool Equals(Object Multiply)
        {
            WhileStatement a = Multiply as WhileStatement;
            if (a == null) return false;

            if (a.Count != Count) return false;

            for (int i = 0; i < Count; i++)
            {
                if (!object.Equals(a[i], this[i])) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-add wrap on overflow instead of throwing when the
            // assembly is built with overflow checking.
            unchecked
            {
                // Seeded with Count, so an empty list hashes to 0 and a list holding one null
                // hashes to 1 × 31 + 0 = 31; reordering items usually changes the hash.
                int Result = Count;
                for (int i = 0; i < Count; i++)
                {
                    Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
                }
                return Result;
            }
        }

        #endregion
    }

    /// <summary>
    /// Base for the items a WhileStatement holds: each item carries a TheLoadMethod pair, and
    /// subclasses implement BuildUp to rebuild themselves for a ComLogManager, as BreakStatement
    /// does.
    /// </summary>
    internal abstract class Joiner
    {
        #region "Properties"
        internal TheLoadMethod Unreserved;
        #endregion

        #region IHasSuggested Members

        internal abstract Joiner BuildUp(ComLogManager MachineName);

        #endregion
    }

    internal class BreakStatement : Joiner
    {
        #region "Properties"
        internal FileInput PrevSibling;
        internal FileInput ThePackage;
        internal FileInput Exclamation;
        internal FileInput IpDefault;
        internal FileInput IUnknown;
        internal FileInput FManaged;

        #endregion

        #region " Equals & HashCode"

        public override bool Equals(Object Append)
        {
            BreakStatement a = Append as BreakStatement;
            if (a == null) return false;

            // Unreserved is a struct, so object.Equals boxes it and reaches TheLoadMethod.Equals,
            // which compares both of its FileInput fields.
            if (!object.Equals(Unreserved, a.Unreserved)) return false;
            if (!object.Equals(PrevSibling, a.PrevSibling)) return false;
            if (!object.Equals(ThePackage, a.ThePackage)) return false;
            if (!object.Equals(Exclamation, a.Exclamation)) return false;
            if (!object.Equals(IpDefault, a.IpDefault)) return false;
            if (!object.Equals(this.IUnknown, a.IUnknown)) return false;
            if (!object.Equals(FManaged, a.FManaged)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the same seven values Equals compares, in the same order.
            return AudienceScope.NDCTest1(Unreserved, PrevSibling, ThePackage, Exclamation, IpDefault, this.IUnknown, FManaged);
        }

        #endregion

        #region IHasSuggested Members

        internal override Joiner BuildUp(ComLogManager SymbolStream)
        {
            BreakStatement Result = new BreakStatement();
            // Unreserved is a struct and cannot be null, so it is always converted; the six
            // FileInput slots below are converted only when set.
            Result.Unreserved = Unreserved.ToColorBgra(SymbolStream);
            if (PrevSibling != null) Result.PrevSibling = PrevSibling.ReadVersion(SymbolStream);
            if (ThePackage != null) Result.ThePackage = ThePackage.ReadVersion(SymbolStream);
            if (Exclamation != null) Result.Exclamation = Exclamation.ReadVersion(SymbolStream);
            if (IpDefault != null) Result.IpDefault = IpDefault.ReadVersion(SymbolStream);
            if (this.IUnknown != null) Result.IUnknown = this.IUnknown.ReadVersion(SymbolStream);
            if (FManaged != null) Result.FManaged = FManaged.ReadVersion(SymbolStream);
            return Result;
        }

        #endregion
    }
    /// <summary>
    /// Pairs a TheLoadMethod with one optional FileInput; equality and hashing cover both, the
    /// struct through its own two-field comparison.
    /// </summary>
    internal class Stepper
    {
        #region "Properties"
        internal TheLoadMethod RequestUrl;
        internal FileInput AttrRe;
        #endregion

        #region " Equals & HashCode"

        public override bool Equals(Object ViewFactory)
        {
            Stepper a = ViewFactory as Stepper;
            if (a == null) return false;

            if (!object.Equals(RequestUrl, a.RequestUrl)) return false;
            if (!object.Equals(AttrRe, a.AttrRe)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return AudienceScope.NDCTest1(RequestUrl, AttrRe);
        }

        #endregion

        internal Stepper TestDBRef(ComLogManager Mobile)
        {
            Stepper Result = new Stepper();
            // The struct always goes through ToColorBgra, while AttrRe goes through ReadVersion
            // only when set and otherwise stays null.
            Result.RequestUrl = RequestUrl.ToColorBgra(Mobile);
            if (AttrRe != null) Result.AttrRe = AttrRe.ReadVersion(Mobile);
            return Result;
        }
    }

    /// <summary>
    /// Evaluates to a size taken from the bounding rectangle, chosen by Inspector and scaled by
    /// AclWrite / DRightToLeft; it reads no operands and ignores the counter and the Guid.
    /// </summary>
    internal class Tracer : TextAnalysis
    {
        #region Private Fields
        internal TShapePresetGuideType Inspector;
        readonly double AclWrite;
        readonly double DRightToLeft;
        #endregion

        #region "Ctor"

        internal Tracer(TShapePresetGuideType Venues, double Durable, double UselessOption1)
        {
            Inspector = Venues;
            AclWrite = Durable;
            DRightToLeft = UselessOption1;
        }

        #endregion
        protected override double AddUnwrapper(int IsEndTag, TDrawingRelativeRect IsPrimaryBlob, Guid TopBlock)
        {
            // Width and height come from the rectangle edges and turn negative if Right lies left
            // of Left or Bottom above Top.
            double w = IsPrimaryBlob.Right - IsPrimaryBlob.Left;
            double h = IsPrimaryBlob.Bottom - IsPrimaryBlob.Top;

            switch (Inspector)
            {
                case TShapePresetGuideType.Pr_cd:
                    // Ignores the rectangle: 360 × 1000 × 60 equals BuildFrom(2π), a full turn in
                    // the degrees-times-60000 scale, then scaled by the ratio; a ratio of 1/2
                    // gives 10,800,000.
                    return 360 * 1000 * 60 * AclWrite / DRightToLeft;
                // Example for the cases below with Left 0, Right 200, Top 0, Bottom 100 and ratio
                // 1/2: Pr_b, Pr_h and Pr_hd give 50; Pr_r, Pr_w and Pr_wd give 100; Pr_hc 50,
                // Pr_vc 25, Pr_ls 100 and Pr_ss 50.
                case TShapePresetGuideType.Pr_b:
                    return h * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_h:
                    return h * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_hc:
                    return w / 2 * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_hd:
                    return h * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_l:
                    // Pr_l and Pr_t give 0 for a finite ratio; a zero DRightToLeft makes 0 ×
                    // AclWrite / 0 evaluate to NaN.
                    return 0 * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_ls:
                    return Math.Max(w, h) * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_r:
                    return w * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_ss:
                    return Math.Min(w, h) * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_t:
                    return 0 * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_vc:
                    return h / 2 * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_w:
                    return w * AclWrite / DRightToLeft;
                case TShapePresetGuideType.Pr_wd:
                    return w * AclWrite / DRightToLeft;
                default:
                    // Any other guide type evaluates to 0.
                    return 0;
            }

        }

        internal override string AttackOnValue()
        {
            // Both text parts are empty, so ScanTypes returns a single space.
            return "";
        }

        internal override string Disable()
        {
            return "";
        }

        #region " Equals & HashCode "

        public override bool Equals(Object Setter)
        {
            Tracer o = Setter as Tracer;
            if (o == null) return false;

            // All three values take part in equality; the doubles compare through double.Equals,
            // which treats NaN as equal to NaN.
            if (!object.Equals(this.Inspector, o.Inspector)) return false;
            if (!object.Equals(this.AclWrite, o.AclWrite)) return false;
            if (!object.Equals(this.DRightToLeft, o.DRightToLeft)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return AudienceScope.NDCTest1(Inspector, AclWrite, DRightToLeft);
        }
        #endregion

        public override TextAnalysis EvenMinuteDate(ComLogManager PublishedDate)
        {
            // The ComLogManager is not used; the new Tracer repeats the same guide type and ratio
            // values.
            return new Tracer(Inspector, AclWrite, DRightToLeft);
        }
    }
    #endregion

}
