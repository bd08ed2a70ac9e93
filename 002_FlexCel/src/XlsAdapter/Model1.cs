using FlexCel.Core;
using FlexCel.Render;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace FlexCel.XlsAdapter
{
    #region Internal Classes

    /// <summary>
    /// Holds the notes of one sheet as a list of TSingleXmlCell items, plus an optional attribute array.
    /// </summary>
    internal class Model1
    {
        internal TXlsxAttribute[] Attributes;

        /// <summary>
        /// Copies this model into dest. The attribute array gets a new array, so later changes to
        /// one model's array do not show in the other. Each item is copied through workflow.
        /// </summary>
        internal void ReadFatSection(Model1 dest, TCopyContext workflow)
        {
            if (Attributes != null)
            {
                dest.Attributes = new TXlsxAttribute[Attributes.Length];
                Array.Copy(Attributes, 0, dest.Attributes, 0, Attributes.Length);
            }

            // Setting the capacity first means the Add calls below never need to grow the list.
            dest.Items.Capacity = Items.Capacity;
            foreach (TSingleXmlCell quad in Items)
            {
                dest.Items.Add(quad.d545250b0aa674bae9f1f7a9aa8ac2fc5(workflow));
            }
        }

        /// <summary>
        /// Walks from the end so RemoveAt(i) cannot shift items the loop has not reached yet. After
        /// each item is shifted, it is dropped if its row or column is zero or below, because
        /// positions here are 1-based.
        /// </summary>
        internal void UnitToString(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                // Item positions are 1-based and the range is 0-based, so both are lowered by one
                // before the check.
                if ((rowCount < 0 || colCount < 0) && range.Contains(Items[i].ee0cba58a6055402bbea91d0d0867a254.Row - 1, Items[i].ee0cba58a6055402bbea91d0d0867a254.Col - 1))
                {
                    Items.RemoveAt(i);
                    continue;
                }

                Items[i].l55c8bce4ca7c4cc79927e9d43181cfc9(range, rowCount, colCount, workflow);
                if (Items[i].ee0cba58a6055402bbea91d0d0867a254.Row <= 0 || Items[i].ee0cba58a6055402bbea91d0d0867a254.Col <= 0)
                {
                    Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Uses the same backward walk and the same rule for dropping items at row or column zero
        /// or below as the method above, but has no range check before the shift.
        /// </summary>
        internal void ReplyTryAgain(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                Items[i].a2e19c345925b474f84f26bce74e71942(range, rowCount, colCount, workflow);
                if (Items[i].ee0cba58a6055402bbea91d0d0867a254.Row <= 0 || Items[i].ee0cba58a6055402bbea91d0d0867a254.Col <= 0)
                {
                    Items.RemoveAt(i);
                }
            }
        }

        internal readonly List<TSingleXmlCell> Items = new List<TSingleXmlCell>();

        internal int Count => Items.Count;

        /// <summary>The number of cells, under the name the xlsx writer reads it by.</summary>
        internal int e16be672c69b047ad88de61806cd11540 => Count;

        /// <summary>The cells, under the name the xlsx writer reads them by.</summary>
        internal List<TSingleXmlCell> rc67b15f267874bc185c28c86b390ddef => Items;

        /// <summary>The attributes of the root element, under the name the xlsx writer reads them by.</summary>
        internal TXlsxAttribute[] fa0dab7f84d2c4486b24af8a46bdf9db4 => Attributes;

        /// <summary>The attributes of the root element, under the name the xlsx reader sets them by.</summary>
        internal TXlsxAttribute[] Node
        {
            get { return Attributes; }
            set { Attributes = value; }
        }

        /// <summary>
        /// Appends a new empty item and returns it, so the caller fills it in place inside the
        /// list.
        /// </summary>
        public TSingleXmlCell ContainsPoint()
        {
            TSingleXmlCell result = new TSingleXmlCell();
            Items.Add(result);
            return result;
        }
    }
    #endregion
}
