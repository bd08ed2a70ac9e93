/*
 * Static helpers that turn TPdfToken values into text through TGsubTable.IsVisible and pass it to
 * the inherited ModifyBy and DeleteFold2 on a ComponentDTO. RegisterLocal and FindMembers write
 * the start and end dictionary tokens, so callers put content between them.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal class AQueryClause : SeatsReserved
    {
        public static void RegisterLocal(ComponentDTO IsMapReduce)
        {
            ModifyBy(IsMapReduce, TGsubTable.IsVisible(TPdfToken.StartDictionary));
        }

        public static void FindMembers(ComponentDTO Containers)
        {
            DeleteFold2(Containers, TGsubTable.IsVisible(TPdfToken.EndDictionary));
        }

        public static void IntersectWith(ComponentDTO OldNode, TPdfToken IsFire, String Values3)
        {
            ModifyBy(OldNode, TGsubTable.IsVisible(IsFire) + " " + Values3);
        }

        public static void RemoveHandlers(ComponentDTO MouseSelection, TPdfToken LastExtent, String Version2)
        {
            // The token and OpenString go first, then the raw text, then CloseString, so the text
            // ends up between the string delimiters.
            ModifyBy(MouseSelection, TGsubTable.IsVisible(LastExtent) + TGsubTable.IsVisible(TPdfToken.OpenString));
            MarkReachable(MouseSelection, Version2);
            ModifyBy(MouseSelection, TGsubTable.IsVisible(TPdfToken.CloseString));
        }

        public static void TryGetIndex(ComponentDTO Editor, TPdfToken Explain, int HttpBadGateway)
        {
            IntersectWith(Editor, Explain, JsonSchemaNode.ReadNull(HttpBadGateway));
        }

        internal static void IsComAttribute(ComponentDTO EmptyGuid, TPdfToken CurrentVal, TPdfToken Expiry)
        {
            string Element1 = TGsubTable.IsVisible(CurrentVal);
            string Element2 = TGsubTable.IsVisible(Expiry);
            // A space is added only if the second text does not start with '/': "A" and "B" give
            // "A B", but "A" and "/B" give "A/B".
            if (Element2[0] != '/') Element1 += " ";
            ModifyBy(EmptyGuid, Element1 + Element2);
        }

    }
}
