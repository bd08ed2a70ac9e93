/*
 * A case-insensitive table of named database parameters. Adding a name that already exists
 * replaces its parameter. Reading a missing name raises ErrSqlParameterNotFound instead of
 * returning null. Enumerating the table yields the parameter names.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using FlexCel.Core;

#endregion


namespace FlexCel.Report
{
    internal class Refund : IEnumerable<string>
    {
        private readonly Dictionary<string, IDbDataParameter> parameters;

        internal Refund()
        {
            this.parameters = new Dictionary<string,IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }

        internal void DefineConstant()
        {
            parameters.Clear();
        }

        /// <summary>
        /// Overwrites any parameter already stored under the same name, ignoring case, without
        /// raising an error.
        /// </summary>
        internal void GetHeaderSize(string name, IDbDataParameter parameter)
        {
            parameters[name] = parameter;
        }

        /// <summary>
        /// Unlike the Event1 indexer, a missing name is reported as an error rather than returned
        /// as null.
        /// </summary>
        internal IDbDataParameter this[string name]
        {
            get
            {
                IDbDataParameter retVal;
                if (!this.parameters.TryGetValue(name, out retVal))
                {
                    FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, name);
                }

                return retVal;
            }
        }

        /// <summary>
        /// The number of stored parameters. DefineConstant clears them and resets this to zero.
        /// </summary>
        internal int CurrentSchemas { get { return this.parameters.Count; } }

        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
        {
            return this.parameters.Keys.GetEnumerator();
        }
        #endregion
        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.parameters.Keys.GetEnumerator();
        }
        #endregion
    }
}
