/*
 * Delete-range tag that holds an InputHandler. During output, ToSubdomain adds that same instance
 * to Scheduler.UrlElement when the list exists, then calls the base. Unlike BackingField, no copy
 * is made, so every call adds the one shared object.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report

{
    [Serializable]
    internal class TwoSettings : SpecialModel
    {
        #region Sections Constructors
        internal TwoSettings(string DotLocation, TOneCellValue MyProperty, InputHandler VirtualPaths)
            : base(DotLocation, TValueType.DeleteRange, -1)
        {
            LabelPoint = VirtualPaths;
        }
        #endregion Sections Constructors

        #region Internal Methods
        protected override void ToSubdomain(int PersistNull, int IsBsonMaxKey, int LowerDashes, int DelegateType, Controller1 Scheduler)
        {
            if (Scheduler.UrlElement != null)
            {
                Scheduler.UrlElement.ReadStartArray(LabelPoint);
            }
            base.ToSubdomain(PersistNull, IsBsonMaxKey, LowerDashes, DelegateType, Scheduler);
        }
        #endregion Internal Methods
        #region Sections Private Fields
        internal InputHandler LabelPoint;
        #endregion Sections Private Fields
    }

}
