/*
 * Holds two doubles and a flag, set through the constructor or the properties. StringMatcher
 * builds one from its parsed size parameters.
 */
using System;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
    [Serializable]
    internal class ComposedType
    {
        #region Sections Constructors

        internal ComposedType(double CellEditor, double RequestData, bool IsInReplace)
        {
            BadExtension = CellEditor;
            SchemaSet = RequestData;
            AsLocalTime = IsInReplace;
        }
        #endregion Sections Constructors
        #region Sections Private Fields
        private double YyErrorCode;
        private double FullText;
        private bool TheSource;
        #endregion Sections Private Fields
        #region Sections Properties

        public double BadExtension
        {
            get { return YyErrorCode; }
            // Negative values are stored as 0, so new ComposedType(-3, 2, true) holds 0, 2 and
            // true. NaN fails the < 0 test and is stored unchanged.
            set
            {
                if (value < 0)
                    YyErrorCode = 0;
                else
                    YyErrorCode = value;
            }
        }

        public double SchemaSet
        {
            get { return FullText; }
            set { FullText = value; }
        }
        public bool AsLocalTime
        {
            get { return TheSource; }
            set { TheSource = value; }
        }
        #endregion Sections Properties
    }
}
