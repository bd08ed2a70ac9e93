/*
 * Writes small dictionary fragments into an AddNoiseEffect. These are the opening and closing
 * tokens, and key/value pairs whose value is plain text, string-wrapped text, an integer or
 * another token. Each is built from SizeOf.CreateMiniNode text and handed to the DatabaseSchema
 * writers.
 */
#pragma warning disable 1591


namespace FlexCel.Pdf
{
    internal class ForceParse : DatabaseSchema
    {
        public static void SetVisible(AddNoiseEffect anObj)
        {
            DatabaseSchema.IsJsonType(anObj, SizeOf.CreateMiniNode(TPdfToken.StartDictionary));
        }

        public static void GetTargetName(AddNoiseEffect anObj)
        {
            // The closing token goes through TestRgba, while the opening token and the pair
            // writers use IsJsonType.
            TestRgba(anObj, SizeOf.CreateMiniNode(TPdfToken.EndDictionary));
        }

        public static void IsNumericType(AddNoiseEffect anObj, TPdfToken key, string value)
        {
            DatabaseSchema.IsJsonType(anObj, SizeOf.CreateMiniNode(key) + " " + value);
        }

        public static void WriteYaml(AddNoiseEffect anObj, TPdfToken key, string value)
        {
            // The value is placed between the OpenString and CloseString tokens and written by
            // GetCoClass, not added as plain text.
            DatabaseSchema.IsJsonType(anObj, SizeOf.CreateMiniNode(key) + SizeOf.CreateMiniNode(TPdfToken.OpenString));
            GetCoClass(anObj, value);
            DatabaseSchema.IsJsonType(anObj, SizeOf.CreateMiniNode(TPdfToken.CloseString));
        }

        public static void IsMetastream(AddNoiseEffect anObj, TPdfToken key, int value)
        {
            IsNumericType(anObj, key, EventModel.ClusterRecover(value));
        }

        internal static void MarkAsInvalid(AddNoiseEffect anObj, TPdfToken name, TPdfToken value)
        {
            string pName = SizeOf.CreateMiniNode(name);
            string pValue = SizeOf.CreateMiniNode(value);
            // A value whose text starts with '/' is joined to the key with no space; any other
            // value gets a separating space.
            if (pValue[0] != '/') pName += " ";
            DatabaseSchema.IsJsonType(anObj, pName + pValue);
        }
    }
}
