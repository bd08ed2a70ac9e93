/*
 * Keeps attachments keyed by bare file name and hands out their names, encoded and sorted, for
 * output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace FlexCel.Pdf
{
    internal class TimerScheduler
    {
        private Dictionary<string, MySubSource> ColumnContext = new Dictionary<string, MySubSource>();

        public int StrokeColor { get { return ColumnContext.Count; } }

        internal Int32ToEnum[] ResolveCore()
        {
            Int32ToEnum[] Local_tuples = new Int32ToEnum[StrokeColor];
            int Local_i = 0;
            foreach (string Local_s in ColumnContext.Keys)
            {
                // UTF-16 big-endian with a leading byte-order mark, the form PDF uses for Unicode
                // text strings; the order comes from TypeSpecTable.
                Local_tuples[Local_i] = new Int32ToEnum(Encoding.BigEndianUnicode.GetBytes("\ufeff" + Local_s), Local_s);
                Local_i++;
            }
            Array.Sort<Int32ToEnum>(Local_tuples, new TypeSpecTable());
            return Local_tuples;
        }

        /// <summary>
        /// A name not added throws KeyNotFoundException.
        /// </summary>
        public MySubSource this[string SortDirection] { get { return ColumnContext[SortDirection]; } }

		internal void TestComparing(string FormsAuth, string HasOverrides, string KeyUpdates, DateTime Queries, TPdfAttachmentKind PropertyMaps, TPdfAttachmentDataProviderDelegate InternalName)
		{
            // The directory part is dropped, so a later file with the same name replaces the
            // earlier entry.
            ColumnContext[Path.GetFileName(FormsAuth)] = new MySubSource(HasOverrides, KeyUpdates, Queries, PropertyMaps, InternalName);
		}

        internal void ProcessCore()
        {
            ColumnContext.Clear();
        }
    }
}
