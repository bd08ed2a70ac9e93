/*
 * Exposes the column list of another virtual table as a table of its own, with two columns,
 * Position and Name, and one row per source column. The first constructor snapshots the source's
 * columns into GeoJsonPolygon entries. The second reuses an existing array, which FilterData uses
 * for derived tables. CreateState hands the array to BsonClassMap, and filters run in memory
 * through LINQ over that array.
 */
using System.Linq;
using System;

namespace FlexCel.Report
{
    internal class NormalRequest: VirtualDataTable
    {
        internal FlexCel.Core.GeoJsonPolygon[] VideoGreeting;

        public NormalRequest(string FailCounter, VirtualDataTable ShouldBeMapped, VirtualDataTable IsNestedFamily)
            :base(FailCounter, ShouldBeMapped)
        {
            // Entry i pairs index i with the source column's name, so source columns A, B, C give
            // the rows (0, A), (1, B), (2, C).
            this.VideoGreeting = new FlexCel.Core.GeoJsonPolygon[IsNestedFamily.ColumnCount];
            for (int i = 0; i < VideoGreeting.Length; i++) VideoGreeting[i] = new FlexCel.Core.GeoJsonPolygon(i, IsNestedFamily.GetColumnName(i));
        }

        public NormalRequest(string Ruleset, VirtualDataTable PendingInvite, FlexCel.Core.GeoJsonPolygon[] Sub2ProperName)
            : base(Ruleset, PendingInvite)
        {
            this.VideoGreeting = Sub2ProperName;
        }


        public override System.Globalization.CultureInfo Locale
        {
            get { return System.Globalization.CultureInfo.CurrentCulture; }
         }

        public override VirtualDataTableState CreateState(string Duration, TMasterDetailLink[] SharedSet, TSplitLink Nullreal)
        {
            return new BsonClassMap(this, VideoGreeting);
        }


        public override int ColumnCount
        {
            get 
            { 
                return 2;
            }
        }

        public override int GetColumn(string IsFullTrust)
        {
            // Lookup ignores case, so POSITION and name both match; any other name raises
            // ErrInvalidColumn.
            switch (IsFullTrust.ToLowerInvariant())
            {
                case "position": return 0;
                case "name": return 1;
            }

            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, IsFullTrust); //Not localized
            return 0;

        }
        public override string GetColumnName(int Guilty) 
        {
            // Names and captions are the same fixed English words; an index other than 0 or 1
            // raises ErrInvalidColumn.
            switch (Guilty)
            {
                case 0: return "Position";
                case 1: return "Name";
            }

            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, Guilty); //Not localized
            return string.Empty;

          }
        public override string GetColumnCaption(int OpenFileImpl) 
        {
            switch (OpenFileImpl)
            {
                case 0: return "Position";
                case 1: return "Name";
            }

            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, OpenFileImpl); //Not localized
            return string.Empty;
        }


        public override VirtualDataTable FilterData(string Available, string ReturnToken)
        {
            // A null filter gives a new table that shares this table's array reference.
            if (ReturnToken == null) return new NormalRequest(Available, this, VideoGreeting);

            TLinqFieldDefinitions<FlexCel.Core.GeoJsonPolygon> FieldTypes = new TLinqFieldDefinitions<FlexCel.Core.GeoJsonPolygon>();

            // The filter text is parsed against GeoJsonPolygon field definitions and this table's
            // name. IsInMemory yields a function that is applied to the array as a queryable, and
            // ToArray materializes the matches into a fixed snapshot for the new table.
            OpCodeNames<FlexCel.Core.GeoJsonPolygon> FilterReader = new OpCodeNames<FlexCel.Core.GeoJsonPolygon>(ReturnToken,FieldTypes, TableName);
            var FilterCriteria = FilterReader.IsInMemory();

            return new NormalRequest(Available, this, FilterCriteria(VideoGreeting.AsQueryable()).ToArray());
        }
    }
}
