/*
 * Keeps a set of document custom properties indexed two ways: by a LeafPreComp key built from a
 * format id string and a numeric id, and by name with case-insensitive matching. The append
 * methods and RemoveOrChangeValue update both dictionaries together, so lookups by name (GetValue)
 * and listings by id (Names, Load) see the same entries. Load walks the entries in id order,
 * checks the ids and emits one property element per entry through the BaseStream writer methods.
 * Empty format ids are replaced by a fixed default string before they are used in a key.
 */
using System;
using System.Collections.Generic;
using System.Security;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class PrimitiveType
    {
        /// <summary>
        /// Sorted, Exists and Load read from this dictionary. Appending with a key that is already
        /// present replaces the earlier entry.
        /// </summary>
        Dictionary<LeafPreComp, TDocumentCustomProperty> ValuesByPropId = new Dictionary<LeafPreComp, TDocumentCustomProperty>();
        /// <summary>
        /// OrdinalIgnoreCase makes names that differ only in letter case share one slot, e.g.
        /// "Owner" and "OWNER".
        /// </summary>
        Dictionary<string, TDocumentCustomProperty> ValuesByName = new Dictionary<string, TDocumentCustomProperty>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A null Name is stored as "". An empty Value becomes the ValueOrDefault string before it
        /// is used, both in the property and as the string half of the id key.
        /// </summary>
        internal void AppendCustomPropertyN(string Name, string Value, int PId, string LinkTarget, TDocumentCustomPropertyType PropType, string PropTypeStr)
        {
            Name = Name == null ? "" : Name;
            Value = ValueOrDefault(Value);

            TDocumentCustomProperty Prop = new TDocumentCustomProperty(Name, Value, PId, LinkTarget, PropType, PropTypeStr);
            ValuesByPropId[new LeafPreComp(Value, PId)] = Prop;
            ValuesByName[Name] = Prop;
        }

        internal void AppendCustomProperty(string Name, string FmtId, int PId, string LinkTarget, TDocumentCustomPropertyType PropType, string Value, string PropTypeStr)
        {
            Name = Name == null ? "" : Name;
            FmtId = ValueOrDefault(FmtId);

            TDocumentCustomProperty Prop = new TDocumentCustomProperty(Name, FmtId, PId, LinkTarget, PropType, Value, PropTypeStr);
            ValuesByPropId[new LeafPreComp(FmtId, PId)] = Prop;
            ValuesByName[Name] = Prop;
        }

        internal void Load(BaseStream reader)
        {
            // Sorted orders entries by PId and then FmtId, so any repeated pair lands next to its
            // twin and one comparison with the previous entry finds it. For example, ids 2, 3, 3
            // with equal FmtId raise the error on the second 3.
            int lastPId = -1;
            string lastFmtId = null;

            foreach(TDocumentCustomProperty prop in Sorted())
            {
                // Ids 0 and 1 are rejected, so every pid that is written is at least 2.
                if (prop.PId < 2) XlsMessages.ThrowException(XlsErr.ErrCustomPropIdInvalid, prop.PId, prop.Name);
                if (lastPId == prop.PId && lastFmtId == prop.FmtId)
                    XlsMessages.ThrowException(XlsErr.ErrCustomPropIdRepeated, lastPId);
                lastPId = prop.PId;
                lastFmtId = prop.FmtId;

                reader.WriteStartElement("property", true);
                // The name attribute is left out for unnamed entries, which are stored under "".
                if (!string.IsNullOrEmpty(prop.Name))
                    reader.WriteAttributeString("name", prop.Name);

                reader.WriteAttributeString("pid", prop.PId);
                reader.WriteAttributeString("fmtid", prop.FmtId);
                reader.WriteAttributeString("linkTarget", prop.LinkTarget);

                switch (prop.PropType)
                {
                    case TDocumentCustomPropertyType.String:
                        reader.WriteStartElement("lpwstr", "vt", true);
                        break;
                    case TDocumentCustomPropertyType.Double:
                        reader.WriteStartElement("r8", "vt", true);
                        break;
                    case TDocumentCustomPropertyType.Long:
                        reader.WriteStartElement("i4", "vt", true);
                        break;
                    case TDocumentCustomPropertyType.Boolean:
                        reader.WriteStartElement("bool", "vt", true);
                        break;
                    case TDocumentCustomPropertyType.DateTime:
                        reader.WriteStartElement("filetime", "vt", true);
                        break;
                    // Unknown types use the raw PropTypeStr as the element name. A PropType
                    // outside the listed cases starts no typed element.
                    case TDocumentCustomPropertyType.Unknown:
                        reader.WriteStartElement(prop.PropTypeStr, "vt", true);
                        break;
                }

                reader.WriteVmlDrawingLineColor(prop.Value, false);
                reader.ReadInt8();
                reader.ReadInt8();
            }
        }

        /// <summary>
        /// Copies the id-keyed entries into a new array and orders them by PId, then by ordinal
        /// FmtId. For example, (3,"A") and (2,"B") come out as (2,"B"), (3,"A").
        /// </summary>
        private TDocumentCustomProperty[] Sorted()
        {
            TDocumentCustomProperty[] ret = new TDocumentCustomProperty[ValuesByPropId.Values.Count];
            int counter = 0;
            foreach (TDocumentCustomProperty val in ValuesByPropId.Values)
            {
                ret[counter] = val;
                counter++;
            }

            Array.Sort(ret, delegate(TDocumentCustomProperty obj1, TDocumentCustomProperty obj2)
            {
                int CompRes = obj1.PId.CompareTo(obj2.PId);
                if (CompRes != 0) return CompRes;

                return string.CompareOrdinal(obj1.FmtId, obj2.FmtId);
            }
            );

            return ret;
        }

        /// <summary>
        /// Null and empty both map to the same fixed string, so a property added with no format id
        /// and one added with "" share a key when their ids match.
        /// </summary>
        private string ValueOrDefault(string possibleNull)
        {
            if (string.IsNullOrEmpty(possibleNull))
                return "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";

            return possibleNull;
        }

        internal bool Exists()
        {
            return ValuesByPropId.Count > 0;
        }

        /// <summary>
        /// Names come out in the same id order that Load uses, and may include "" for unnamed
        /// entries.
        /// </summary>
        internal string[] Names()
        {
            TDocumentCustomProperty[] vals = Sorted();
            string[] ret = new string[vals.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = vals[i].Name;
            }
            return ret;
        }

        /// <summary>
        /// A null name is looked up as "". A miss returns TDocumentCustomProperty.Empty rather than
        /// null.
        /// </summary>
        internal TDocumentCustomProperty GetValue(string name)
        {
            if (name == null) name = "";

            TDocumentCustomProperty value;
            if (ValuesByName.TryGetValue(name, out value))
                return value;

            return TDocumentCustomProperty.Empty;
        }

        /// <summary>
        /// An empty Value deletes every entry whose name matches, without regard to case. Otherwise
        /// the named entry is replaced by one with the default format id, the given PId, no link
        /// target and the new value.
        /// </summary>
        internal void RemoveOrChangeValue(string name, TDocumentCustomPropertyType PropType, string Value, int PId)
        {
            if (name == null) name = "";
            if (string.IsNullOrEmpty(Value))
            {
                ValuesByName.Remove(name);
                // Keys are gathered first and removed afterwards because a Dictionary cannot be
                // changed while its Values are being enumerated.
                List<LeafPreComp> toRemove = new List<LeafPreComp>();
                foreach (TDocumentCustomProperty val in ValuesByPropId.Values)
                {
                    if (string.Compare(val.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                        toRemove.Add(new LeafPreComp(val.FmtId, val.PId));
                }

                foreach (LeafPreComp r in toRemove)
                    ValuesByPropId.Remove(r);
            }
            else
            {
                TDocumentCustomProperty OldProp;
                // The old id entry is removed only if it still belongs to this name, so an id slot
                // that another property now holds is left alone.
                if (ValuesByName.TryGetValue(name, out OldProp) && ValuesByPropId.TryGetValue(new LeafPreComp(OldProp.FmtId, OldProp.PId), out TDocumentCustomProperty Stored) && string.Compare(Stored.Name, name, StringComparison.OrdinalIgnoreCase) == 0) ValuesByPropId.Remove(new LeafPreComp(OldProp.FmtId, OldProp.PId));
                TDocumentCustomProperty Prop = new TDocumentCustomProperty(name, ValueOrDefault(null), PId, null, PropType, Value);
                ValuesByName[name] = Prop;
                ValuesByPropId[new LeafPreComp(ValueOrDefault(null), PId)] = Prop;
            }
        }
    }
}
