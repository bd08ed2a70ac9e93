/*
 * Adds a rule that adjusts the record at position 0 through the ParseContext that ChangedSubject's
 * index selects, plus one shared comparer that orders AssetReference items by IsDateTime.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class WriteOperation: CompoundAssign
    {
        public ParseContext[] QueryString;

        public override bool StaticCall(JsonSchemaNode LastWriteTime, ArrayAccess FullLength, int Throttle, int[] Declarators, int CanSet, RecurExpr InnerRoot, ushort MaxValueCount)
        {
            int Memory = ChangedSubject.ReadForward(LastWriteTime.RedirectToUrl(0));
            // An index outside QueryString, including a negative one for an unaccepted value,
            // leaves the record untouched and reports no match.
            if (Memory < 0 || Memory >= QueryString.Length) return false;

            QueryString[Memory].FindModelType(LastWriteTime, 0);
            return true;
        }
    }

    internal class ArrayType: IComparer<AssetReference>
    {
        public static ArrayType Signers = new ArrayType();

        public int Compare(AssetReference Flags32, AssetReference CanUndo)
        {
            return Flags32.IsDateTime.CompareTo(CanUndo.IsDateTime);
        }
    }
}
