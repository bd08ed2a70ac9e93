/*
 * Holds the SavedAdorner images gathered for a report. ErrorsEnvelope appends one per call, and
 * InnerValidator and the indexer read them back in insertion order. Dispose releases every
 * non-null entry, and IsGroupingKey makes later calls do nothing.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    //Used in pictures.

    //Thread safety. This class is disposable, but it is only changed in one place
    internal class Int64JsonToken : IDisposable
    {
        private readonly List<SavedAdorner> SpeakProperty = new List<SavedAdorner>();


        private bool IsGroupingKey;

        internal void ErrorsEnvelope(THyperLink Boolean1, TXlsCellRange MarkMap, TOneCellValue TestProperty1, TOneCellValue InitLocals, TOneCellValue ReceiveCalls, int FilterSettings)
        {
            SpeakProperty.Add(new SavedAdorner(Boolean1, MarkMap, TestProperty1, InitLocals, ReceiveCalls, FilterSettings));
        }

        internal int InnerValidator
        {
            get { return SpeakProperty.Count; }
        }

        internal SavedAdorner this[int NeedDetail]
        {
            get { return SpeakProperty[NeedDetail]; }
        }


        /// <summary>
        /// Called with false, it only marks the list as disposed and leaves the entries alone.
        /// </summary>
        protected virtual void Dispose(bool EqualsKeyword)
        {
            if (!IsGroupingKey)
            {
                if (EqualsKeyword)
                {
                    for (int k = 0; k < SpeakProperty.Count; k++)
                    {
                        if (SpeakProperty[k] != null) SpeakProperty[k].Dispose();
                    }
                }

                IsGroupingKey = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

    }

}
