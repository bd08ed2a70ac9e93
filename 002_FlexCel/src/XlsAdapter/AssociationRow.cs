/*
 * Keeps a set of custom document properties indexed two ways: by a (FmtId, PId) pair in
 * PropertyDict and by case-insensitive name in NameDict. VisitScalar, AbortCopyImpl and
 * CanProcess1 add, replace or remove entries in both maps, and fill a missing FmtId with a fixed
 * default. GetSortedProperties orders the PropertyDict values by PId, then FmtId. AddPrefix uses
 * that order to write the non-Blob properties through a BuffersCursor, and TriggerFired uses it to
 * list the names. ItemStar3 looks a property up by name, and RenderBody tells whether any writable
 * property exists.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics;

namespace FlexCel.XlsAdapter
{ 
    /// <summary>
    /// Represents a collection of custom doc properties.
    /// </summary>
    internal class AssociationRow 
    {
        #region Variables
        private readonly Dictionary<UpdateFinished, TDocumentCustomProperty> PropertyDict; //FmtId, PId as key.
        private readonly Dictionary<string, TDocumentCustomProperty> NameDict;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of a custom document property collection..
        /// </summary>
        public AssociationRow()
		{
            // Names compare ignoring case, so setting "Title" and then "title" leaves a single
            // NameDict entry.
            NameDict = new Dictionary<string, TDocumentCustomProperty>(StringComparer.OrdinalIgnoreCase);
            PropertyDict = new Dictionary<UpdateFinished, TDocumentCustomProperty>();
        }
        #endregion

        #region Methods
        
        /// <summary>
        /// Adds a new property to the collection, keeping the name and id lookups in sync.
        /// If a property with the given fmtid and pid already exists, it is replaced.
        /// </summary>
        internal void VisitScalar(string Name, string FmtId, int PId, string LinkTarget, TDocumentCustomPropertyType PropType, string Value)
        {
            // A null name is stored under the empty key, so nameless properties share one NameDict
            // slot but stay distinct in PropertyDict by id.
            Name = Name ?? "";
            FmtId = FmtIdOrDefault(FmtId);

            TDocumentCustomProperty p = new TDocumentCustomProperty(Name, FmtId, PId, LinkTarget, PropType, Value);

            // An equal FmtId and PId overwrites the earlier entry; two calls with pid 3 and no
            // fmtid keep only the second.
            PropertyDict[new UpdateFinished(FmtId, PId)] = p;
            NameDict[Name] = p;
        }

        /// <summary>
        /// Works like VisitScalar but also keeps PropTypeStr, the raw type name that AddPrefix
        /// writes for Unknown property types.
        /// </summary>
        internal void AbortCopyImpl(string Name, string FmtId, int PId, string LinkTarget, TDocumentCustomPropertyType PropType, string Value, string PropTypeStr)
        {
            Name = Name ?? "";
            FmtId = FmtIdOrDefault(FmtId);
            TDocumentCustomProperty p = new TDocumentCustomProperty(Name, FmtId, PId, LinkTarget, PropType, Value, PropTypeStr);

            PropertyDict[new UpdateFinished(FmtId, PId)] = p;
            NameDict[Name] = p;
        }
    

        /// <summary>
        /// lastPid and lastFmtId hold the previously written property, so a repeated id pair can be
        /// reported.
        /// </summary>
        internal void AddPrefix(BuffersCursor Writer)
        {
            int lastPid = -1;
            string lastFmtId = null;
            foreach (TDocumentCustomProperty p in GetSortedProperties())
            {
                if (p.PropType == TDocumentCustomPropertyType.Blob) continue; //not supported;

                // Pids below 2 (0, 1 or negative) are reported as ErrCustomPropIdInvalid, together
                // with the pid and name.
                if (p.PId < 2)
                {
                    PartialInvoker.BinaryGcd(XlsErr.ErrCustomPropIdInvalid, new object[] { p.PId, p.Name });
                }

                // The list is sorted by PId and then FmtId, so a repeated pair would sit next to
                // its twin, and comparing with the previous entry is enough.
                if (lastPid == p.PId && lastFmtId == p.FmtId)
                {
                    PartialInvoker.BinaryGcd(XlsErr.ErrCustomPropIdRepeated, new object[] { lastPid });
                }

                lastPid = p.PId;
                lastFmtId = p.FmtId;

                Writer.GetContructor("property", true);
                if (!String.IsNullOrEmpty(p.Name)) Writer.SetAll("name", p.Name);
                Writer.RunDecodeTest("pid", p.PId);
                Writer.SetAll("fmtid", p.FmtId);
                Writer.SetAll("linkTarget", p.LinkTarget);
                
                // Picks the vt type name for the value: lpwstr, r8, i4, bool or filetime, or the
                // stored PropTypeStr when the type is Unknown.
                switch (p.PropType)
                {
                    case TDocumentCustomPropertyType.String:
                        Writer.GetDialogUrl("lpwstr", "vt", true);
                        break; 

                    case TDocumentCustomPropertyType.Double:
                        Writer.GetDialogUrl("r8", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.Long:
                        Writer.GetDialogUrl("i4", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.Boolean:
                        Writer.GetDialogUrl("bool", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.DateTime:
                        Writer.GetDialogUrl("filetime", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.Unknown:
                        Writer.GetDialogUrl(p.PropTypeStr, "vt", true);
                        break;

                    default:
                        Debug.Assert(false);
                        break;
                }

                Writer.IsText(p.Value, false);
                Writer.ClearSetting();
                Writer.ClearSetting();
            }
        }

        /// <summary>
        /// Copies the values into a new array and sorts it, so the order does not depend on
        /// dictionary iteration; pids 5, 2, 3 come out as 2, 3, 5, and equal pids fall back to an
        /// ordinal FmtId comparison.
        /// </summary>
        private TDocumentCustomProperty[] GetSortedProperties()
        {
            TDocumentCustomProperty[] ret = new TDocumentCustomProperty[PropertyDict.Values.Count];
            int i = 0;
            foreach (TDocumentCustomProperty p in PropertyDict.Values)
            {
                ret[i] = p;
                i++;
            }
            Array.Sort(ret, delegate(TDocumentCustomProperty Prop1, TDocumentCustomProperty Prop2)
                {
                    int c = Prop1.PId.CompareTo(Prop2.PId); //Sorted by PId. Fmt id is always the same, but sort covering all cases.
                    if (c != 0) return c;

                    return String.CompareOrdinal(Prop1.FmtId, Prop2.FmtId);
                });

            return ret;
        }

        /// <summary>
        /// A null or empty FmtId becomes the fixed default id; any other text is passed through
        /// without validation.
        /// </summary>
        private string FmtIdOrDefault(string FmtId)
        {
            if (String.IsNullOrEmpty(FmtId))
                return "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";

            return FmtId; //no checking for speed.
        }

        /// <summary>
        /// Returns true at the first non-Blob property, which is the case where AddPrefix has
        /// something to write; an empty collection gives false.
        /// </summary>
        internal bool RenderBody()
        {
            foreach (TDocumentCustomProperty p in PropertyDict.Values)
            {
                if (p.PropType != TDocumentCustomPropertyType.Blob) return true;
            }
            return false;
        }

		/// <summary>
		/// Returns an array of all the custom property names..
		/// </summary>
		/// <returns></returns>
		internal string[] TriggerFired()
		{
            // Names come out in the same PId order that AddPrefix uses, and nameless properties
            // appear as empty strings.
            TDocumentCustomProperty[] d = GetSortedProperties();
            string[] ret = new string[d.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = d[i].Name;
            }
            return ret;
		}

        internal TDocumentCustomProperty ItemStar3(string Name)
        {
            // A miss returns TDocumentCustomProperty.Empty, not null.
            if (Name == null) Name = "";

            TDocumentCustomProperty ret;
            if (NameDict.TryGetValue(Name, out ret)) return ret;

            return TDocumentCustomProperty.Empty;
        }

        internal void CanProcess1(string Name, TDocumentCustomPropertyType PropType, string Value, int PId)
        {
            if (Name == null) Name = "";

            // An empty Value deletes the property: the NameDict entry, plus every PropertyDict
            // entry whose name matches ignoring case. Those keys are collected first, because the
            // dictionary can't be changed while it is being enumerated.
            if (String.IsNullOrEmpty(Value))
            {
                NameDict.Remove(Name);
                List<UpdateFinished> keysToDelete = new List<UpdateFinished>();
                foreach (TDocumentCustomProperty p in PropertyDict.Values)
                {
                    if (String.Compare(p.Name, Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        keysToDelete.Add(new UpdateFinished(p.FmtId, p.PId));
                    }
                }

                foreach(UpdateFinished key in keysToDelete)
                {
                    PropertyDict.Remove(key);
                }

                return;
            }

            TDocumentCustomProperty old;
            // The old id entry is removed only if it still holds this name, so a property that has
            // since taken that FmtId and PId survives. For example, "Author" at pid 5 set again
            // with pid 7 drops the pid 5 entry.
            if (NameDict.TryGetValue(Name, out old) && PropertyDict.TryGetValue(new UpdateFinished(old.FmtId, old.PId), out TDocumentCustomProperty Stored) && string.Compare(Stored.Name, Name, StringComparison.OrdinalIgnoreCase) == 0) PropertyDict.Remove(new UpdateFinished(old.FmtId, old.PId));
            // A set property always gets the default FmtId and no link target.
            TDocumentCustomProperty p1 = new TDocumentCustomProperty(Name, FmtIdOrDefault(null), PId, (string)null, PropType, Value);
            
            NameDict[Name] = p1;
            PropertyDict[new UpdateFinished(FmtIdOrDefault(null), PId)] = p1;
        }
#endregion
    }
}
