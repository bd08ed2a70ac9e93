/*
 * Holds a name, a value type and an integer for a report step and binds them into a BindResult.
 * RemoveHistory first looks up a table by name through Prepare1, then runs the overridable
 * SetStrictMode. It writes the resulting Aspect34 back to that table and relocates. The virtual
 * members return neutral defaults for subclasses to override.
 */
using System;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Report
{
    internal class Require: IDisposable
	{
		#region Private Members
        internal TValueType Tabbed;
        internal int NotReady;
        internal string InvertedList;
		#endregion

        internal Require(string Exceptions, TValueType RepeatCount, int KeepFileOpen)
        {
            InvertedList = Exceptions;
            Tabbed = RepeatCount;
            NotReady = KeepFileOpen;
        }

        /// <summary>
        /// Returns null when Prepare1 is null. Otherwise the lookup uses Aspect34 as it is before
        /// SetStrictMode clears it, and BitwiseAnd is called after the lookup.
        /// </summary>
        private SortedTable GetDbProvider(BindResult HasYield)
        {
            SortedTable Result = null;
            if (HasYield.Prepare1 != null)
            {
                //table
                Result = HasYield.Prepare1.TryDeleteTopic(InvertedList, HasYield.Aspect34);

                HasYield.Prepare1.BitwiseAnd();
            }

            return Result;
        }

        /// <summary>
        /// The default binding clears Aspect34 and takes the value type from Tabbed.
        /// </summary>
        internal void Descending(BindResult JustAInt32)
        {
            JustAInt32.Aspect34 = null;
            JustAInt32.EvalContext = Tabbed;
        }

        protected virtual void SetStrictMode(int NoWildcardUri, int IsZero, int SelectedFolder, int SnapshotTime, BindResult IsMainAssembly)
        {
            Descending(IsMainAssembly);
        }

        /// <summary>
        /// The table must be fetched before SetStrictMode runs, because the default SetStrictMode
        /// nulls Aspect34 that the lookup needs.
        /// </summary>
        internal void RemoveHistory(int CreatedOn, int InvalidSlug, int OneTimeMode, int TextAlignment, BindResult ComboBox)
        {            
            SortedTable t = GetDbProvider(ComboBox);

            SetStrictMode(CreatedOn, InvalidSlug, OneTimeMode, TextAlignment, ComboBox);
            
            // The write-back and Relocate happen only when a table was found.
            if (t != null)
            {
                t.UserUpdated = ComboBox.Aspect34;
                ComboBox.Prepare1.Relocate();
            }
        }

        #region Process Optional Params
        internal virtual TOneCellValue IsLoadLine(int TestCollection, int KeepTemp, int CommandMode, int SpaceAsPlus, JobDetailImpl EventLogHTML, int NameChanged)
        {
            return null;
        }

        #endregion

        #region Create Precalculated Data
        /// <summary>
        /// The base value is 1.
        /// </summary>
        internal virtual int QueueResize()
        {
            return 1;
        }

        internal virtual FieldSpec ParseOnUnix()
        {
            return null;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the object and optionally disposes of the managed resources.
        /// </summary>
        /// <param name="RestCMD">true to release both managed and unmanaged resources; false to release only unmanaged resources</param>
        protected virtual void Dispose(bool RestCMD)
        {
        }

        #endregion
    }
}
