/*
 * Abstract base for a block placed into a sheet. It keeps a kind, a row, a column and two counts,
 * and each subclass applies itself through GetPermissions, given a displacement and a node.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class TenantType : TrackWrapper
	{
		internal CorDebugClass StdCall;
		protected int CenterOffset;
		protected int MimeType;
		protected int Inequality;
		protected int StepOver;

		internal abstract void GetPermissions(ExcelFile file, VariableSlot displacement, PullOperation pNode);

		internal TenantType(CorDebugClass type, int row, int col, int rowCount, int colCount)
		{
			this.StdCall = type;
			this.CenterOffset = row;
			this.MimeType = col;
			this.Inequality = rowCount;
			this.StepOver = colCount;
		}

		  /// <summary>
		  /// Maps the kind to an insert mode; any kind not listed here yields ShiftRowDown.
		  /// </summary>
		  internal TFlxInsertMode FontFamily
		{
			get
			{
				switch (StdCall)
				{
					case CorDebugClass.ModelDto:
						return TFlxInsertMode.ShiftColRight;

					case CorDebugClass.WindowBounds:
						return TFlxInsertMode.ShiftRangeDown;

					case CorDebugClass.GroupWatermark:
						return TFlxInsertMode.ShiftRangeRight;

					case CorDebugClass.ProjectionId:
						return TFlxInsertMode.NoneRight;

					case CorDebugClass.Collapsed:
						return TFlxInsertMode.NoneDown;

					default:
						return TFlxInsertMode.ShiftRowDown;

				}
			}
		}

		public int TextBox
		{
			get { return CenterOffset; }
		}

		public int SetType
		{
			get { return MimeType; }
		}
	}
}
