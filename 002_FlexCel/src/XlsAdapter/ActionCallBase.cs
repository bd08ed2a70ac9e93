/*
 * Wraps a list of items with two flags. Every mutator sets forceApply. SubscribeCore sorts the
 * list with cellComparer and sets firstApply, and Add clears firstApply again. GetAttributes and
 * FocusNode pass their arguments on to each item in list order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ActionCallBase<T> where T: SubDictionary
    {
        protected List<T> connections;
        protected IComparer<T> cellComparer;
        protected bool firstApply;
        /// <summary>
        /// Not set in the constructor, so it starts false until the first change.
        /// </summary>
        protected bool forceApply;


        internal ActionCallBase()
        {
            firstApply=false;
            connections=new List<T>();
        }

        internal void NotNullOrEmpty(T value)
        {
            connections.Add(value);
            // An appended item is not placed by cellComparer, so the firstApply state set by
            // SubscribeCore is cleared.
            firstApply=false;
            forceApply = true;
        }

        internal void ReadMaxKey(int index, T value)
        {
            // Unlike Add, inserting leaves firstApply unchanged; index may equal SecretColumn to
            // append, and List.Insert throws beyond that.
            connections.Insert(index, value);
            forceApply = true;
        }

        protected void OnDetaching(T value, int index)
        {
            connections[index]=value;
            forceApply = true;
        }

        internal T this[int index]
        {
            get
            {
                return connections[index];
            }
            set
            {
                OnDetaching(value,index);
            }
        }

        internal int SecretColumn
        {
            get
            {
                return connections.Count;
            }
        }

        internal void GetAttributes(TXlsCellRange cr, int height, int border, MongoDefaults wb, bool autoFit)
        {
            // SecretColumn is read again on every pass, so the bound follows the current list
            // count.
            for (int i=0; i<SecretColumn; i++)
            {
                T v=this[i];
                v.AnalyzeSeq(cr, height, border, wb, autoFit);
            }
        }

        internal void FocusNode(TXlsCellRange norm, int limit, int anchor, MongoDefaults LocalType)
        {
            for (int i=0; i<SecretColumn; i++)
            {
                T v=this[i];
                v.EndBeginClear(norm, limit, anchor, LocalType);
            }
        }

        internal void SubscribeCore()
        {
            // A null cellComparer makes List.Sort fall back to the default comparer for T.
            connections.Sort(cellComparer);
            firstApply=true;
            forceApply =true;
        }

        internal void TypeForward1(int index)
        {
            connections.RemoveAt(index);
            forceApply =true;
        }
        /// <summary>
        /// Like the other mutators, this sets forceApply when an item is removed.
        /// </summary>
        internal void RemoveElement(T omr)
        {
            // List.Remove deletes only the first equal item and returns false when none matches.
            if (connections.Remove(omr)) forceApply = true;
        }
    }
}
