/*
 * Holds document properties for a workbook. FooWriter reads three built-in properties and one
 * custom property from an ExcelFile, and decodes the custom one from base64 UTF-16. CopyDataStruct
 * keeps custom properties in two dictionaries: one keyed by format id and property id, the other
 * by name, ignoring case. Entries are added or replaced with IsInputKey, SetReplayData and
 * SetupPut. DeleteStreams writes every non-Blob entry as a property element, sorted by id and then
 * format id.
 */
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;
using System;

namespace FlexCel.XlsAdapter
{
   
    internal class OptionAction
    {
        internal FetchRequest CurrentStepIn;
        internal FooWriter FConstant;
        internal CopyDataStruct TaskName;

        /// <summary>
        /// Drops all three references at once, leaving the holder empty.
        /// </summary>
        internal void HasClaims()
        {
            CurrentStepIn = null;
            FConstant = null;
            TaskName = null;
        }
    }

    internal class FooWriter
    {
        public string RemainingSeats;
        public string Associate;
        public string EmptyStream;
        public string MasterBus;

        internal static FooWriter SetAcl(ExcelFile BooleanValue)
        {
            FooWriter Result = new ()
            {
                RemainingSeats = Convert.ToString(BooleanValue.ClassCleanup(TPropertyId.Manager)),
                Associate = Convert.ToString(BooleanValue.ClassCleanup(TPropertyId.Company)),
                EmptyStream = Convert.ToString(BooleanValue.ClassCleanup(TPropertyId.Template))
            };

            // The link base comes from a custom property rather than a built-in one, so it is
            // decoded separately.
            TDocumentCustomProperty H = BooleanValue.AssetRewrite("_PID_LINKBASE");
            Result.MasterBus = ThisIsHome(H);
            return Result;
        }

        internal static string ThisIsHome(TDocumentCustomProperty FindCoffeeShop)
        {
            // A null or empty value, or one that decodes to nothing but zero pairs, returns "".
            // Invalid base64 makes FromBase64String throw.
            if (!String.IsNullOrEmpty(FindCoffeeShop.Value))
            {
                byte[] B = Convert.FromBase64String(FindCoffeeShop.Value);

                int Len = B.Length;
                // Trims trailing UTF-16 zero characters two bytes at a time. For example, 41 00 00
                // 00 ends at length 2 and gives "A".
                while (Len > 1 && B[Len - 1] == 0 && B[Len - 2] == 0)
                    Len -= 2;

                if (Len > 0) return System.Text.Encoding.Unicode.GetString(B, 0, Len);
            }

            return "";
        }
    }

    internal class CopyDataStruct
    {
        /// <summary>
        /// Keyed by format id and property id, so two properties with the same ids replace each
        /// other.
        /// </summary>
        private readonly Dictionary<TemplateType, TDocumentCustomProperty> StatIndex = new ();
        /// <summary>
        /// Name lookup ignores case, so "Owner" and "OWNER" share one slot.
        /// </summary>
        private readonly Dictionary<string, TDocumentCustomProperty> IndexEntrySize = new(StringComparer.OrdinalIgnoreCase);

        internal void IsInputKey(string IsAutoClass, string DifferentProp, int Issuer, string SerializedType, TDocumentCustomPropertyType RangeValidator, string NewRangeStop)
        {
            if (IsAutoClass == null) IsAutoClass = "";  
            // A missing format id is replaced with the fixed default before it is used in the key.
            DifferentProp = AddVariables(DifferentProp);
            TDocumentCustomProperty P = new (IsAutoClass, DifferentProp, Issuer, SerializedType, RangeValidator, NewRangeStop);

            TemplateType PI = new (DifferentProp, Issuer);
            StatIndex[PI] = P;
            IndexEntrySize[IsAutoClass] = P;
        }

        internal void SetReplayData(string Column1, string DefaultLocator, int MenuIcon, string ResizeWithGrip, TDocumentCustomPropertyType Devices, string MinimumValue, string CurrentExtents)
        {
            if (Column1 == null) Column1 = "";
            DefaultLocator = AddVariables(DefaultLocator);
            TDocumentCustomProperty P = new (Column1, DefaultLocator, MenuIcon, ResizeWithGrip, Devices, MinimumValue, CurrentExtents);

            TemplateType PI = new (DefaultLocator, MenuIcon);
            StatIndex[PI] = P;
            IndexEntrySize[Column1] = P;
        }


