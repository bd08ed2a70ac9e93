/*
 * Pads a data table so it reports at least a minimum number of rows, rounded up to a multiple of a
 * block size. ReadPreference wraps another VirtualDataTable, forwards locale, columns and
 * relations to it, and rewraps filtered or distinct results with the same settings. HashSet is its
 * state: it forwards navigation to the inner state and returns a filler value for rows past the
 * inner state's real rows.
 */
using System.Data;
using System.Globalization;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class ReadPreference: VirtualDataTable
    {
        internal VirtualDataTable ExceptionRef;

        /// <summary>
        /// The minimum row count reported.
        /// </summary>
        internal int Thumbnail;
        /// <summary>
        /// The block size; counts are rounded up to a multiple of it when it is greater than 1.
        /// </summary>
        internal int IsVisible;
        /// <summary>
        /// The value returned for padded rows that have no data underneath.
        /// </summary>
        internal object CurrentOffset;
        
        public ReadPreference(string Street1, VirtualDataTable IsConstructor, VirtualDataTable IsUnreachable, int BigNumber, int NonceContext, object TimeFormatHour)
            :base(Street1, IsConstructor)
        {
            this.ExceptionRef = IsUnreachable;

            this.Thumbnail = BigNumber;
            this.IsVisible = NonceContext;
            this.CurrentOffset = TimeFormatHour;
        }



        public override CultureInfo Locale
        {
            get { return ExceptionRef.Locale; }
        }

        public override VirtualDataTableState CreateState(string Bibliography, TMasterDetailLink[] LanguageVendor, TSplitLink PreviewLink)
        {
            return new HashSet(this, Thumbnail, IsVisible, CurrentOffset, ExceptionRef.CreateState(Bibliography, LanguageVendor, PreviewLink));
        }


        public override int ColumnCount
        {
            get
            {
                return ExceptionRef.ColumnCount;
            }
        }

        public override int GetColumn(string PasswordFormat)
        {
            return ExceptionRef.GetColumn(PasswordFormat);
        }

        public override string GetColumnName(int SecretLength)
        {
            return ExceptionRef.GetColumnName(SecretLength);
        }

        public override string GetColumnCaption(int PropertyName)
        {
            return ExceptionRef.GetColumnCaption(PropertyName);
        }

        public override VirtualDataTable FilterData(string IdGenerator, string DatetimeV2)
        {
            return new ReadPreference(IdGenerator, this, ExceptionRef.FilterData(IdGenerator, DatetimeV2),  Thumbnail, IsVisible, CurrentOffset);

        }
        public override VirtualDataTable GetDistinct(string TypeOfToken, int[] RotationY)
        {
            return new ReadPreference(TypeOfToken, this, ExceptionRef.GetDistinct(TypeOfToken,RotationY), Thumbnail, IsVisible, CurrentOffset);
        }

        public override TRelation GetRelationWith(VirtualDataTable AsObjectId)
        {
            return ExceptionRef.GetRelationWith(AsObjectId);
        }

    }

    internal class HashSet: VirtualDataTableState
    {
        private readonly VirtualDataTableState BaseSlashUri;
        private readonly int TestModelJson;
        private readonly int Unrecognized;
        private readonly object AtLineStart;

        public HashSet(VirtualDataTable UploadDate, int GridFS, int CairoColor, object HasSecurity, VirtualDataTableState ShouldValidate)
            : base(UploadDate)
        {
            BaseSlashUri = ShouldValidate;
            TestModelJson = GridFS;
            Unrecognized = CairoColor;
            AtLineStart = HasSecurity;
        }

        /// <summary>
        /// Takes the larger of the real row count and the minimum, then rounds it up to a whole
        /// block.
        /// </summary>
        public override int RowCount
        {
            get
            {
                if (BaseSlashUri.RowCount > TestModelJson) return StartRPC(BaseSlashUri.RowCount);
                return StartRPC(TestModelJson);
            }
        }

        /// <summary>
        /// Rounds up to the next multiple of the block size. A block size of 0 or 1 leaves the
        /// count unchanged, and 0 stays 0. For example, with a block of 5, 7 becomes ((7 - 1) / 5 +
        /// 1) * 5 = 10, and 10 stays 10.
        /// </summary>
        private int StartRPC(int UnixEpoch)
        {
            if (Unrecognized <= 1) return UnixEpoch;
            if (UnixEpoch == 0) return 0;
            return ((UnixEpoch - 1) / Unrecognized + 1) * Unrecognized;
        }

        /// <summary>
        /// Rows at or beyond the inner row count are padding, so they return the filler instead of
        /// reading the inner state.
        /// </summary>
        public override object GetValue(int UsingStatement)
        {
            if (Position >= BaseSlashUri.RowCount) return AtLineStart;
            return BaseSlashUri.GetValue(UsingStatement);
        }

        public override object GetValue(int Mutator, int FullNameCache)
        {
            if (Mutator >= BaseSlashUri.RowCount) return AtLineStart;
            return BaseSlashUri.GetValue(Mutator, FullNameCache);
        }

        public override void MoveFirst()
        {
            BaseSlashUri.Accept();
        }

        /// <summary>
        /// The inner state is advanced through StartListening only while its Eof() reports false.
        /// </summary>
        public override void MoveNext()
        {
            if (!BaseSlashUri.Eof()) BaseSlashUri.StartListening();
        }

        public override void MoveMasterRecord(TMasterDetailLink[] IsSprite, TSplitLink ParentId)
        {
            BaseSlashUri.MoveMasterRecord(IsSprite, ParentId);
        }

        /// <summary>
        /// Applies the same minimum and rounding as RowCount to the master-detail filtered count.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] MergePolicy)
        {
            int filteredCount = BaseSlashUri.FilteredRowCount(MergePolicy);
            if (filteredCount < TestModelJson) return StartRPC(TestModelJson);
            return StartRPC(filteredCount);
        }
    }

}
