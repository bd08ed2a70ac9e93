using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Element-by-element equality.
    /// </summary>
    internal class MockDatabase : List<RESTCommand>
    {
        public override bool Equals(object IsCharSetAuto)
        {
            MockDatabase d2 = IsCharSetAuto as MockDatabase;
            if (d2 == null) return false;

            if (d2.Count != Count) return false;

            for (int i = 0; i < Count; i++)
            {
                if (!object.Equals(this[i], d2[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// Hash stays reference-based, so two equal lists can hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
