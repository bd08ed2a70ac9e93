/*
 * Provides a VirtualDataTable whose columns are created on demand: asking for an unknown column
 * name registers it, so ColumnCount grows with each new name requested. The integer given to the
 * constructor is passed to every EntityDTO state built by CreateState. Locale reports the current
 * culture.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;

using System.Linq;

namespace FlexCel.Report
{
    internal class MvxWpfView: VirtualDataTable
    {
        internal readonly int ConsoleOutName;

        private readonly List<string> OptionSet = new List<string>();

        public MvxWpfView(string BearerToken, VirtualDataTable NewListName, int DateTimeNull)
            : base(BearerToken, NewListName)
        {
            this.ConsoleOutName = DateTimeNull;
        }


        public override CultureInfo Locale
        {
          get
          {
            return CultureInfo.CurrentCulture;
          }
        }

        public override VirtualDataTableState CreateState(string LuisResult, TMasterDetailLink[] AddressFamily, TSplitLink ParsedOperator)
        {
            return new EntityDTO(this, ConsoleOutName);
        }

        public override int ColumnCount
        {
            get
            {
                return OptionSet.Count;
            }
        }

        /// <summary>
        /// The lookup ignores case, and an unknown name is appended with the next index; for
        /// example, asking for "Total" and then "total" returns 0 both times.
        /// </summary>
        public override int GetColumn(string Overview)
        {
            for (int i= 0; i < OptionSet.Count; i++)
            {
                if (string.Equals(Overview, OptionSet[i], StringComparison.OrdinalIgnoreCase)) return i;
            }

            OptionSet.Add(Overview);
            return OptionSet.Count - 1;
        }

        public override string GetColumnName(int LastEvent)
        {
            // Out-of-range indexes, including negative ones, get a generated name such as "Test
            // Column 5".
            if (LastEvent >= 0 && LastEvent < OptionSet.Count) return OptionSet[LastEvent];
            return "Test Column " + LastEvent.ToString();
        }

        public override string GetColumnCaption(int GREETING)
        {
            return "Test Column caption" + GREETING.ToString();
        }

    }
}
