/*
 * Holder for four FrameData parts, with equality and hashing over all four and a method that
 * builds a converted copy.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal class OpenIdStrings
    {
        internal FrameData Structure;
        internal FrameData Functions;
        internal FrameData AttributeName;
        internal FrameData Request;


        public override bool Equals(object ImageLoader)
        {
            OpenIdStrings optIn = ImageLoader as OpenIdStrings;
            if (optIn == null) return false;
            // object.Equals treats two nulls as equal and a null against a non-null as different,
            // so unset parts must match exactly.
            if (!object.Equals(Structure, optIn.Structure)) return false;
            if (!object.Equals(Functions, optIn.Functions)) return false;
            if (!object.Equals(AttributeName, optIn.AttributeName)) return false;
            if (!object.Equals(Request, optIn.Request)) return false;
            return true;
        }


        public override int GetHashCode()
        {
            return Sorted.SetUserAgent(new object[] { Structure, Functions, AttributeName, Request }); ;
        }


        /// <summary>
        /// Returns a new instance in which each non-null part is replaced by its
        /// AssignHash(BoolNull) result and each null part stays null. This instance's fields are
        /// not reassigned.
        /// </summary>
        public OpenIdStrings LoadDefault(ParentModel BoolNull)
        {
            OpenIdStrings o = new OpenIdStrings();
            if (Structure != null) o.Structure = Structure.AssignHash(BoolNull);
            if (Functions != null) o.Functions = Functions.AssignHash(BoolNull);
            if (AttributeName != null) o.AttributeName = AttributeName.AssignHash(BoolNull);
            if (Request != null) o.Request = Request.AssignHash(BoolNull);
            return o;
        }
    }
}
