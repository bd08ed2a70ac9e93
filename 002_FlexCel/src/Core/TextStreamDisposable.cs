/*
 * Defines nodes of an expression tree that each compute a double in StoreElements from the index,
 * bounds and id they are handed, plus the value-compared records and lists that hold further
 * operands. Operator nodes derive from ScopeProps, ParentSource or MsgMessage, which their
 * constructors feed two, three or one TFChunkManager. Each operator reads its operands through the
 * properties Typearg, PageBlobValue and TheAction with the same three arguments it received. Leaf
 * nodes (Unwrap, WeeklyCalendar, ChildSource) need no operands. TestEditBlue, AdjustBy,
 * ClearBundles and GetIsComplete each build a new object against a TShapeGeometry node rather than
 * altering the receiver.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Two-operand node whose result is the smaller of its two operand values.
    /// </summary>
    internal class AnnotationList : ScopeProps
    {
        internal AnnotationList(TFChunkManager first, TFChunkManager second) : 
                base(first, second)
        {
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            // Both operands are evaluated with identical arguments; for operand values 3 and 7 the
            // result is 3.
            return Math.Min(this.Typearg.ReadUInt32(index, bounds, id), this.PageBlobValue.ReadUInt32(index, bounds, id));
        }
        /// <summary>
        /// Returns the keyword that names this operation.
        /// </summary>
        internal override string GetFdgRules()
        {
            return "min";
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            // Hands the base helper a factory that takes the two operands, so the helper decides
            // what operands the new node gets from node.
            return this.CreateWithName<AnnotationList>((first, second) => new AnnotationList(first, second), node);
        }

    }
    /// <summary>
    /// Three-operand node giving the length of the vector formed by its operand values.
    /// </summary>
    internal class DistinctClause : ParentSource
    {
        internal DistinctClause(TFChunkManager first, TFChunkManager second, TFChunkManager third) : 
                base(first, second, third)
        {
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            // Squares and sums all three operand values before the root; for 1, 2 and 2 the sum is
            // 9 and the result is 3.
            return Math.Sqrt(Math.Pow(this.Typearg.ReadUInt32(index, bounds, id), 2) + Math.Pow(this.PageBlobValue.ReadUInt32(index, bounds, id), 2) + Math.Pow(this.TheAction.ReadUInt32(index, bounds, id), 2));
        }
        internal override string GetFdgRules()
        {
            return "mod";
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            // Same copy pattern as the two-operand nodes, with a three-argument factory passed to
            // SaveList.
            return this.SaveList<DistinctClause>((first, second, third) => new DistinctClause(first, second, third), node);
        }

    }
    /// <summary>
    /// Three-operand node that keeps the PageBlobValue result within the bounds given by Typearg
    /// and TheAction.
    /// </summary>
    internal class JoinCondition : ParentSource
    {
        internal JoinCondition(TFChunkManager first, TFChunkManager second, TFChunkManager third) : 
                base(first, second, third)
        {
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            double min = this.Typearg.ReadUInt32(index, bounds, id);
            double val = this.PageBlobValue.ReadUInt32(index, bounds, id);
            double max = this.TheAction.ReadUInt32(index, bounds, id);
            // The lower bound is tested first, so when the bounds are reversed it wins: min 10,
            // val 5, max 0 returns 10. With min 0, val 15, max 10 the second test returns 10. If
            // val is NaN both tests are false and NaN is returned.
            if (val < min)
            {
                return min;
            }
            if (val > max)
            {
                return max;
            }
            return val;
        }
        internal override string GetFdgRules()
        {
            return "pin";
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            return this.SaveList<JoinCondition>((first, second, third) => new JoinCondition(first, second, third), node);
        }

    }
    /// <summary>
    /// Three-operand node that scales Typearg by the sine of the angle that TheAction and
    /// PageBlobValue form.
    /// </summary>
    internal class PageRange : ParentSource
    {
        internal PageRange(TFChunkManager first, TFChunkManager second, TFChunkManager third) : 
                base(first, second, third)
        {
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            // Math.Atan2 takes TheAction as y and PageBlobValue as x; for Typearg 10, TheAction 3
            // and PageBlobValue 4 the sine is 3/5, so the result is 6. When both are 0, Atan2
            // gives 0 and the result is 0.
            return this.Typearg.ReadUInt32(index, bounds, id) * Math.Sin(Math.Atan2(this.TheAction.ReadUInt32(index, bounds, id), this.PageBlobValue.ReadUInt32(index, bounds, id)));
        }
        internal override string GetFdgRules()
        {
            return "sat2";
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            return this.SaveList<PageRange>((first, second, third) => new PageRange(first, second, third), node);
        }

    }
    /// <summary>
    /// Two-operand node that scales Typearg by the sine of PageBlobValue after it passes through
    /// Launchpad2.TraceTransfer.
    /// </summary>
    internal class SZARRAY : ScopeProps
    {
        internal SZARRAY(TFChunkManager first, TFChunkManager second) : 
                base(first, second)
        {
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            // The sine is taken of whatever TraceTransfer returns, not of the raw operand value.
            return this.Typearg.ReadUInt32(index, bounds, id) * Math.Sin(Launchpad2.TraceTransfer(this.PageBlobValue.ReadUInt32(index, bounds, id)));
        }
        internal override string GetFdgRules()
        {
            return "sin";
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            return this.CreateWithName<SZARRAY>((first, second) => new SZARRAY(first, second), node);
        }

    }
    /// <summary>
    /// One-operand node returning the square root of its operand value.
    /// </summary>
    internal class FamilyDetails : MsgMessage
    {
        internal FamilyDetails(TFChunkManager first) : 
                base(first)
        {
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            // For 16 the result is 4; a negative operand value gives NaN from Math.Sqrt, not an
            // exception.
            return Math.Sqrt(this.Typearg.ReadUInt32(index, bounds, id));
        }
        internal override string GetFdgRules()
        {
            return "sqrt";
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            return this.ColumnName16<FamilyDetails>((first) => new FamilyDetails(first), node);
        }

    }
    /// <summary>
    /// Two-operand node that scales Typearg by the tangent of PageBlobValue after it passes through
    /// Launchpad2.TraceTransfer.
    /// </summary>
    internal class UriIdentifier : ScopeProps
    {
        internal UriIdentifier(TFChunkManager first, TFChunkManager second) : 
                base(first, second)
        {
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            // Math.Tan grows without bound near odd multiples of a right angle, so results here
            // can be very large in magnitude.
            return this.Typearg.ReadUInt32(index, bounds, id) * Math.Tan(Launchpad2.TraceTransfer(this.PageBlobValue.ReadUInt32(index, bounds, id)));
        }
        internal override string GetFdgRules()
        {
            return "tan";
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            return this.CreateWithName<UriIdentifier>((first, second) => new UriIdentifier(first, second), node);
        }

    }
    /// <summary>
    /// Leaf node holding a fixed number; evaluation ignores index, bounds and id.
    /// </summary>
    internal class Unwrap : Launchpad2
    {
        private readonly double NumberValue;
        internal Unwrap(double value)
        {
            NumberValue = value;
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            return NumberValue;
        }
        public double ConstantValue
        {
            get
            {
                return NumberValue;
            }
        }
        /// <summary>
        /// Uses the invariant culture, so 1.5 is always written as "1.5" whatever the current
        /// culture's decimal separator.
        /// </summary>
        public override string ToString()
        {
            return NumberValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        internal override string GetFdgRules()
        {
            return "val";
        }
        /// <summary>
        /// Gives the same invariant-culture text as ToString.
        /// </summary>
        internal override string TryParse()
        {
            return System.Convert.ToString(NumberValue, System.Globalization.CultureInfo.InvariantCulture);
        }
        public override bool Equals(object obj)
        {
            Unwrap t = obj as Unwrap;
            if (t == null)
            {
                return false;
            }

            // object.Equals on the boxed doubles defers to Double.Equals, so two NaN constants
            // compare equal here even though NaN == NaN is false.
            if (!object.Equals(NumberValue, t.NumberValue))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(new object[] { NumberValue });
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            // The copy ignores node, since a constant has no operands to map.
            return new Unwrap(NumberValue);
        }

    }
    /// <summary>
    /// Leaf node that carries text; as a number it always evaluates to 0 and its keyword is empty.
    /// </summary>
    internal class WeeklyCalendar : Launchpad2
    {
        private readonly string TextValue;
        internal WeeklyCalendar(string text)
        {
            TextValue = text;
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            return 0;
        }
        internal override string GetFdgRules()
        {
            return "";
        }
        /// <summary>
        /// Returns the stored text unchanged, possibly null if null was passed to the constructor.
        /// </summary>
        internal override string TryParse()
        {
            return TextValue;
        }
        public override bool Equals(object obj)
        {
            WeeklyCalendar t = obj as WeeklyCalendar;
            if (t == null)
            {
                return false;
            }

            // Strings compare by content, and two nulls count as equal.
            if (!object.Equals(TextValue, t.TextValue))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(new object[] { TextValue });
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            return new WeeklyCalendar(TextValue);
        }

    }
    /// <summary>
    /// Record of four optional TFChunkManager references, compared by value field by field.
    /// </summary>
    internal class NameModel
    {
        internal TFChunkManager ContextMock2;
        internal TFChunkManager Constrained;
        internal TFChunkManager ChunkIndex;
        internal TFChunkManager GroupWatermark;
        public override bool Equals(object obj)
        {
            NameModel t = obj as NameModel;
            if (t == null)
            {
                return false;
            }

            // Fields are compared in declaration order and the first mismatch ends the check; null
            // fields match only other nulls.
            if (!object.Equals(ContextMock2, t.ContextMock2))
            {
                return false;
            }

            if (!object.Equals(Constrained, t.Constrained))
            {
                return false;
            }

            if (!object.Equals(ChunkIndex, t.ChunkIndex))
            {
                return false;
            }

            if (!object.Equals(GroupWatermark, t.GroupWatermark))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(new object[] { ContextMock2, Constrained, ChunkIndex, GroupWatermark });
        }
        /// <summary>
        /// Returns a new record whose non-null fields are each passed through UnsetPrelight with
        /// node; null fields stay null in the result, and the receiver is not altered.
        /// </summary>
        public NameModel AdjustBy(TShapeGeometry node)
        {
            NameModel t = new NameModel();
            if (ContextMock2 != null)
            {
                t.ContextMock2 = ContextMock2.UnsetPrelight(node);
            }

            if (Constrained != null)
            {
                t.Constrained = Constrained.UnsetPrelight(node);
            }

            if (ChunkIndex != null)
            {
                t.ChunkIndex = ChunkIndex.UnsetPrelight(node);
            }

            if (GroupWatermark != null)
            {
                t.GroupWatermark = GroupWatermark.UnsetPrelight(node);
            }

            return t;
        }
    }
    /// <summary>
    /// List of MvxWpfColor items whose equality depends on count and on each position in order, so
    /// the same items in another order are not equal.
    /// </summary>
    internal class SpecialOpCode : System.Collections.Generic.List<MvxWpfColor>
    {
        public override bool Equals(object obj)
        {
            SpecialOpCode t = obj as SpecialOpCode;
            if (t == null)
            {
                return false;
            }

            // Checking counts first keeps the indexed loop below within range of both lists.
            if (t.Count != this.Count)
            {
                return false;
            }

            for (int i = 0; i < this.Count; i++)
            {
                if (!object.Equals(this[i], t[i]))
                {
                    return false;
                }
            }
            return true;
        }
        public override int GetHashCode()
        {
            // Hashes the items in order, so lists that are equal item by item hash alike.
            return HashCombiner.ValidateFloat(ToArray());
        }

    }
    /// <summary>
    /// Base for items that carry a KeywordEntry and can produce an adjusted copy for a
    /// TShapeGeometry node.
    /// </summary>
    internal abstract class MvxWpfColor
    {
        internal KeywordEntry FRAMEDATA;
        internal abstract MvxWpfColor ClearBundles(TShapeGeometry node);
    }
    /// <summary>
    /// Item with a KeywordEntry and six optional TFChunkManager references, all taking part in
    /// equality and hashing.
    /// </summary>
    internal class Int32JsonToken : MvxWpfColor
    {
        internal TFChunkManager Registries;
        internal TFChunkManager NullableOfT;
        internal TFChunkManager ConfigMember;
        internal TFChunkManager OpenSocial;
        internal TFChunkManager InOptions;
        internal TFChunkManager FirstPrimitive;
        public override bool Equals(object obj)
        {
            Int32JsonToken t = obj as Int32JsonToken;
            if (t == null)
            {
                return false;
            }

            // FRAMEDATA, inherited from the base, is compared before the six own fields.
            if (!object.Equals(FRAMEDATA, t.FRAMEDATA))
            {
                return false;
            }

            if (!object.Equals(Registries, t.Registries))
            {
                return false;
            }

            if (!object.Equals(NullableOfT, t.NullableOfT))
            {
                return false;
            }

            if (!object.Equals(ConfigMember, t.ConfigMember))
            {
                return false;
            }

            if (!object.Equals(OpenSocial, t.OpenSocial))
            {
                return false;
            }

            if (!object.Equals(InOptions, t.InOptions))
            {
                return false;
            }

            if (!object.Equals(FirstPrimitive, t.FirstPrimitive))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(new object[] { FRAMEDATA, Registries, NullableOfT, ConfigMember, OpenSocial, InOptions, FirstPrimitive });
        }
        /// <summary>
        /// FRAMEDATA is used without a null check, so it must be set before this is called or a
        /// NullReferenceException follows; the six optional fields are copied through UnsetPrelight
        /// only when non-null.
        /// </summary>
        internal override MvxWpfColor ClearBundles(TShapeGeometry node)
        {
            Int32JsonToken t = new Int32JsonToken();
            t.FRAMEDATA = FRAMEDATA.TestMinutes(node);
            if (Registries != null)
            {
                t.Registries = Registries.UnsetPrelight(node);
            }

            if (NullableOfT != null)
            {
                t.NullableOfT = NullableOfT.UnsetPrelight(node);
            }

            if (ConfigMember != null)
            {
                t.ConfigMember = ConfigMember.UnsetPrelight(node);
            }

            if (OpenSocial != null)
            {
                t.OpenSocial = OpenSocial.UnsetPrelight(node);
            }

            if (InOptions != null)
            {
                t.InOptions = InOptions.UnsetPrelight(node);
            }

            if (FirstPrimitive != null)
            {
                t.FirstPrimitive = FirstPrimitive.UnsetPrelight(node);
            }

            return t;
        }
    }
    /// <summary>
    /// List of ServiceHelper items, equal only when every position holds an equal item in the same
    /// order.
    /// </summary>
    internal class RefValueExpr : System.Collections.Generic.List<ServiceHelper>
    {
        public override bool Equals(object obj)
        {
            RefValueExpr t = obj as RefValueExpr;
            if (t == null)
            {
                return false;
            }

            if (t.Count != this.Count)
            {
                return false;
            }

            for (int i = 0; i < this.Count; i++)
            {
                if (!object.Equals(this[i], t[i]))
                {
                    return false;
                }
            }
            return true;
        }
        public override int GetHashCode()
        {
            // unchecked lets the running product wrap on overflow instead of throwing, even in a
            // checked build.
            unchecked
            {
                // Seeding with the count and folding each item as Result * 31 + hash makes the
                // hash order-sensitive. For two items hashing to 5 and 7: 2*31+5 = 67, then
                // 67*31+7 = 2084. An empty list hashes to 0, and null items count as 0.
                int Result = this.Count;
                for (int i = 0; i < this.Count; i++)
                {
                    Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
                }
                return Result;
            }
        }

    }
    /// <summary>
    /// Pairs a required KeywordEntry with an optional TFChunkManager, compared by value.
    /// </summary>
    internal class ServiceHelper
    {
        internal KeywordEntry WriteObjectID;
        internal TFChunkManager Handler2Mock;
        public override bool Equals(object obj)
        {
            ServiceHelper t = obj as ServiceHelper;
            if (t == null)
            {
                return false;
            }

            if (!object.Equals(WriteObjectID, t.WriteObjectID))
            {
                return false;
            }

            if (!object.Equals(Handler2Mock, t.Handler2Mock))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(new object[] { WriteObjectID, Handler2Mock });
        }
        /// <summary>
        /// WriteObjectID is dereferenced without a check, so it must be non-null; Handler2Mock is
        /// mapped only when present and stays null otherwise.
        /// </summary>
        internal ServiceHelper GetIsComplete(TShapeGeometry node)
        {
            ServiceHelper t = new ServiceHelper();
            t.WriteObjectID = WriteObjectID.TestMinutes(node);
            if (Handler2Mock != null)
            {
                t.Handler2Mock = Handler2Mock.UnsetPrelight(node);
            }

            return t;
        }
    }
    /// <summary>
    /// Leaf node whose value is a measure of the bounds, chosen by HasQuery, scaled by the ratio
    /// Numerator / Denominator.
    /// </summary>
    internal class ChildSource : Launchpad2
    {
        internal TShapePresetGuideType HasQuery;
        private readonly double Numerator;
        private readonly double Denominator;
        internal ChildSource(TShapePresetGuideType guideType, double numerator, double denominator)
        {
            HasQuery = guideType;
            Numerator = numerator;
            Denominator = denominator;
        }

        protected override double StoreElements(int index, TDrawingRelativeRect bounds, System.Guid id)
        {
            // Width and height come straight from the edges, so a rectangle with Right < Left or
            // Bottom < Top yields a negative width or height.
            double w = bounds.Right - bounds.Left;
            double h = bounds.Bottom - bounds.Top;
            // Multiplication runs before division, left to right; a zero Denominator gives
            // Infinity or NaN rather than an exception, since every value is a double.
            switch (HasQuery)
            {
                // Ignores the bounds and scales a fixed number; with ratio 1/2 this gives
                // 10800000.
                case TShapePresetGuideType.Pr_cd:
                    return 21600000 * Numerator / Denominator;
                // Pr_b, Pr_h and Pr_hd all scale the height; Pr_r, Pr_w and Pr_wd all scale the
                // width.
                case TShapePresetGuideType.Pr_b:
                    return h * Numerator / Denominator;
                case TShapePresetGuideType.Pr_h:
                    return h * Numerator / Denominator;
                // Half the width; for a 200 by 100 rectangle and ratio 1/1 this gives 100. Pr_vc
                // below does the same with the height.
                case TShapePresetGuideType.Pr_hc:
                    return w / 2 * Numerator / Denominator;
                case TShapePresetGuideType.Pr_hd:
                    return h * Numerator / Denominator;
                // Always 0 for a nonzero Denominator; with Denominator 0 it becomes 0/0, which is
                // NaN. Pr_t behaves the same.
                case TShapePresetGuideType.Pr_l:
                    return 0 * Numerator / Denominator;
                // Longer side; for 200 by 100 and ratio 1/2 this gives 100. Pr_ss takes the
                // shorter side, giving 50 for the same input.
                case TShapePresetGuideType.Pr_ls:
                    return Math.Max(w, h) * Numerator / Denominator;
                case TShapePresetGuideType.Pr_r:
                    return w * Numerator / Denominator;
                case TShapePresetGuideType.Pr_ss:
                    return Math.Min(w, h) * Numerator / Denominator;
                case TShapePresetGuideType.Pr_t:
                    return 0 * Numerator / Denominator;
                case TShapePresetGuideType.Pr_vc:
                    return h / 2 * Numerator / Denominator;
                case TShapePresetGuideType.Pr_w:
                    return w * Numerator / Denominator;
                case TShapePresetGuideType.Pr_wd:
                    return w * Numerator / Denominator;
                // Any guide type not listed evaluates to 0.
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns an empty keyword; TryParse below also returns empty text.
        /// </summary>
        internal override string GetFdgRules()
        {
            return "";
        }
        internal override string TryParse()
        {
            return "";
        }
        public override bool Equals(object obj)
        {
            ChildSource t = obj as ChildSource;
            if (t == null)
            {
                return false;
            }

            // The guide type and both ratio parts must all match, so 1/2 and 2/4 count as
            // different nodes.
            if (!object.Equals(HasQuery, t.HasQuery))
            {
                return false;
            }

            if (!object.Equals(Numerator, t.Numerator))
            {
                return false;
            }

            if (!object.Equals(Denominator, t.Denominator))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(new object[] { HasQuery, Numerator, Denominator });
        }

        public override Launchpad2 TestEditBlue(TShapeGeometry node)
        {
            // Copies the guide type and ratio; node is not used, because the value is taken from
            // the bounds at evaluation time.
            return new ChildSource(HasQuery, Numerator, Denominator);
        }

    }
}
