using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal class AQueryClause : SeatsReserved
    {
        public static void RegisterLocal(ComponentDTO IsMapReduce)
        {
            ModifyBy(IsMapReduce, ComLogger.IsVisible(TPdfToken.StartDictionary));
        }

        public static void FindMembers(ComponentDTO Containers)
        {
            DeleteFold2(Containers, ComLogger.IsVisible(TPdfToken.EndDictionary));
        }

        public static void IntersectWith(ComponentDTO OldNode, TPdfToken IsFire, String Values3)
        {
            ModifyBy(OldNode, ComLogger.IsVisible(IsFire) + " " + Values3);
        }

        public static void RemoveHandlers(ComponentDTO MouseSelection, TPdfToken LastExtent, String Version2)
        {
            // The open-string token follows the first token with no space between them. The string
            // body is written between the open and close tokens.
            ModifyBy(MouseSelection, ComLogger.IsVisible(LastExtent) + ComLogger.IsVisible(TPdfToken.OpenString));
            MarkReachable(MouseSelection, Version2);
            ModifyBy(MouseSelection, ComLogger.IsVisible(TPdfToken.CloseString));
        }

        public static void TryGetIndex(ComponentDTO Editor, TPdfToken Explain, int HttpBadGateway)
        {
            IntersectWith(Editor, Explain, JsonSchemaNode.ReadNull(HttpBadGateway));
        }

        internal static void IsComAttribute(ComponentDTO EmptyGuid, TPdfToken CurrentVal, TPdfToken Expiry)
        {
            string Element1 = ComLogger.IsVisible(CurrentVal);
            string Element2 = ComLogger.IsVisible(Expiry);
            // A token starting with '/' delimits itself in PDF syntax, so no space is needed
            // before it. Expiry must give a non-empty string.
            if (Element2[0] != '/') Element1 += " ";
            ModifyBy(EmptyGuid, Element1 + Element2);
        }

    }
}
