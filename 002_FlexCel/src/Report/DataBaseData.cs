/*
 * Describes a database source for a report and a set of named SQL parameters. HttpFile holds
 * either a data adapter or a command, together with a culture and a flag. _COR_VERSION keeps
 * parameters by name, ignoring letter case. Parameters are added or replaced through one method
 * and read through an indexer that raises ErrSqlParameterNotFound for unknown names. The set can
 * be cleared, counted and enumerated by name.
 */
using System;

namespace FlexCel.Report
{
    internal class HttpFile
    {
        internal System.Data.IDbDataAdapter Property1;
        internal System.Data.IDbCommand BinDirectory;
        internal System.Globalization.CultureInfo Projector;
		internal bool MachineName;

        /// <summary>
        /// Each constructor sets only one of the adapter and command fields, and the other stays
        /// null.
        /// </summary>
        internal HttpFile(System.Data.IDbDataAdapter Aggregator, System.Globalization.CultureInfo TitleBar, bool InternalTcpIp)
        {
            Property1 = Aggregator;
            Projector = TitleBar;
			MachineName = InternalTcpIp;
        }

        internal HttpFile(System.Data.IDbCommand MediaPath, System.Globalization.CultureInfo PreviousLine, bool ImExplicit)
        {
            BinDirectory = MediaPath;
            Projector = PreviousLine;
			MachineName = ImExplicit;
        }



    }


    internal class _COR_VERSION : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<string>
    {
        private readonly System.Collections.Generic.Dictionary<string, System.Data.IDbDataParameter> Parmcount;


        internal _COR_VERSION()
        {
            Parmcount = new System.Collections.Generic.Dictionary<string, System.Data.IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }

        internal void SetIdGenerator()
        {
            Parmcount.Clear();
        }

        /// <summary>
        /// Assigning by key replaces any parameter already stored under the same name in any letter
        /// case, so duplicates never raise.
        /// </summary>
        internal void TestNullKey(string EmptyMember, System.Data.IDbDataParameter TomorrowLower)
        {
            Parmcount[EmptyMember] = TomorrowLower;
        }

        internal System.Data.IDbDataParameter this[string IsExtracted]
        {
            get
            {
                System.Data.IDbDataParameter idp;
                if (!Parmcount.TryGetValue(IsExtracted, out idp))
                    Core.FlxMessages.ThrowException(Core.FlxErr.ErrSqlParameterNotFound, IsExtracted);
                return idp;
            }
        }



        internal int NewEndDate
        {
            get
            {
                return Parmcount.Count;
            }
        }
        
        #region IEnumerator;
        /// <summary>
        /// Enumeration yields parameter names, not parameter objects, and the indexer gives the
        /// object for each name.
        /// </summary>
        public System.Collections.Generic.IEnumerator<string> GetEnumerator()
        {
            return Parmcount.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Parmcount.Keys.GetEnumerator();
        }
        #endregion

    }
}
