/*
 * Records a span to be deleted from a sheet when output is finished. The constructor passes
 * DisposeHandler.UnitTest and its first two values to the base OperatorInfo and keeps the third as
 * EmitTotal. CloseOutput offsets the stored positions by an Authenticator, deletes that one-row
 * range with TFlxInsertMode.ShiftRangeDown, reports the same span to an SsaVariable and decrements
 * its FdFamANDAssem count.
 */
using System;
using FlexCel.Core;
using FlexCel.Report;
namespace FlexCel.Report

{
    [Serializable]

    internal class AdoConstants: OperatorInfo
    {
        #region Sections Constructors
        internal AdoConstants(int Lowercase, int IsReachable, int MessageCounter)
            : base(DisposeHandler.UnitTest, Lowercase, IsReachable)
        {
            EmitTotal = MessageCounter;
        }
        #endregion Sections Constructors
        #region Internal Methods
        /// <summary>
        /// Row is FamilyName plus Identification; columns run from MergeLayerDown to EmitTotal,
        /// both plus TheObjectDef. For example, MergeLayerDown 2, EmitTotal 5 and TheObjectDef 10
        /// cover columns 12 to 15.
        /// </summary>
        internal override void CloseOutput(ExcelFile IsRootClass, Authenticator MinimumLength, SsaVariable Property1)
        {
            IsRootClass.DeleteRange(new TXlsCellRange(FamilyName + MinimumLength.Identification,
                MergeLayerDown + MinimumLength.TheObjectDef, FamilyName + MinimumLength.Identification, EmitTotal + MinimumLength.TheObjectDef), TFlxInsertMode.ShiftRangeDown);
            Property1.GetStatistics(-1, MergeLayerDown + MinimumLength.TheObjectDef,
                EmitTotal + MinimumLength.TheObjectDef, MinimumLength.TheObjectDef);
            Property1.FdFamANDAssem -= 1;
        }
        #endregion Internal Methods
        #region Internal Properties
        /// <summary>
        /// Last position of the span, relative like MergeLayerDown, which is the first.
        /// </summary>
        internal int EmitTotal;
        #endregion
    }
}
