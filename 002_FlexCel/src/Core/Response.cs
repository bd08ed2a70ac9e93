/*
 * Evaluates a formula that clamps a middle argument between a lower and an upper bound, and makes
 * a fresh copy of itself through OnToolRemoved.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>Guide formula that limits its second argument to the range given by the first and the third.</summary>
    internal class Response : MethodSpec
    {
        public Response() {}

        /// <summary>
        /// All three arguments are evaluated before any comparison. With lower 0, value 12 and
        /// upper 10 the result is 10. The lower test runs first, so if lower exceeds upper, a value
        /// below lower returns lower.
        /// </summary>
        protected override double DeleteFile(int level, TDrawingRelativeRect bounds, Guid shapeId)
        {
            double lower = ILVariable.ExecuteBatch(level, bounds, shapeId);
            double value = NewBody.ExecuteBatch(level, bounds, shapeId);
            double upper = TitleProperty.ExecuteBatch(level, bounds, shapeId);
            if (value < lower) return lower;
            if (value > upper) return upper;
            return value;
        }

        internal override string TestGeoSpatial()
        {
            return "pin";
        }

        public override BsonReader OnToolRemoved(Student source)
        {
            return HandleSeeAlso(new Response(), source);
        }
    }
}
