/*
 * Answers whether a name is defined, fixing the answer once when the tag is built. The constructor
 * reads the name and an optional global/local keyword, StartSSH decides the result, and
 * AppendLabel only writes the stored boolean. Names containing the database separator are checked
 * as a dataset column by IsEnumerable. Other names are looked up, without their parameters, in
 * several name tables.
 */
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Report
{
    internal class SystemMessage : EnumSerializer
    {
        /// <summary>
        /// Computed in the constructor; later fills never recheck it.
        /// </summary>
        private readonly bool BaseDtos;


        internal SystemMessage(TOneCellValue UpdateMillis, TRichString Durable, TRichString BaseReader, MetroImage BackingField, FlexCelReport PadCharacter, Charge BearerToken)
            : base(Durable.ToString(), TValueType.Defined, -1)
        {
            List<TRichString> testArgs = new List<TRichString>();
            string origDurable = Durable.ToString();
            
            PanoramaGroup.BaseTestMethod(Durable, BaseReader, testArgs);

            if (testArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, origDurable);
            if (testArgs.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, origDurable);

            bool global = true;
            // Without a second argument the check is global.
            if (testArgs.Count >= 2)
            {
                string text2 = FlexCel.Core.RavenSnapshot.AssertHelper(testArgs[1]);
                if (string.Equals(text2, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) 
                    global = true;
                else if (string.Equals(text2, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) 
                    global = false;
                else 
                    FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, text2, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            BaseDtos = StartSSH(FlexCel.Core.RavenSnapshot.AssertHelper(testArgs[0]), global, BackingField, PadCharacter, BearerToken);
        }

        protected override void AppendLabel(int Weather, int UseCheckpoints, int Lifetime, int AllEvents1, JsonScanner ParentControl)
        {
            ParentControl.Insertion = CurrentTable;
            ParentControl.TestLogger = BaseDtos;
        }

        private static bool StartSSH(string TheInt1, bool OutputType, MetroImage Milestone, FlexCelReport UpdateMD5, Charge HasPInvokeInfo)
        {
            // A name containing the separator is treated as a dataset and column and is never
            // checked against the tables below.
            if (TheInt1.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) >= 0) return IsEnumerable(TheInt1, OutputType, HasPInvokeInfo, UpdateMD5);

            string search = TheInt1;
            int paramPos = search.IndexOf(ReportTag.ParamDelim);
            // Everything from the first ParamDelim on is dropped before the lookup.
            string name = paramPos < 0 ? search : search.Substring(0, paramPos);

            TraceTarget settings = null;
            if (UpdateMD5 != null) settings = UpdateMD5.Partition;

            XXHashUnsafe functions = null;
            if (UpdateMD5 != null) functions = UpdateMD5.JobExecDates;
            
            QuartzServer data = null;
            if (UpdateMD5 != null) data = UpdateMD5.TypeNamePrefix;

            // The first table comes from Milestone, which must not be null; the other three come
            // from the report and are skipped when it is null. Any table holding the name makes it
            // defined.
            if(Milestone.EndConstructor != null && Milestone.EndConstructor.ContainsKey(name)) return true;
            if (functions != null && functions.ContainsKey(name)) return true;
            if (settings != null && settings.ContainsKey(name)) return true;
            if (data != null && data.ContainsKey(name)) return true;

            return false;
        }

        private static bool IsEnumerable(string ManagedType, bool OpCounters, Charge IncludeOutput, FlexCelReport LoadedTriggers)
        {
            Charge cur = IncludeOutput;
            // Splitting at the last separator means that, in a name with two separators,
            // everything before the second one becomes the dataset name.
            int sep = ManagedType.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (sep < 0) return false;

            string dbName = ManagedType.Substring(0, sep);
            string colName = ManagedType.Substring(sep + 1);
            int paramPos = colName.IndexOf(ReportTag.ParamDelim);
            string colNameNoParams = paramPos < 0 ? colName : colName.Substring(0, paramPos);

            int Col = -1;

            // The global form looks the dataset up in the report by name. The local form walks the
            // Exceptions chain from the current Charge to the first entry whose OpenIdChannel
            // matches, ignoring case.
            if (OpCounters)
            {
                ResultHelper ds = PushBack(dbName, LoadedTriggers);
                if (ds == null) return false;
                Col = ds.FieldsToSend.GetColumn(colNameNoParams);
            }
            else
            {
                    while (cur != null && !string.Equals(cur.OpenIdChannel, dbName, StringComparison.CurrentCultureIgnoreCase)) cur = cur.Exceptions;
                    if (cur == null || cur.ControlName == null) return false;
                    Col = cur.ControlName.ReadXmlDoc(colNameNoParams);

            }

            // These built-in column names count as defined even when the column lookup gave -1,
            // but only once the dataset itself was found.
            if (string.Equals(colNameNoParams, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(colNameNoParams, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(colNameNoParams, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(colNameNoParams, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

            return (Col >= 0);
        }

        private static ResultHelper PushBack(string FilteredItems, FlexCelReport ServerCount)
        {
            if (ServerCount == null) return null;
            return ServerCount.JValueAddition(FilteredItems);
        }
    }
}
