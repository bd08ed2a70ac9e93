/*
 * Holds a flag, a TypeDefProps value, a number and two strings.
 */
using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class UpdateHelper
    {
        internal System.Boolean LastFlushSize;
        internal TypeDefProps BuiltInEmail;
        internal int NoTitle;
        internal string DwHighDateTime;
        internal string BuiltInNumber;
        public UpdateHelper OnRenamed()
        {
            // MemberwiseClone copies every field. Only the TypeDefProps value is then replaced,
            // with the result of TypeDefProps.ApplyCondition.
            UpdateHelper aNew = (UpdateHelper)MemberwiseClone();
            aNew.BuiltInEmail = TypeDefProps.ApplyCondition(aNew.BuiltInEmail);
            return aNew;
        }
    }
}
