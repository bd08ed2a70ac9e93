/*
 * Holds a list of APersistentSet instances and forwards each range, rename and reference operation
 * to every non-null set, which in turn forwards it to its own items; ReadImageFrom copies the sets
 * into another DtoObject.
 */
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
    class DtoObject<K, T> where K: Flattening where T: APersistentSet<K>
    {
        private List<T> MyItems;

        internal DtoObject()
        {
            MyItems = new List<T>();
        }

        /// <summary>
        /// Returns the live internal list, not a copy, so changes made through it affect this
        /// object.
        /// </summary>
        internal List<T> Integer
        {
            get { return MyItems; }
        }

        /// <summary>
        /// Skips null sets; each remaining set then passes the call on to its non-null items.
        /// </summary>
        internal void MergeTo2(FlexCel.Core.TXlsCellRange _contextSql, int _memberId, int PassToChild, TwoSettings _user)
        {
            for (int i = 0; i < Integer.Count; i++)
            {
                T member = Integer[i];
                if (member != null) member.TwoJoins(_contextSql, _memberId, PassToChild, _user);
            }
        }

        internal void IsSingular(FlexCel.Core.TXlsCellRange _exp1, int _exp2, int _returnTypeId, TwoSettings _userId)
        {
            for (int i = 0; i < Integer.Count; i++)
            {
                T member = Integer[i];
                if (member != null) member.MarshalParamTo(_exp1, _exp2, _returnTypeId, _userId);
            }
        }
        internal void ModPow(string _key2s, string _typeId)
        {
            for (int i = 0; i < Integer.Count; i++)
            {
                T member = Integer[i];
                if (member != null) member.MsgtryRef(_key2s, _typeId);
            }
        }

        /// <summary>
        /// Appends copies of this list's items to Vars, leaving existing items there in place; null
        /// items are copied as null.
        /// </summary>
        internal virtual void ReadImageFrom(DtoObject<K, T> Vars, TwoSettings varId)
        {
            for (int i = 0; i < MyItems.Count; i++)
            {
                // The result of ToHttpCall is cast back to T, so each set's GetLoggerTest must
                // yield an instance of T, or the cast throws InvalidCastException.
                Vars.MyItems.Add(MyItems[i] == null ? default(T) : (T)MyItems[i].ToHttpCall(varId));
            }
        }

        internal void TestGroupJoin(int tag2, int nodeData, MainProgram _returnRef)
        {
            for (int i = 0; i < Integer.Count; i++)
            {
                T member = Integer[i];
                if (member != null) member.FreezeInternal(tag2, nodeData, _returnRef);
            }
        }
    }
}
