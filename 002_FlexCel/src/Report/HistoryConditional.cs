using System;
#if(FRAMEWORK30)
#endif
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class TRowPosDataTable: VirtualDataTable
    {
        internal string SpecifyingUnit;
        [Borrower]
        internal AccessToken fAccessToken;
        internal int ParentNDC;
        public int Sticky;

        public TRowPosDataTable(string name, VirtualDataTable originalDataTable, string culture, int parentNDC)
            :base(name, originalDataTable)
        {
            this.SpecifyingUnit = culture;
            this.ParentNDC = parentNDC;
        }

        public override CultureInfo Locale
        {
            get
            {
                return fAccessToken.ProxyType;
            }
        }
		
        public override VirtualDataTableState CreateState(string masterSource, TMasterDetailLink[] masterDetails, TSplitLink splitLink)
        {
            return new FakeProjection(this);
        }

		#region Field Information
        public override int ColumnCount
        {
            get
            {
                return 1;
            }
        }

        public override int GetColumn(string ColumnName)
        {
            if (string.Equals(ColumnName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return 0;
            return -1;
        }

        public override string GetColumnName(int ColumnNumber)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int ColumnNumber)
        {
            return ReportTag.StrRowPosColumn;
        }
        #endregion
    }

    internal class TTopDataTable : VirtualDataTable
    {
        internal VirtualDataTable Data;
        internal int MaxRows;

        public TTopDataTable(string Name, VirtualDataTable fOriginalDataTable, VirtualDataTable aData, int aMaxRows)
            :base(Name, fOriginalDataTable)
        {
            this.Data = aData;
            this.MaxRows = aMaxRows;
        }

        public override CultureInfo Locale
        {
            get
            {
            	return Data.Locale;
            }
        }

        public override VirtualDataTableState CreateState(string masterSource, TMasterDetailLink[] masterDetails, TSplitLink aSplitLink)
        {
            return new TTopDataTableState(this, MaxRows, Data.CreateState(masterSource, masterDetails, aSplitLink));
        }
        
		#region Filter
        public override VirtualDataTable FilterData(string name, string filterSource)
        {
            return new TTopDataTable(name, this, Data.FilterData(name, filterSource), MaxRows);
        }

        public override VirtualDataTable GetDistinct(string name, int[] columnList)
        {
            return new TTopDataTable(name, this, Data.GetDistinct(name, columnList), MaxRows);
        }

        public override TRelation GetRelationWith(VirtualDataTable dds)
        {
            return Data.GetRelationWith(dds);
        }
        #endregion
		
		#region Field Information
        public override int ColumnCount
        {
            get
            {
                return Data.ColumnCount;
            }
        }

        public override int GetColumn(string ColumnName)
        {
            return Data.GetColumn(ColumnName);
        }

        public override string GetColumnName(int ColumnNumber)
        {
            return Data.GetColumnName(ColumnNumber);
        }

        public override string GetColumnCaption(int ColumnNumber)
        {
            return Data.GetColumnCaption(ColumnNumber);
        }

        #endregion
    }

    internal class TTopDataTableState : VirtualDataTableState
    {
        readonly VirtualDataTableState fData;
        readonly int fMaxRows;

        public TTopDataTableState(VirtualDataTable aTableData, int aMaxRows, VirtualDataTableState aData)
            : base(aTableData)
        {
            this.fData = aData;
            this.fMaxRows = aMaxRows;
        }

        public override int RowCount
        {
            get 
            {
                if (fData.RowCount < fMaxRows) return fData.RowCount;
                return fMaxRows;
            }
        }

        public override object GetValue(int ColumnNumber)
        {
            return fData.GetValue(ColumnNumber);
        }

        public override object GetValue(int RowNumber,	int ColumnNumber)
        {
            return fData.GetValue(RowNumber, ColumnNumber);
        }

        public override void MoveFirst()
        {
            fData.GetUsedFields();
        }

        public override void MoveNext()
        {
            fData.BoolComplex();
        }

        public override int Position
        {
            get { return fData.Position; }
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetails, TSplitLink aSplitLink)
        {
            fData.MoveMasterRecord(masterDetails, aSplitLink);
        }

        public override int FilteredRowCount(TMasterDetailLink[] masterDetails)
        {
            int ret = fData.FilteredRowCount(masterDetails);
            if (ret < fMaxRows) return ret;
            return fMaxRows;
        }
    }

    internal class TFillDataTable : VirtualDataTable
    {
        internal VirtualDataTable Data;
        internal int MinRows;
        internal int RowMultiple;
        internal object FillValue;

        public TFillDataTable(string Name, VirtualDataTable fOriginalDataTable, VirtualDataTable aData, int aMinRows, int aRowMultiple, object aFillValue)
            :base(Name, fOriginalDataTable)
        {
            this.Data = aData;
            this.MinRows = aMinRows;
            this.RowMultiple = aRowMultiple;
            this.FillValue = aFillValue;
        }

        public override CultureInfo Locale
        {
            get
            {
                return Data.Locale;
            }
        }

        public override VirtualDataTableState CreateState(string masterSource, TMasterDetailLink[] masterDetails, TSplitLink aSplitLink)
        {
            return new TFillDataTableState(this, MinRows, RowMultiple, FillValue, Data.CreateState(masterSource, masterDetails, aSplitLink));
        }
        
		#region Filter
        public override VirtualDataTable FilterData(string name, string filterSource)
        {
            return new TFillDataTable(name, this, Data.FilterData(name, filterSource), MinRows, RowMultiple, FillValue);
        }

        public override VirtualDataTable GetDistinct(string name, int[] columnList)
        {
            return new TFillDataTable(name, this, Data.GetDistinct(name, columnList), MinRows, RowMultiple, FillValue);
        }

        public override TRelation GetRelationWith(VirtualDataTable dds)
        {
            return Data.GetRelationWith(dds);
        }
        #endregion

		#region Field Information
        public override int ColumnCount
        {
            get
            {
                return Data.ColumnCount;
            }
        }

        public override int GetColumn(string ColumnName)
        {
            return Data.GetColumn(ColumnName);
        }

        public override string GetColumnName(int ColumnNumber)
        {
            return Data.GetColumnName(ColumnNumber);
        }

        public override string GetColumnCaption(int ColumnNumber)
        {
            return Data.GetColumnCaption(ColumnNumber);
        }

        #endregion
    }

    internal class TFillDataTableState : VirtualDataTableState
    {
        readonly VirtualDataTableState fData;
        readonly int fMinRows;
        readonly int fRowMultiple;
        readonly object fFillValue;

        public TFillDataTableState(VirtualDataTable aTableData, int aMinRows, int aRowMultiple, object aFillValue, VirtualDataTableState aData)
            :base(aTableData)
        {
            this.fData = aData;
            this.fMinRows = aMinRows;
            this.fRowMultiple = aRowMultiple;
            this.fFillValue = aFillValue;
        }

        public override int RowCount
        {
            get 
            {
                if (fData.RowCount > fMinRows) return RoundToMultiple(fData.RowCount);
                return RoundToMultiple(fMinRows);
            }
        }

        int RoundToMultiple(int count)
        {
            if (fRowMultiple <= 1) return count;

            if (count == 0) return 0;

            return checked((((count - 1)/ fRowMultiple) + 1) * fRowMultiple);
        }

        public override object GetValue(int ColumnNumber)
        {
            if (Position >= fData.RowCount) return fFillValue;
            
            return fData.GetValue(ColumnNumber);
        }

        public override object GetValue(int RowNumber, int ColumnNumber)
        {
            if (RowNumber >= fData.RowCount) return fFillValue;
            
            return fData.GetValue(RowNumber, ColumnNumber);
        }

        public override void MoveFirst()
        {
            fData.GetUsedFields();
        }

        public override void MoveNext()
        {
            if (!fData.Eof())
                fData.BoolComplex();
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetails, TSplitLink aSplitLink)
        {
            fData.MoveMasterRecord(masterDetails, aSplitLink);
        }

        public override int FilteredRowCount(TMasterDetailLink[] masterDetails)
        {
            int ret = fData.FilteredRowCount(masterDetails);
            if (ret < fMinRows) return RoundToMultiple(fMinRows);
            return RoundToMultiple(ret);
        }
    }
}
