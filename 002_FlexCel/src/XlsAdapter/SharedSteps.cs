/*
 * Keeps document custom properties in two dictionaries that point to the same objects: Steps is
 * keyed by format id and property id, and Channel is keyed by name, ignoring case. The two add
 * methods and WriteItems update both. Explain reads by name, while GetExpectedSet, AsInsert and
 * SaveContext work from Steps. Both outputs are ordered by property id and then by format id, so
 * they do not depend on insertion order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class SharedSteps 
	{
        /// <summary>
        /// Holds one entry per format id and property id pair; a later add with the same pair
        /// replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<DynamicSchema, TDocumentCustomProperty> Steps = new Dictionary<DynamicSchema, TDocumentCustomProperty>();
        /// <summary>
        /// Name lookup ignores case, so "Author" and "AUTHOR" share an entry.
        /// </summary>
        private readonly Dictionary<string, TDocumentCustomProperty> Channel = new Dictionary<string, TDocumentCustomProperty>(StringComparer.OrdinalIgnoreCase);

        internal void GetNextSmaller(string IsSynchronized, string InnerException, int Stop, string IsInSync, TDocumentCustomPropertyType Rows, string FileExists)
        {
            // A null name is stored as the empty string, and a missing format id becomes the
            // default GUID from JoinTest.
            IsSynchronized = IsSynchronized ?? "";
            InnerException = JoinTest(InnerException);
            TDocumentCustomProperty Deleter = new TDocumentCustomProperty(IsSynchronized, InnerException, Stop, IsInSync, Rows, FileExists);
            Steps[new DynamicSchema(InnerException, Stop)] = Deleter;
            Channel[IsSynchronized] = Deleter;
        }

        internal void HandleSort(string Length, string TextPower2, int Int16, string DeviceWidth, TDocumentCustomPropertyType ConnectError, string Read, string TargetParameterInfos)
        {
            Length = Length ?? "";
            TextPower2 = JoinTest(TextPower2);
            TDocumentCustomProperty Deleter = new TDocumentCustomProperty(Length, TextPower2, Int16, DeviceWidth, ConnectError, Read, TargetParameterInfos);
            Steps[new DynamicSchema(TextPower2, Int16)] = Deleter;
            Channel[Length] = Deleter;
        }

        internal void GetExpectedSet(ModuleRefProps DetachmentTime)
        {
            // Starts at -1, so the first property never counts as a repeat, since its id is at
            // least 2 once checked.
            int Addition = -1;
            string Player = null;
            foreach (TDocumentCustomProperty Customer in TestInt64Shell())
            {
                // Ids below 2 throw before anything is written for that property.
                if (Customer.PId  < 2)
                    XlsMessages.ThrowException(XlsErr.ErrCustomPropIdInvalid, new object[] { Customer.PId, Customer.Name });

                // Sorting places equal id pairs next to each other, so comparing with the previous
                // property is enough to find repeats.
                if (Addition == Customer.PId && Player == Customer.FmtId) 
                    XlsMessages.ThrowException(XlsErr.ErrCustomPropIdRepeated, new object[] { Addition });

                Addition = Customer.PId;
                Player = Customer.FmtId;

                // Each property is written as an element carrying pid, fmtid and linkTarget, plus
                // name when it is not empty. It then gets a type child such as lpwstr or i4,
                // followed by its value.
                DetachmentTime.ReadVariables("property", true);
                if (!string.IsNullOrEmpty(Customer.Name)) DetachmentTime.GetPosition("name", Customer.Name);
                DetachmentTime.GetNodeAt("pid", Customer.PId);
                DetachmentTime.GetPosition("fmtid", Customer.FmtId);
                DetachmentTime.GetPosition("linkTarget", Customer.LinkTarget);

                switch (Customer.PropType)
                {
                    case TDocumentCustomPropertyType.String:
                        DetachmentTime.ExecuteNext("lpwstr", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.Double:
                        DetachmentTime.ExecuteNext("r8", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.Long:
                        DetachmentTime.ExecuteNext("i4", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.Boolean:
                        DetachmentTime.ExecuteNext("bool", "vt", true);
                        break;

                    case TDocumentCustomPropertyType.DateTime:
                        DetachmentTime.ExecuteNext("filetime", "vt", true);
                        break;

                    // Unknown types use the stored type name as the element name; a type outside
                    // these cases writes no type child.
                    case TDocumentCustomPropertyType.Unknown:
                        DetachmentTime.ExecuteNext(Customer.PropTypeStr, "vt", true);
                        break;
                }
                DetachmentTime.ExistsImpl(Customer.Value, false);
                DetachmentTime.NestedGenerics();
                DetachmentTime.NestedGenerics();

            }
        }
        private TDocumentCustomProperty[] TestInt64Shell()
        {
            // Copies the values and sorts them by PId, then by FmtId using ordinal comparison. For
            // example, entries (3, B), (2, A), (3, A) come out as (2, A), (3, A), (3, B).
            TDocumentCustomProperty[] Returnvalue = new TDocumentCustomProperty[Steps.Values.Count];
            int i = 0;
            foreach (TDocumentCustomProperty Expression in Steps.Values)
            {
                Returnvalue[i] = Expression;
                i++;
            }

            Array.Sort(Returnvalue, delegate(TDocumentCustomProperty DnsSafeHost, TDocumentCustomProperty AsBsonValue)
                {
                    int pId = DnsSafeHost.PId.CompareTo(AsBsonValue.PId);
                    if (pId != 0) return pId;
                    return string.CompareOrdinal(DnsSafeHost.FmtId, AsBsonValue.FmtId);
                });
            return Returnvalue;
        }

        private string JoinTest(string InTimer)
        {
            // Null or empty format ids get this fixed default GUID string.
            if (string.IsNullOrEmpty(InTimer)) return "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
            return InTimer;
        }

        internal bool SaveContext()
        {
            return Steps.Count > 0;
        }

        internal string[] AsInsert()
        {
            TDocumentCustomProperty[] PropList = TestInt64Shell();
            string[] Returnvalue = new string[PropList.Length];
            for (int i = 0; i < Returnvalue.Length; i++)
            {
                Returnvalue[i] = PropList[i].Name;
            }
            return Returnvalue;
        }

        internal TDocumentCustomProperty Explain(string NetworkInterface)
        {
            NetworkInterface = NetworkInterface ?? "";
            TDocumentCustomProperty Returnvalue;
            // A name that is unknown or null returns TDocumentCustomProperty.Empty rather than
            // null.
            if (Channel.TryGetValue(NetworkInterface, out Returnvalue)) return Returnvalue;
            return TDocumentCustomProperty.Empty;
        }

        internal void WriteItems(string ConnectionId, TDocumentCustomPropertyType Mobile, string LocalIP, int HttpPort)
        {
            ConnectionId = ConnectionId ?? "";
            // A null or empty value deletes the property: it is removed from Channel and from
            // every Steps entry whose name matches, ignoring case.
            if (string.IsNullOrEmpty(LocalIP))
            {
                Channel.Remove(ConnectionId);
                // Keys are collected first because a Dictionary cannot be changed while it is
                // being enumerated.
                List<DynamicSchema> Matched = new List<DynamicSchema>();
                foreach (TDocumentCustomProperty Customer in Steps.Values)
                {
                    if (string.Compare(Customer.Name, ConnectionId, StringComparison.OrdinalIgnoreCase) == 0)
                        Matched.Add(new DynamicSchema(Customer.FmtId, Customer.PId));
                }

                foreach (DynamicSchema Rectangle in Matched)
                {
                    Steps.Remove(Rectangle);
                }

            }
            else
            {
                TDocumentCustomProperty OldCustomer;
                if (Channel.TryGetValue(ConnectionId, out OldCustomer))
                {
                    // The id entry may since hold another property (same FmtId and PId, other
                    // name); that one stays.
                    DynamicSchema OldKey = new DynamicSchema(OldCustomer.FmtId, OldCustomer.PId);
                    TDocumentCustomProperty Stored;
                    if (Steps.TryGetValue(OldKey, out Stored) && string.Compare(Stored.Name, ConnectionId, StringComparison.OrdinalIgnoreCase) == 0)
                        Steps.Remove(OldKey);
                }
                // The new property uses the default format id with HttpPort as its id, and
                // replaces any Steps entry on that pair. If that entry had a different name, it is
                // then left only in Channel.
                TDocumentCustomProperty Deleter = new TDocumentCustomProperty(ConnectionId, JoinTest(null), HttpPort, null, Mobile, LocalIP);
                Channel[ConnectionId] = Deleter;
                Steps[new DynamicSchema(JoinTest(null), HttpPort)] = Deleter;
            }    
        }
	}
}