        internal void DeleteStreams(MethodInput Deployments)
        {
            int CurPId = -1;
            string CurFmt = null;
            // The sorted order puts equal id pairs next to each other, so comparing with the
            // previous entry finds every repeated pair.
            foreach (TDocumentCustomProperty P in StartImmCoord())
            {
                // Blob properties are skipped and produce no output.
                if (P.PropType != TDocumentCustomPropertyType.Blob)
                {
                    // Ids below 2 are rejected before anything for this property is written.
                    if (P.PId < 2) XlsMessages.ThrowException(XlsErr.ErrCustomPropIdInvalid, P.PId, P.Name);

                    if (CurPId == P.PId && CurFmt == P.FmtId)
                        XlsMessages.ThrowException(XlsErr.ErrCustomPropIdRepeated, CurPId);
                    CurPId = P.PId;
                    CurFmt = P.FmtId;

                    Deployments.TestQueryNin("property", true);

                    // The name attribute is left out when the name is empty.
                    if (!String.IsNullOrEmpty(P.Name))
                        Deployments.CopyTo("name", P.Name);

                    Deployments.ClassStart("pid", P.PId);

                    Deployments.CopyTo("fmtid", P.FmtId);
                    Deployments.CopyTo("linkTarget", P.LinkTarget);

                    switch (P.PropType)
                    {
                        case TDocumentCustomPropertyType.String:
                            Deployments.GetResults("lpwstr", "vt", true);
                            break;

                        case TDocumentCustomPropertyType.Double:
                            Deployments.GetResults("r8", "vt", true);
                            break;

                        case TDocumentCustomPropertyType.Long:
                            Deployments.GetResults("i4", "vt", true);
                            break;

                        case TDocumentCustomPropertyType.Boolean:
                            Deployments.GetResults("bool", "vt", true);
                            break;

                        case TDocumentCustomPropertyType.DateTime:
                            Deployments.GetResults("filetime", "vt", true);
                            break;

                        case TDocumentCustomPropertyType.Unknown:
                            // For an unknown type, the stored type text is written as given.
                            Deployments.GetResults(P.PropTypeStr, "vt", true);
                            break;
                    }

                    Deployments.SetParameter(P.Value, false);

                    Deployments.Diagnostics();
                    Deployments.Diagnostics();
                }
            }
        }

        private TDocumentCustomProperty[] StartImmCoord()
        {
            // The values are copied into an array, so sorting them does not change the dictionary.
            TDocumentCustomProperty[] P = new TDocumentCustomProperty[StatIndex.Values.Count];
            int i = 0;
            foreach (TDocumentCustomProperty E in StatIndex.Values)
            {
                P[i] = E;
                i++;
            }

            // Sorts by PId, then by ordinal FmtId. For example, (3,"b"), (2,"z"), (3,"a") becomes
            // (2,"z"), (3,"a"), (3,"b").
            Array.Sort(P, (FinallyToken, AsGuid) =>
            {
                int Result = FinallyToken.PId.CompareTo(AsGuid.PId);
                if (Result != 0) return Result;

                return string.CompareOrdinal(FinallyToken.FmtId, AsGuid.FmtId);
            });
            return P;
        }

        private string AddVariables(string ImExplicit)
        {
            // Null and empty both map to the same fixed format id, so properties added without one
            // share that format.
            if (String.IsNullOrEmpty(ImExplicit))
                return "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";

            return ImExplicit;
        }

        internal bool IntersectEdges()
        {
            // Returns true as soon as one non-Blob property is found, which tells callers whether
            // DeleteStreams would write anything.
            foreach (TDocumentCustomProperty E in StatIndex.Values)
            {
                if (E.PropType != TDocumentCustomPropertyType.Blob) 
                    return true;
            }
            return false;
        }

        internal string[] Calculate()
        {
            TDocumentCustomProperty[] P = StartImmCoord();

            string[] Result = new string[P.Length];
            // Names come back in the same order DeleteStreams uses.
            for (int i = 0; i < Result.Length; i++)
                Result[i] = P[i].Name;

            return Result;
        }


        internal TDocumentCustomProperty FilterMessages(string RegistrantName)
        {
            // A null name is looked up as "", matching how null names are stored.
            if (RegistrantName == null) RegistrantName = "";

            if (IndexEntrySize.TryGetValue(RegistrantName, out TDocumentCustomProperty Result))
                return Result;
            
            // A name that is not found gives TDocumentCustomProperty.Empty rather than null.
            return TDocumentCustomProperty.Empty;
        }

        internal void SetupPut(string LastExpr, TDocumentCustomPropertyType NewAction, string OutputCache, int DisplayFlags)
        {
            if (LastExpr == null) LastExpr = "";

            // A null or empty value deletes the property by name instead of storing it.
            if (string.IsNullOrEmpty(OutputCache))
            {
                IndexEntrySize.Remove(LastExpr);
                // Matching keys are collected first, because a dictionary cannot be changed while
                // it is being enumerated.
                List<TemplateType> Keys = new ();
                foreach (TDocumentCustomProperty P in StatIndex.Values)
                {
                    // Removes every id entry with this name, ignoring case, not just the one found
                    // through the name index.
                    if (string.Compare(P.Name, LastExpr, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        Keys.Add(new TemplateType(P.FmtId, P.PId));
                    }
                }

                foreach (TemplateType K in Keys)
                {
                    StatIndex.Remove(K);
                }
            }
            else
            {
                // The old id entry is removed only if it still holds this name. A slot that a
                // different property has since taken is left alone.
                if (IndexEntrySize.TryGetValue(LastExpr, out TDocumentCustomProperty Old) && StatIndex.TryGetValue(new TemplateType(Old.FmtId, Old.PId), out TDocumentCustomProperty Stored) && string.Compare(Stored.Name, LastExpr, StringComparison.OrdinalIgnoreCase) == 0) StatIndex.Remove(new TemplateType(Old.FmtId, Old.PId));
                var P = new TDocumentCustomProperty(LastExpr, AddVariables(null), DisplayFlags, null, NewAction, OutputCache);
                IndexEntrySize[LastExpr] = P;
                // New entries always use the default format id, with DisplayFlags as the property
                // id.
                StatIndex[new TemplateType(AddVariables(null), DisplayFlags)] = P;
            }
        }
    }
}
