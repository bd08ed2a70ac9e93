/*
 * Per-function cache of range aggregate results, with one dictionary per function held in two
 * arrays: one for double results and one for SomethingB results. OnEmit turns caching on with
 * empty slots, and UpdateBehavior turns it off; while it is off, or for a key whose Aliases flag
 * is set, lookups miss and stores are dropped.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class GMailService
    {
        private Dictionary<TArrayArgKind, double>[] _spotlight;
        private Dictionary<TArrayArgKind, SomethingB>[] _script;
        
        
        internal void OnEmit()
        {
             // Enum values index these arrays directly, so they must be below 6 and 7
             // respectively; each slot's dictionary is created on its first store.
             _spotlight = new Dictionary<TArrayArgKind, double>[6];
             _script = new Dictionary<TArrayArgKind, SomethingB>[7];
 
        }

        internal void UpdateBehavior()
        {
            _spotlight = null;
            _script = null;
        }

        /// <summary>
        /// Cap per dictionary: once a slot holds 2000 entries, stores are skipped, overwrites of
        /// existing keys included.
        /// </summary>
        const int TestType = 2000;

        internal bool StartReceive(GeocodePoint func, TArrayArgKind key, out double value)
        {
            if (!(key).Aliases && _spotlight != null && _spotlight[(int)func] != null) { return _spotlight[(int)func].TryGetValue(key, out value); }

            value = 0;
            return false;
        }

        internal bool GetOrSet(SqlCeDialect func, TArrayArgKind key, out SomethingB value)
        {
            if (!(key).Aliases && _script != null && _script[(int)func] != null) { return _script[(int)func].TryGetValue(key, out value); }

            value = null;
            return false;
        }

        internal void StripNamespace(GeocodePoint func, TArrayArgKind key, double value)
        {
            if (!(key).Aliases && _spotlight != null)
            {
                if (_spotlight[(int)func] == null) _spotlight[(int)func] = new Dictionary<TArrayArgKind, double>();
                if (_spotlight[(int)func].Count < TestType) { _spotlight[(int)func][key] = value; }
            }
        }

        internal void LoadCodeFor(SqlCeDialect func, TArrayArgKind key, SomethingB value)
        {
            if (!(key).Aliases && _script != null)
            {
                if (_script[(int)func] == null) _script[(int)func] = new Dictionary<TArrayArgKind, SomethingB>();                
                if (_script[(int)func].Count < TestType) { _script[(int)func][key] = value; }
            }
        }        
    }
}
