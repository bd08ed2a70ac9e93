/*
 * Orders entities by Bootstrapper and then by IsInt32, with null sorting before any entity.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region GoogleConsumer
    internal class GoogleConsumer : System.Collections.Generic.IComparer<BaseEntity>
    {
        #region IComparer Members

        /// <summary>
        /// Two nulls compare as equal, and ties on Bootstrapper fall through to IsInt32.
        /// </summary>
        public int Compare(BaseEntity HTypePulseSq, BaseEntity BCountIcSq)
        {
            if (HTypePulseSq == null)
            {
                if (BCountIcSq == null) return 0;
                return -1;
            }

            if (BCountIcSq == null) return 1;

            if (HTypePulseSq.Bootstrapper != BCountIcSq.Bootstrapper) return HTypePulseSq.Bootstrapper.CompareTo(BCountIcSq.Bootstrapper);
            return HTypePulseSq.IsInt32.CompareTo(BCountIcSq.IsInt32);
        }

        #endregion
    }
    #endregion
}
