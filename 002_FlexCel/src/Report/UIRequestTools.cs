/*
 * Holds a list of GenContext items and forwards each call to every non-null item in list order, so
 * one call reaches every replacement of every context. Clone copies the list item by item through
 * Autofac, keeping null entries in place so positions match.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class UIRequestTools<K, T> where K: EraserTool where T: GenContext<K>
    {
        private readonly List<T> variables;
        internal UIRequestTools()
        {
            variables = new List<T>();
        }

        /// <summary>
        /// Returns the live list, not a copy; callers fill it directly and changes show up in the
        /// forwarding methods.
        /// </summary>
        internal List<T> Variables { get { return variables; } }

        internal void MarshalParamTo(TXlsCellRange R, int topLevel, int lastRow, ServiceControl parentControl)
        {
            for (int i = 0; i < variables.Count; i++)
            {
                T v = variables[i];
                if (v == null) continue;
                v.MarshalParamTo(R, topLevel, lastRow, parentControl);
            }
        }

        internal void GetFileType(TXlsCellRange R, int topLevel, int lastRow, ServiceControl parentContro)
        {
            for (int i = 0; i < variables.Count; i++)
            {
                T v = variables[i];
                if (v == null) continue;
                v.GetFileType(R, topLevel, lastRow, parentContro);
            }
        }

        internal void TrimStart(string lastPart, string lastCol)
        {
            for (int i = 0; i < variables.Count; i++)
            {
                T v = variables[i];
                if (v == null) continue;
                v.TrimStart(lastPart, lastCol);
            }
        }

        /// <summary>
        /// Null elements are copied as null.
        /// </summary>
        internal virtual void Clone(UIRequestTools<K, T> clone, ServiceControl parentControl)
        {
            // Appends to clone's list, so clone should start empty to end up as an exact copy.
            for (int i = 0; i < variables.Count; i++)
            {
                clone.variables.Add(variables[i] == null ? default(T) : (T)variables[i].Autofac(parentControl));
            }
        }

        internal void GoToNextTab(int topLevel, int lastRow, JobKey statuses)
        {
            for (int i = 0; i < variables.Count; i++)
            {
                T v = variables[i];
                if (v == null) continue;
                v.GoToNextTab(topLevel, lastRow, statuses);
            }
        }
    }
}
