/*
 * Holds a list of strings, a one-based cell address, a numeric id, a name and an attribute array.
 * Two methods move the stored address: each is skipped unless the record's Ptrmode equals its
 * WowBuffer. Otherwise the address becomes a zero-based one-cell range, AddressOp is called on it
 * with the given range and counts, and the range's top-left cell is read back as the new address.
 * The third method builds a copy that gets a fresh id from the helper's counter.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Model5
    {
        internal void AddDevice(string MaximumLength)
        {
            ScrollViewer.Add(MaximumLength);
        }

        internal void x7b8ddacc2f35465bb9d30099ad906af6(TXlsCellRange TimeFormatDays, int DefaultLabel, int SomeValuefff, HorzJoinRec IsEndElement)
        {
            if (IsEndElement.Ptrmode != IsEndElement.WowBuffer) return;

            // Row and Col are one-based while TXlsCellRange is zero-based, hence the -1 here and
            // the +1 when the address is written back.
            TXlsCellRange AutoMode = new TXlsCellRange(ThreadPattern.Row - 1, ThreadPattern.Col - 1, ThreadPattern.Row - 1, ThreadPattern.Col - 1);
            AddressOp.AreSame(AutoMode, TimeFormatDays, DefaultLabel, SomeValuefff);
            ThreadPattern.Row = AutoMode.Top + 1;
            ThreadPattern.Col = AutoMode.Left + 1;
        }

        internal void rf6bc10880def424ea971761f2342eb8d(TXlsCellRange TenantId, int ControllerType, int AsGuid, HorzJoinRec SuperProp)
        {
            if (SuperProp.Ptrmode != SuperProp.WowBuffer) return;

            TXlsCellRange InText = new TXlsCellRange(ThreadPattern.Row - 1, ThreadPattern.Col - 1, ThreadPattern.Row - 1, ThreadPattern.Col - 1);
            // The same round trip as in the previous method, but through CreateTextMap with the
            // extra argument 1.
            AddressOp.CreateTextMap(InText, TenantId, ControllerType, AsGuid, 1);
            ThreadPattern.Row = InText.Top + 1;
            ThreadPattern.Col = InText.Left + 1;
        }

        internal Model5 z5a3ca60ef66c455abb5d5cbd91e45485(HorzJoinRec TestCollection)
        {
            Model5 NewMethodCalls = new Model5();
            NewMethodCalls.NButton = NButton;
            if (Retval != null)
            {
                // The copy gets its own array, although its elements are the same objects as in
                // the source.
                NewMethodCalls.Retval = new TXlsxAttribute[Retval.Length];
                Array.Copy(Retval, 0, NewMethodCalls.Retval, 0, Retval.Length);
            }
            NewMethodCalls.ScrollViewer.Capacity = ScrollViewer.Capacity;
            foreach (string JconfigFilename in ScrollViewer)
            {
                NewMethodCalls.ScrollViewer.Add(JconfigFilename);
            }

            // The id is not copied. A fresh number from the helper's counter is taken instead, so
            // the copy and the source have different ids.
            HashSetHelper IndexOptions = TestCollection.UpperCase.Vshape; NewMethodCalls.IsReadMode = IndexOptions.TestIntCtor();		
            NewMethodCalls.ThreadPattern = ThreadPattern.Clone();
            return NewMethodCalls;
        }

        #region Variables
        internal readonly List<String> ScrollViewer = new List<string>();

        internal TCellAddress ThreadPattern = new TCellAddress();
        /// <summary>
        /// Stays -1 until an id is assigned.
        /// </summary>
        internal Int32 IsReadMode = -1;
        internal String NButton;
        internal TXlsxAttribute[] Retval;
        #endregion

    }

}
