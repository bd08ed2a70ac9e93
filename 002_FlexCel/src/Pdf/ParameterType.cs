/*
 * Four doubles adjusted by CFlagSym and TextResponse. IsObsolete reports whether either of the
 * first pair is nonzero, and ShortValue does the same for the second pair.
 */
using System;
using System.Security;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    #region ParameterType
    internal struct ParameterType
    {
        internal Double HeaderName;
        internal Double FHasSetJmp;
        internal Double Offset;
        internal Double TrampType;


        public bool IsObsolete  {get{return HeaderName!= 0 || FHasSetJmp != 0;}}
        public bool ShortValue {get{return Offset != 0 || TrampType != 0;}}

    }
    #endregion
}
