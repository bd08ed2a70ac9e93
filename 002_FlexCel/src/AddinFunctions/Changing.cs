/*
 * Aggregates spreadsheet numbers into one result by folding them pairwise: the first value,
 * floored, seeds Total, and each later floored value is combined with Total by the subclass's
 * SetIsChecked. Any negative value or one above 2^53 sets an error flag that stays set, and
 * Localities then reports ErrNum. ToolBarButton holds a year, month and day and converts to and
 * from DateTime.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal struct ToolBarButton
    {
        internal int FileContents, HasQuery, ReceiveQueue;
        
        internal ToolBarButton(int SqlFilter, int TopFrames, int Exporter)
        {
            FileContents = SqlFilter;
            HasQuery = TopFrames;
            ReceiveQueue = Exporter;
        }

        internal ToolBarButton(DateTime LinkedId)
        {
            FileContents = LinkedId.Year;
            HasQuery = LinkedId.Month;
            ReceiveQueue = LinkedId.Day;
        }

       public static implicit operator DateTime(ToolBarButton MasterColumn) 
        {  
            return new DateTime(MasterColumn.FileContents, MasterColumn.HasQuery, MasterColumn.ReceiveQueue);
        }  

        public static implicit operator ToolBarButton(DateTime LinkedId) 
        {  
            return new ToolBarButton(LinkedId.Year, LinkedId.Month, LinkedId.Day);
        }  

        /// <summary>
        /// Day difference on a 360-day year of 30-day months; for example, fields (5, 4, 20) minus
        /// (4, 1, 10) give 360 + 90 + 10 = 460.
        /// </summary>
        public double RunCommandRaw(ToolBarButton Latitude)
        {
            return (FileContents - Latitude.FileContents) * 360 + (HasQuery - Latitude.HasQuery) * 30 + (ReceiveQueue - Latitude.ReceiveQueue); 
        }
    }

    internal abstract class Changing: IUserDefinedFunctionAggregator
	{
		double Total = 0;
		bool FirstItem = false;
		bool Error = false;

        protected abstract double SetIsChecked(double AlsoInPath, double ViewState);

		protected Changing()
		{
		}


		#region IUserDefinedFunctionAggregator Members

		public bool Process(double Counter7, out TFlxFormulaErrorValue NoElement)
		{
			NoElement = TFlxFormulaErrorValue.ErrNA;
			if (Counter7 < 0) Error = true;
			// Once set, the error is never cleared, so this call and every later one return true
			// without touching Total.
			if (Counter7 < 0 || Counter7 > Math.Pow(2,53)) Error = true;                
			if (Error) return true;

			if (FirstItem)
			{
				Total = SetIsChecked(Total, Math.Floor(Counter7));
			}
			else
			{
				Total = Math.Floor(Counter7);
				FirstItem = true;
			}
			return true;
		}

		/// <summary>
		/// ErrNum is also returned when no value was ever processed.
		/// </summary>
		public object Localities
		{
			get 
			{
				if (Error || !FirstItem)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}

				return Total;
			}
		}

		#endregion
	}
}
