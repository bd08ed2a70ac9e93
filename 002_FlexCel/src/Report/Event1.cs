/*
 * A case-insensitive registry of SendMailJob entries keyed by name. Enumerating it yields the
 * registered names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class Event1 : IEnumerable<string>
    {
        private readonly Dictionary<string, SendMailJob> jobs;

        internal Event1()
        {
            this.jobs = new Dictionary<string, SendMailJob>(StringComparer.OrdinalIgnoreCase);
        }

        internal void OutlineEvent()
        {
            jobs.Clear();
        }

        /// <summary>
        /// Assigning an existing name replaces its job silently. A duplicate name does not raise an
        /// error.
        /// </summary>
        internal void HandleCommand(string name, SendMailJob job)
        {
            jobs[name] = job;
        }

        /// <summary>
        /// A missing name returns null rather than raising an error, so callers must check the
        /// result.
        /// </summary>
        internal SendMailJob this[string name]
        {
            get
            {
                SendMailJob retVal = null;
                if (this.jobs.TryGetValue(name, out retVal))
                {
                    return retVal;
                }

                return null;
            }
        }

        /// <summary>
        /// The number of registered names. OutlineEvent resets it to zero.
        /// </summary>
        internal int ParsedValue { get { return this.jobs.Count; } }

        #region IEnumerable<string> Members

        /// <summary>
        /// Keys come back in the dictionary's internal order, which is not guaranteed to be the
        /// order they were added.
        /// </summary>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return this.jobs.Keys.GetEnumerator();
        }
        #endregion
        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.jobs.Keys.GetEnumerator();
        }
        #endregion
    }
}
