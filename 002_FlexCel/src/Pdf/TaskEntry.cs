/*
 * Writes the file trailer: the trailer keyword, a dictionary with Size, Root, Info and ID entries,
 * then the startxref keyword, the offset held in Firstname and the end-of-file marker. The ID
 * array holds two copies of a string built from a new GUID, so each call gives different output
 * for the same content.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class TaskEntry
    {

        internal static void AddRows(BehaviorSearch IsActive, DestinationFoo IsWrapper, int DelegateType, int Clients)
        {
            EmptyExpr.IsAddEvent(IsActive,BsonTrie.Overloaded(TPdfToken.Trailer));
            ExprClass.DetachEvents(IsActive);

            // Size comes from the writer's OutputFiles count.
            ExprClass.SetAlias(IsActive,TPdfToken.SizeName, IsWrapper.OutputFiles);
            ExprClass.GetArgArray(IsActive,TPdfToken.RootName, CustomAssert.IsEqual(DelegateType));
            ExprClass.GetArgArray(IsActive,TPdfToken.InfoName, CustomAssert.IsEqual(Clients));

            byte[] id = Guid.NewGuid().ToByteArray();
            string s_id = LoginFixture.MinPowers(id, true);
            ExprClass.GetArgArray(IsActive,TPdfToken.IDName, BsonTrie.Overloaded(TPdfToken.OpenArray) + s_id + " " + s_id + BsonTrie.Overloaded(TPdfToken.CloseArray));

            ExprClass.TestMapInt32(IsActive);
            EmptyExpr.IsAddEvent(IsActive,BsonTrie.Overloaded(TPdfToken.StartXRef));
            EmptyExpr.IsAddEvent(IsActive,IsWrapper.Firstname.ToString(CultureInfo.InvariantCulture));
            EmptyExpr.IsAddEvent(IsActive,BsonTrie.Overloaded(TPdfToken.Eof));
        }


    }
}
