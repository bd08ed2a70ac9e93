/*
 * Keeps FieldBinder objects in insertion order and also indexes each one by its Source's ItemGuid.
 * EmitEpilogue creates and registers binders, and TryAddArity looks them up by id. GenerateArgs
 * writes them in list order, and GetCastType adds up their sizes for a cell range. SetSchema
 * builds a copy with both collections rebuilt.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FavoriteSite
    {
        readonly List<FieldBinder> Binders;
        /// <summary>
        /// Kept alongside Binders so that each guid maps to the binder stored in the list.
        /// </summary>
        readonly Dictionary<Guid, FieldBinder> BindersById;
        #region Members

        internal FavoriteSite()
        {
            Binders = new List<FieldBinder>();
            BindersById = new Dictionary<Guid, FieldBinder>();
        }

        internal FavoriteSite SetSchema(TCopyContext copyContext)
        {
            FavoriteSite a = new FavoriteSite();
            for (int b = 0; b < Binders.Count; b = checked(b + 1))
            {
                a.Binders.Add(Binders[b].ShouldBeOfType(copyContext));
                // Uses the original binder's guid as the key and points it at the copy just added
                // at index b, so lookups on the copy return copied binders.
                a.BindersById[Binders[b].Source.ItemGuid] = a.Binders[b];
            }
            return a;
        }

        internal void GenerateArgs(IXlsStreamWriter writer, TSaveData saveData, TXlsCellRange range)
        {
            for (int a = 0; a < Binders.Count; a = checked(a + 1))
            {
                Binders[a].ReadByteAsync(writer, saveData, range);
            }
        }
        internal long GetCastType(TXlsCellRange range)
        {
            // The sum is kept in an int under checked arithmetic, so overflow throws. It is
            // widened to long only on return.
            int a = 0;
            for (int b = 0; b < Binders.Count; b = checked(b + 1))
            {
                a = checked(a + Binders[b].UnlockUser(range));
            }
            return a;
        }
        internal bool TryAddArity(Guid id, out FieldBinder binder)
        {
            return BindersById.TryGetValue(id, out binder);
        }

        internal FieldBinder EmitEpilogue(LambdaBase source)
        {
            FieldBinder a = new FieldBinder(source);
            Binders.Add(a);
            // This is an indexer assignment, so a second source with the same ItemGuid replaces
            // the dictionary entry. The list keeps both binders, and both are still written and
            // counted.
            BindersById[source.ItemGuid] = a;
            return a;
        }
        #endregion Members
    }
}
