/*
 * Keeps custom document properties in two maps that hold the same objects: one keyed by format id
 * and pid, one keyed by name ignoring case. CreateIntent and SetCulture add entries, PassesSource
 * sets or deletes a property by name, and ValidateNull looks one up by name. AddEdgeToSEL,
 * TestUpdate and LogOnAsync read the properties sorted by pid and then format id. Every method
 * that changes the maps updates both of them, so that a lookup by name and the sorted output
 * agree.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CalendarSkill
	{
	    #region Variables
        /// <summary>
        /// Ordered output and duplicate checks read this map. Two properties with the same format
        /// id and pid cannot both be stored here.
        /// </summary>
        private readonly Dictionary<ParentDto, TDocumentCustomProperty> KeyField = new Dictionary<ParentDto, TDocumentCustomProperty>();
        /// <summary>
        /// Name lookups and replacements use this map. Keys compare ignoring case, so "Author" and
        /// "author" are the same entry.
        /// </summary>
        private readonly Dictionary<string, TDocumentCustomProperty> ExecuteImpl = new Dictionary<string, TDocumentCustomProperty>(StringComparer.OrdinalIgnoreCase);
	    #endregion

        #region Methods

        /// <summary>
        /// A null name is stored as "", and an empty or null format id gets the default from
        /// DoSomething. Adding to a key that is already in either map overwrites that entry. Any
        /// older entry under a different key stays where it is.
        /// </summary>
        internal void CreateIntent(string ScopeCompleted, string UserHeaders, int BrushWidth, string DefaultLocator, TDocumentCustomPropertyType IsCount, string QBitCount)
        {
            if (ScopeCompleted == null) ScopeCompleted = "";
            UserHeaders = DoSomething(UserHeaders);
            TDocumentCustomProperty Prop = new TDocumentCustomProperty(ScopeCompleted, UserHeaders,BrushWidth, DefaultLocator, IsCount, QBitCount);
            KeyField[new ParentDto(UserHeaders, BrushWidth)] = Prop;
            ExecuteImpl[ScopeCompleted] = Prop;
        }

        /// <summary>
        /// Works like CreateIntent but passes one extra string (AddComments) to the property
        /// constructor.
        /// </summary>
        internal void SetCulture(string TypeSystem, string AttendeeCount, int EscapedValue, string BoolValue, TDocumentCustomPropertyType LowestSeqNo, string SpaRoom15, string AddComments)
        {
            TypeSystem = TypeSystem == null ? "" : TypeSystem;
            AttendeeCount = DoSomething(AttendeeCount);
            TDocumentCustomProperty Prop = new TDocumentCustomProperty(TypeSystem, AttendeeCount, EscapedValue, BoolValue, LowestSeqNo, SpaRoom15, AddComments);
            KeyField[new ParentDto(AttendeeCount, EscapedValue)] = Prop;
            ExecuteImpl[TypeSystem] = Prop;
        }

        /// <summary>
        /// The sort from LogOnAsync puts equal pid and format id pairs next to each other, so
        /// comparing each property with the previous one finds repeats. Blob properties are skipped
        /// and do not change the previous values.
        /// </summary>
        internal void AddEdgeToSEL(StatController RequiredInput)
        {
            int PreviousPid = -1;
            string PreviousFmtId = null;
            foreach (TDocumentCustomProperty Prop in LogOnAsync())
            {
                if (Prop.PropType == TDocumentCustomPropertyType.Blob) continue;
                // Any pid below 2 is rejected, for example pid 0 or 1.
                if (Prop.PId < 2) XlsMessages.ThrowException(XlsErr.ErrCustomPropIdInvalid, Prop.PId, Prop.Name);
                if (PreviousPid == Prop.PId && PreviousFmtId == Prop.FmtId)
                {
                    XlsMessages.ThrowException(XlsErr.ErrCustomPropIdRepeated, PreviousPid);
                }
                PreviousPid = Prop.PId;
                PreviousFmtId = Prop.FmtId;

                RequiredInput.ResetColor("property", true);
                // The "name" value is written only when the name is not null or empty.
                if (!String.IsNullOrEmpty(Prop.Name)) RequiredInput.AsyncGet("name", Prop.Name);
                RequiredInput.GetCref("pid", Prop.PId);
                RequiredInput.AsyncGet("fmtid", Prop.FmtId);
                RequiredInput.AsyncGet("linkTarget", Prop.LinkTarget);
                switch (Prop.PropType)
                {
                    case TDocumentCustomPropertyType.String: RequiredInput.FindVariable("lpwstr", "vt", true); break;
                    case TDocumentCustomPropertyType.Double:
                        RequiredInput.FindVariable("r8", "vt", true); break;
                    case TDocumentCustomPropertyType.Long:
                        RequiredInput.FindVariable("i4", "vt", true); break;
                    case TDocumentCustomPropertyType.Boolean:
                        RequiredInput.FindVariable("bool", "vt", true); break;
                    case TDocumentCustomPropertyType.DateTime:
                        RequiredInput.FindVariable("filetime", "vt", true); break;
                    case TDocumentCustomPropertyType.Unknown:
                        // For Unknown types, the type string stored on the property is written as
                        // is in place of a fixed tag.
                        RequiredInput.FindVariable(Prop.PropTypeStr, "vt", true); break;
                }

                RequiredInput.WriteBySize(Prop.Value, false);
                RequiredInput.CreateJson();
                RequiredInput.CreateJson();                
            }
        }


        /// <summary>
        /// Copies the map values into an array and sorts them by pid, then by ordinal format id.
        /// For example, (3,"B"), (2,"Z"), (3,"A") sorts to (2,"Z"), (3,"A"), (3,"B"). An empty map
        /// gives an empty array.
        /// </summary>
        private TDocumentCustomProperty[] LogOnAsync()
        {
            TDocumentCustomProperty[] OrderedDocProps = new TDocumentCustomProperty[KeyField.Values.Count];
            int i = 0;
            foreach (TDocumentCustomProperty Prop in KeyField.Values)
            {
                OrderedDocProps[i] = Prop;
                checked {++i;}
            }

            Array.Sort(OrderedDocProps, delegate(TDocumentCustomProperty Prop1, TDocumentCustomProperty Prop2)
                {
                    int pidCompare = Prop1.PId.CompareTo(Prop2.PId);
                    if (pidCompare != 0)
                    {
                        return pidCompare;
                    }
                    else
                    {
                        return String.CompareOrdinal(Prop1.FmtId, Prop2.FmtId);
                    }
                });
            return OrderedDocProps;
        }

        /// <summary>
        /// Returns a fixed default format id when the given id is null or empty. Otherwise it
        /// returns the id unchanged.
        /// </summary>
        private string DoSomething(string CanonicalID)
        {
            if (String.IsNullOrEmpty(CanonicalID))
            {
                return "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
            }
            return CanonicalID;
        }

        /// <summary>
        /// Returns true as soon as it finds a property that is not a Blob. It returns false when
        /// the map is empty or holds only Blobs.
        /// </summary>
        internal bool SameSign()
        {
            foreach (TDocumentCustomProperty Prop in KeyField.Values)
            {
                if (Prop.PropType != TDocumentCustomPropertyType.Blob) return true;
            }
            return false;
        }

        /// <summary>
        /// Includes Blob properties, and names come back in the same pid order that AddEdgeToSEL
        /// uses.
        /// </summary>
        internal string[] TestUpdate()
        {
            TDocumentCustomProperty[] OrderedProps = LogOnAsync();
            string[] Names = new string[OrderedProps.Length];
            for (int i = 0; i < Names.Length; i++)
            {
                Names[i] = OrderedProps[i].Name;
            }
            return Names;
        }
        
        /// <summary>
        /// Returns TDocumentCustomProperty.Empty, not null, when no property has this name.
        /// </summary>
        internal TDocumentCustomProperty ValidateNull(string MultiMedia)
        {
            if (MultiMedia == null) MultiMedia = "";
            TDocumentCustomProperty Prop;
            return ExecuteImpl.TryGetValue(MultiMedia, out Prop) ? Prop : TDocumentCustomProperty.Empty;
        }

        internal void PassesSource(string CorModule2, TDocumentCustomPropertyType IsApproved, string MsDateLocal, int ProxyFormat)
        {
            if (CorModule2 == null) CorModule2 = "";
            // A null or empty value means delete. The name entry is removed, and so is every pid
            // entry whose name matches ignoring case.
            if (String.IsNullOrEmpty(MsDateLocal))
            {
                ExecuteImpl.Remove(CorModule2);
                List<ParentDto> ToRemove = new List<ParentDto>();
                foreach (TDocumentCustomProperty Prop in KeyField.Values)
                {
                    if (String.Compare(Prop.Name, CorModule2, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ToRemove.Add(new ParentDto(Prop.FmtId, Prop.PId));
                    }
                }
                
                foreach (ParentDto r in ToRemove) KeyField.Remove(r);
            }
            else
            {
                TDocumentCustomProperty OldProp;
                // The old pid entry is removed only if it still holds a property with this name.
                // If another property has since taken that key, it is kept.
                if (ExecuteImpl.TryGetValue(CorModule2, out OldProp) && KeyField.TryGetValue(new ParentDto(OldProp.FmtId, OldProp.PId), out TDocumentCustomProperty Stored) && string.Compare(Stored.Name, CorModule2, StringComparison.OrdinalIgnoreCase) == 0) KeyField.Remove(new ParentDto(OldProp.FmtId, OldProp.PId));
                // The new property always uses the default format id, the given pid and a null
                // link target.
                TDocumentCustomProperty Prop = new TDocumentCustomProperty(CorModule2, DoSomething(null), ProxyFormat, null, IsApproved, MsDateLocal);
                ExecuteImpl[CorModule2] = Prop;
                KeyField[new ParentDto(DoSomething(null), ProxyFormat)] = Prop;
            }
        }
        #endregion
    }
}
