/*
 * Base for report steps that act on a sheet position. It stores a step kind, a target row and
 * column and two further coordinates. Each subclass implements DeleteStreams to apply itself to a
 * workbook, using the shared counters and an optional band.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Represents a blank Expr. 
	/// </summary>
	internal abstract class BsonDocument: LeafClass
	{
		internal ProcSymIa64 SystemClass;

		protected int RWithMeta;	//Target row.
		protected int Timestamps;	//target Col
		/// <summary>
		/// HttpForm and CurrentEncoder come from the fourth and fifth constructor values;
		/// LeafUShort subtracts one from each to get the cell where its range expression is
		/// evaluated.
		/// </summary>
		protected int HttpForm;
		protected int CurrentEncoder;
		internal BsonDocument(ProcSymIa64 argDataType, int argRowOffset, int argColOffset, int argLastRow, int argLastCol)
		{
			SystemClass = argDataType;
			RWithMeta = argRowOffset;
			Timestamps = argColOffset;
			HttpForm = argLastRow;
			CurrentEncoder = argLastCol;
		}

		internal abstract void DeleteStreams(ExcelFile workbook, BadJob1 counters, SeatUnassigned row);

        /// <summary>
        /// Translates the step kind into an insert mode; any kind not listed falls back to
        /// ShiftRowDown.
        /// </summary>
        internal TFlxInsertMode DateTime1
        {
            get
            {
                switch (SystemClass)
                {
                    case ProcSymIa64.PQTermType:
                        return TFlxInsertMode.ShiftColRight;
                    case ProcSymIa64.HasWidth:
                        return TFlxInsertMode.ShiftRangeDown;
                    case ProcSymIa64.VarArg:
                        return TFlxInsertMode.ShiftRangeRight;
                    case ProcSymIa64.AvailWorkers:
                        return TFlxInsertMode.NoneRight;
                    case ProcSymIa64.UsingClauses:
                        return TFlxInsertMode.NoneDown;
                    default:
                        return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

        public int Booking
        {
            get { return RWithMeta; }
        }

        public int Hometown
        {
            get { return Timestamps; }
        }
	}
}
