/*
 * A leaf node that holds one fixed double. It returns that number whatever rectangle or arguments
 * it is evaluated with, writes it as text in the invariant culture, and compares by that number. A
 * copy is simply a new node with the same value.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
    internal class BooleanNode : NodeWrapper
    {
        readonly double SimpleOperand;
        internal BooleanNode(double InStandbyMode)
        {
            SimpleOperand = InStandbyMode;
        }


        /// <summary>
        /// All three arguments are ignored, so the result never depends on the shape's rectangle.
        /// </summary>
        protected override double ReplaceNode(int IsNewSlot, TDrawingRelativeRect PrivateGetter, Guid CursorIds)
		{
            return SimpleOperand;
		}

        public double CanonicalXri
        {
            get { return SimpleOperand; }
        }

        internal override string VisitElement()
        {
            return "val";
        }

        internal override string AsAlpha()
        {
            // Invariant culture keeps the decimal point as '.', so 0.5 is written as "0.5" on
            // every machine locale.
            return Convert.ToString(SimpleOperand, CultureInfo.InvariantCulture);
        }

        public override bool Equals(object Opener)
        {
            BooleanNode t = Opener as BooleanNode;
            if (t == null) return false;

            // object.Equals on two boxed doubles uses Double.Equals, so two NaN values count as
            // equal here, unlike ==.
            if (!object.Equals(SimpleOperand, t.SimpleOperand)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return ReadDirection.Except(SimpleOperand);
        }
        
        /// <summary>
        /// The argument is not used, because the value alone fully describes the node.
        /// </summary>
        public override NodeWrapper IsNested(PropertyGetter StrictMode)
		{
			return new BooleanNode(SimpleOperand);
		}
	}
}
