/*
 * Holds a filtered list of XML attributes read from a source document together with a list of
 * replacement elements of type T. PrintArray writes the attributes, then each replacement, through
 * a TConstantToken. MarshalParamTo, GetFileType, TrimStart and GoToNextTab forward their arguments
 * to every non-null replacement, in list order, through the matching EraserTool hook. Autofac
 * makes a copy through MemberType, passing each replacement through OneRowTable.AssignSetting.
 * Tableize must run before PrintArray writes anything, because attributes stays null until then.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal abstract class GenContext<T> where T: EraserTool
    {
        #region Generic Block Handlers
        private NullableMapper[] attributes;
        #endregion

        protected List<T> replacements;
        internal abstract long RunTimeHandle { get; }
        internal abstract GenContext<T> MemberType();

        protected GenContext()
        {
            replacements = new List<T>();
        }

        /// <summary>
        /// Drops id, invalid, refreshOnLoad and upgradeOnRefresh from the source. An invalid="true"
        /// entry is added back only when firstEntry is true, placed first. refreshOnLoad and
        /// upgradeOnRefresh come back in PrintArray only for pictures.
        /// </summary>
        protected void Tableize(FuncLogManager sourceDoc, bool firstEntry)
        {
            List<NullableMapper> atts = new List<NullableMapper>();
            if (firstEntry) atts.Add(new NullableMapper("", "invalid", "true", ""));
            foreach (NullableMapper att in sourceDoc.ReadFile())
            {
                if (att.Kernel32 != "id" && att.Kernel32 != "invalid" && att.Kernel32 != "refreshOnLoad" && att.Kernel32 != "upgradeOnRefresh")
                {
                    atts.Add(att);
                }
            }
            attributes = atts.ToArray();
        }

        internal void PrintArray(TConstantToken setTags, string parent, bool inPicture)
        {
            // Before Tableize has run, nothing is written, not even the replacements.
            if (attributes == null) return;
            setTags.GetHotkey(parent, true);

            #region Generic Block Processing
            foreach (NullableMapper att in attributes)
            {
                // Attributes in the xmlns namespace are namespace declarations and are not written
                // as data.
                if (att.Dissoc != "http://www.w3.org/2000/xmlns/")
                {
                    // cacheId is written with the current RunTimeHandle, not the value read from
                    // the source.
                    if (att.Kernel32 == "cacheId") setTags.IsLocalUrl("cacheId", RunTimeHandle);
                    else setTags.OnAgeChanging(att.Return, att.Dissoc, att.Kernel32, att.ViewRenderers);
                }
            }
            // These two flags were removed in Tableize and are written as true only in picture
            // output.
            if (inPicture)
            {
                setTags.FindMember("refreshOnLoad", true);
                setTags.FindMember("upgradeOnRefresh", true);
            }
            #endregion

            // Replacements come after all attributes and before the closing GetPageDetails call.
            foreach (T r in replacements)
            {
                r.ParseAtt(setTags);
            }

            setTags.GetPageDetails();
        }

        internal void MarshalParamTo(TXlsCellRange R, int topLevel, int lastRow, ServiceControl parentControl)
        {
            for (int i = 0; i < replacements.Count; i++)
            {
                T v = replacements[i];
                if (v == null) continue;
                v.EnumerateKeys(R, topLevel, lastRow, parentControl);
            }
        }

        internal void GetFileType(TXlsCellRange R, int topLevel, int lastRow, ServiceControl parentControl)
        {
            for (int i = 0; i < replacements.Count; i++)
            {
                T v = replacements[i];
                if (v == null) continue;
                v.WriteNull(R, topLevel, lastRow, parentControl);
            }
        }

        internal void TrimStart(string lastPart, string lastCol)
        {
            for (int i = 0; i < replacements.Count; i++)
            {
                T v = replacements[i];
                if (v == null) continue;
                v.TrimStart(lastPart, lastCol);
            }
        }

        internal void GoToNextTab(int topLevel, int lastRow, JobKey statuses)
        {
            for (int i = 0; i < replacements.Count; i++)
            {
                T v = replacements[i];
                if (v == null) continue;
                v.ReadLocals(topLevel, lastRow, statuses);
            }

        }

        /// <summary>
        /// The copy comes from MemberType, so it has the concrete subclass type. Null replacements
        /// are dropped and not copied as null. The attributes array is new but holds the same
        /// entries.
        /// </summary>
        internal virtual GenContext<T> Autofac(ServiceControl parentControl)
        {
            GenContext<T> ret = MemberType();
            for (int i = 0; i < replacements.Count; i++)
            {
                T v = replacements[i];
                if (v == null) continue;
                ret.replacements.Add((T)(OneRowTable.AssignSetting(v, parentControl)));
            }

            #region Generic Block Processing
            if (attributes != null)
            {
                ret.attributes = new NullableMapper[attributes.Length];
                for (int i = 0; i < attributes.Length; i++)
                {
                    ret.attributes[i] = attributes[i];
                }
            }
            #endregion

            return ret;
        }
    }
}
