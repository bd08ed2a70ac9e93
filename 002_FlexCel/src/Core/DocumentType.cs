using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Base for one-argument functions: a range argument is mapped cell by cell, and a single value
    /// is mapped directly.
    /// </summary>
    internal abstract class DocumentType : StringSegment
    {
        protected abstract object SetWriteRole(object OPIdentifier);

        protected DocumentType(Connection IsDynamic, TheConstructor InReceive)
            : base(1, IsDynamic, InReceive)
        {
        }

        internal override object HasView(BookSearchItem FormsService, CaseLabel HandleSize, AfterMapAction Ellipsis, CompileTask VirtualMember, ToDoCommonUtil Modulo)
        {
            object oRes = FormsService.OpenWrite(HandleSize, VirtualMember, Modulo);
            object[,] oOBJ;
            object[,] oObj;

            // The output array has the same shape as the input range.
            if (Client3.AsInterfaces(oRes, out oOBJ, out oObj))
            {
                for (int row = 0; row < oOBJ.GetLength(0); row++)
                {
                    for (int col = 0; col < oOBJ.GetLength(1); col++)
                    {
                        oOBJ[row, col] = SetWriteRole(oObj[row, col]);
                    }
                }
                return Client3.ImplicitGrant(oOBJ);
            }

            return SetWriteRole(oRes);
        }  
    }
}
