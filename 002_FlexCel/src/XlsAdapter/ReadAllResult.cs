/*
 * Holds a list of MapEnumerator instances and passes each call on to them. GetBySubject,
 * RemoveJobs, ConstructUsing and TestEnumValues each call the matching MapEnumerator method on
 * every non-null entry in list order, and that method in turn reaches each of its items. This
 * gives two levels of null skipping. Heading returns the same list object that the loops use, so
 * changes made through it affect every later call. LoadFileData fills another instance with copies
 * made by Rotate.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class ReadAllResult<K, T> 
        where K : WriteFn
        where T : MapEnumerator<K>
    {
        /// <summary>
        /// readonly fixes only the reference. Entries can still be added or removed through
        /// Heading.
        /// </summary>
        readonly List<T> CreatedTime;
        internal ReadAllResult()
        {
            CreatedTime = new List<T>(); 
        }

        internal List<T> Heading { get { return CreatedTime; } }

        internal void GetBySubject(FlexCel.Core.TXlsCellRange Relations, int ExitToken, int ClientApp, OperatorCast CrossStreet)
        {
            for (int i = 0; i < Heading.Count; i++)
            {
                T s = this.Heading[i];
                if (s == null) continue;
                s.WrapResult(Relations, ExitToken, ClientApp, CrossStreet);
            }
        }

        internal void RemoveJobs(FlexCel.Core.TXlsCellRange HookFormSubmit, int UncheckedToken, int IsNLogPresent, OperatorCast NullableGuid)
        {
            for (int i = 0; i < Heading.Count; i++)
            {
                T s = this.Heading[i];
                if (s == null) continue;
                s.IncludeEvent(HookFormSubmit, UncheckedToken, IsNLogPresent, NullableGuid);
            }
        }

        internal void ConstructUsing(string IsAnsiClass, string HasMethods)
        {
            for (int i = 0; i < Heading.Count; i++)
            {
                T s = this.Heading[i];
                if (s == null) continue;
                s.GetServer(IsAnsiClass, HasMethods);
            }
        }

        /// <summary>
        /// Appends copies to the target's list instead of replacing it, so entries already in
        /// AllNames stay. A null item is copied as null.
        /// </summary>
        internal virtual void LoadFileData(ReadAllResult<K, T> AllNames, OperatorCast WhatsNearby)
        {
            for (int i =  0; i < CreatedTime.Count; i++)
            {
                // The cast assumes that Rotate returns the same concrete type T. If it returns
                // another type, the cast throws InvalidCastException.
                AllNames.CreatedTime.Add(CreatedTime[i] == null ? default(T) : (T)CreatedTime[i].Rotate(WhatsNearby));
            }
        }

        internal void TestEnumValues(int SpaRoom2, int Counter6, FLOAT10 FillColor)
        {
            for (int i = 0; i < Heading.Count; i++)
            {
                T s = this.Heading[i];
                if (s == null) continue;
                s.AcceptTypedRef(SpaRoom2, Counter6, FillColor);
            }
        }
    }
}
