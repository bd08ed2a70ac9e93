/*
 * Holds an ordered list of TokenRole<K> items and fans calls out to them in index order.
 * ConnectAsync, IsEvaluator and HandleCommand pass their arguments unchanged to AppendResults,
 * TurnOffLogging and OnScrollChange on each item. AddUnderscores fills another instance with
 * clones made by each item's TestInstances.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class HealthDTO<K, T> where K:Scanline where T:TokenRole<K>
    {
        private List<T> RemoveFirst;

        internal HealthDTO()
        {
            RemoveFirst = new List<T>();
        }

        internal List<T> PaddingLeft
        {
            get { return RemoveFirst; }
        }

        internal void ConnectAsync(FlexCel.Core.TXlsCellRange ShouldRefresh, int EqualsSign, int TagSet, DomainBase OverflowAction)
        {
            for (int a = 0; a < PaddingLeft.Count; a++)
            {
                T s = PaddingLeft[a];
                // Casting to object makes this a plain reference null check on the generic T, so
                // null slots are skipped rather than called.
                if ((object)s != null) s.AppendResults(ShouldRefresh, EqualsSign, TagSet, OverflowAction);
            }
        }

        internal void IsEvaluator(FlexCel.Core.TXlsCellRange BundleInit, int AppliesTo, int OperationType, DomainBase LocalSettings)
        {
            for (int a = 0; a < PaddingLeft.Count; a++)
            {
                T s = PaddingLeft[a];
                if ((object)s != null) s.TurnOffLogging(BundleInit, AppliesTo, OperationType, LocalSettings);
            }
        }

        internal virtual void AddUnderscores(HealthDTO<K, T> IsEventBus, DomainBase AppDomainID)
        {
            for (int a = 0; a < RemoveFirst.Count; a++)
            {
                // Appends to the target without clearing it. A null slot stays null as default(T),
                // so positions match this list, and each clone is cast back to T through object.
                IsEventBus.RemoveFirst.Add(RemoveFirst[a] == null ? default(T) : (T) (object) RemoveFirst[a].TestInstances(AppDomainID));
            }
        }

        internal void HandleCommand(int IntProperty3, int AttemptedValue, HomeInputModel MapValue)
        {
            for (int a = 0; a < PaddingLeft.Count; a++)
            {
                T s = PaddingLeft[a];
                if ((object)s != null) s.OnScrollChange(IntProperty3, AttemptedValue, MapValue);
            }
        }
    }
    
    
   
}
