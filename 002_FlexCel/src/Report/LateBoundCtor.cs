/*
 * Table with a fixed row count and no columns; every column lookup raises an invalid-column error.
 * Row states are ReaderNode objects that report the count and return null for every value, and the
 * sort and master-detail arguments are ignored.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Report
{
    internal class LateBoundCtor: VirtualDataTable
    {
        /// <summary>
        /// The row count given to the constructor, passed unchanged to each ReaderNode.
        /// </summary>
        internal readonly int NativeInt;
        public LateBoundCtor(string aTableName, VirtualDataTable aCreatedBy, int aRowCount)
            : base(aTableName, aCreatedBy)
        {
            NativeInt = aRowCount;
        }

        public override CultureInfo Locale { get { return CultureInfo.CurrentCulture; } }

        public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
        {
            return new ReaderNode(this, NativeInt);
        }

        public override int ColumnCount
        {
            get { return 0; }
        }

        public override int GetColumn(string aColumnName)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnName); return 0;
        }

        public override string GetColumnName(int aColumnIndex)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex); return string.Empty;
        }

        public override string GetColumnCaption(int aColumnIndex)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex); return string.Empty;
        }
    }
}
