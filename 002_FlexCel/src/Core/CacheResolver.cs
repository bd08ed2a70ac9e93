/*
 * Registers user-defined functions for lookup by name, ignoring case. Every entry is keyed by its
 * internal name in ByInternalName, and also by its display name in ByName when the two differ.
 * InitAsync searches internal names only, while LogicalAnd searches display names first.
 * OnChanging removes one entry from both maps, and GetMethodName empties both.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Stores the UDFs in a workbook.
    /// </summary>
    [LogManager]
    internal sealed class CacheResolver
    {
        private readonly Dictionary<string, StopHost> ByInternalName;
        private readonly Dictionary<string, StopHost> ByName;

        public CacheResolver()
        {
            this.ByInternalName = new Dictionary<string, StopHost>(StringComparer.OrdinalIgnoreCase);
            this.ByName= new Dictionary<string, StopHost>(StringComparer.OrdinalIgnoreCase);
        }

        public void SetupPut(StopHost namedUdf)
        {
            // Add throws ArgumentException when the key is already present, ignoring case, so a
            // second function with the same internal name is rejected before ByName is touched.
            ByInternalName.Add(namedUdf.Longitude.InternalName, namedUdf);
            if (namedUdf.Longitude.Name != namedUdf.Longitude.InternalName)
                ByName.Add(namedUdf.Longitude.Name, namedUdf);
        }

        public StopHost InitAsync(string name)
        {
            StopHost udf;
            if (!ByInternalName.TryGetValue(name, out udf)) return null;
            return udf;
        }

        /// <summary>
        /// Use this method to look for a UDF by name comparing with its name and internalname. Use InitAsync to search only with internal name.
        /// </summary>
        public StopHost LogicalAnd(string name)
        {
            StopHost udf;
            if (!ByName.TryGetValue(name, out udf))
            {
                if (!ByInternalName.TryGetValue(name, out udf)) return null;
                // A function that has a separate display name is found here only by that name;
                // reaching it through its internal name returns null.
                if (udf.Longitude.Name != udf.Longitude.InternalName) return null;
            }
            return udf;
        }

        public void GetMethodName()
        {
            ByInternalName.Clear();
            ByName.Clear();
        }

        internal bool OnChanging(string name)
        {
            StopHost hostLoc = InitAsync(name);
            if (hostLoc == null) return false;

            // When the display name equals the internal name it was never added to ByName, and
            // Remove on a missing key does nothing.
            ByName.Remove(hostLoc.Longitude.Name);
            ByInternalName.Remove(name);

            return true;
        }

    }


    /// <summary>
    /// Pairs a function with its location.
    /// </summary>
    internal class StopHost
    {
        internal TUserDefinedFunctionLocation Subscribed;
        internal TUserDefinedFunction Longitude;

        internal StopHost(TUserDefinedFunctionLocation location, TUserDefinedFunction function)
        {
            this.Subscribed = location;
            this.Longitude = function;
        }
    }
}//namespace
