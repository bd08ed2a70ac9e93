/*
 * A VirtualDataTable with no columns whose only data is a count. CreateState passes that count to
 * a MongoIdentity state and ignores sort and links. Every column lookup reports ErrInvalidColumn
 * through FlxMessages.ThrowException.
 */
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class CharLiteral : VirtualDataTable
    {
        internal int Minifier;

        public CharLiteral(string name, VirtualDataTable parent, int count)
            : base(name, parent)
        {
            Minifier = count;
        }

        public override CultureInfo Locale
        {
            get
            {
                // There is no inner table to take a locale from, so the current thread culture is
                // used.
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// The sort, masterDetailLinks and splitLink arguments do not reach the state; only the
        /// stored count does.
        /// </summary>
        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new MongoIdentity(this, Minifier);
        }

        public override int ColumnCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// An unknown name is reported through the error path here, unlike FadeFunction.GetColumn,
        /// which returns -1.
        /// </summary>
        public override int GetColumn(string columnName)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
            return 0;
        }

        public override string GetColumnName(int column)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return string.Empty;
        }

        public override string GetColumnCaption(int column)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return string.Empty;
        }
    }
}
