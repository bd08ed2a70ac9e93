/*
 * Writes the dictionary that comes before a stream, and the bytes that end one. SetFixture is the
 * full form, and OptionalQuery and NewDocument pass null for the resource arrays and stream flags.
 * The dictionary opens and gets the LengthName key with ouid written by MvxTraceLevel.GetMember.
 * Optional resource pairs and a filter entry follow, then the dictionary closes before the Stream
 * token. StartRPC writes SizeOf.RemoteUrl and then the EndStream token.
 */
#pragma warning disable 1591

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class Parsers
    {
        public static void OptionalQuery(AddNoiseEffect anObj, int ouid, bool objDescription)
        {
             NewDocument(anObj, ouid, objDescription, null, null);
        }

        public static void NewDocument(AddNoiseEffect anObj, int ouid, bool objDescription, TPdfToken[] resources, string[] res)
        {
            SetFixture(anObj, ouid, objDescription, resources, res, null);
        }

        public static void SetFixture(AddNoiseEffect anObj,
        int ouid, bool objDescription, TPdfToken[] resources, string[] res, bool[] isStream)
        {
            ForceParse.SetVisible(anObj);
            DatabaseSchema.IsJsonType(anObj, SizeOf.CreateMiniNode(TPdfToken.LengthName) + " ");
            MvxTraceLevel.GetMember(anObj, ouid);

            // resources, res and isStream (when given) are read with the same index, so res and
            // isStream need at least as many entries as resources. A null isStream writes every
            // value plain, and a true flag wraps that value in string tokens through WriteYaml.
            if (resources != null)
            {
                for (int i = 0; i < resources.Length; i++)
                {
                    if (isStream == null || !isStream[i])
                    {
                        ForceParse.IsNumericType(anObj, resources[i], res[i]);
                    }
                    else
                    {
                        ForceParse.WriteYaml(anObj, resources[i], res[i]);
                    }
                }
            }

            // When objDescription is true, the FilterName/FlateDecodeName pair is added while the
            // dictionary is still open.
            if (objDescription) 
                GetWindowText(anObj);

            // The dictionary is closed before the Stream token is written, so this order must
            // stay.
            ForceParse.GetTargetName(anObj);
            ValidateTypes(anObj);
        }

        public static void GetWindowText(AddNoiseEffect anObj)
        {
            ForceParse.MarkAsInvalid(anObj, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void ValidateTypes(AddNoiseEffect anObj)
        {
            DatabaseSchema.TestRgba(anObj, SizeOf.CreateMiniNode(TPdfToken.Stream));
        }

        public static void StartRPC(AddNoiseEffect anObj)
        {
            DatabaseSchema.IsJsonType(anObj, SizeOf.RemoteUrl);
            DatabaseSchema.TestRgba(anObj, SizeOf.CreateMiniNode(TPdfToken.EndStream));
        }
    }
}
