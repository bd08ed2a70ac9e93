/*
 * Holds six integers that the constructor sets once and other code reads directly as fields.
 * AdoConstants.CloseOutput adds Identification and TheObjectDef as offsets to its stored row and
 * column positions.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report

{
    [Serializable]
    internal class Authenticator
    {
        #region Sections Constructors
        internal Authenticator(int Values4, int OptionName, int IncludeMdc, int FailCounter, int OrderDetails, int TypeCharacter)
        {
            Identification = Values4;
            TheObjectDef = OptionName;
            GlobalLevel = IncludeMdc;
            CntUsage = FailCounter;
            PInvokes = OrderDetails;
            StrictMode = TypeCharacter;
        }
        #endregion Sections Constructors
        #region Internal Properties
        internal int Identification;
        internal int TheObjectDef;
        internal int GlobalLevel;
        internal int CntUsage;
        internal int PInvokes;
        internal int StrictMode;
        #endregion Internal Properties
    }
}
