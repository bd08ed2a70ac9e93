/*
 * Abstract base for report elements holding a PopType, a starting row and column, and a second
 * pair of integers for subclasses. CreatedForm derives the insert mode from the PopType, and each
 * subclass implements VerifyReplace to write into a workbook.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal abstract class TimeOfDay: ModifierEntity
    {
        //Set in Constructor
        internal PopType Coarseness;
        protected int OrderHelper;
		protected int CachedFiles;
		protected int BlendComboBox;
		protected int RuleType;
		#region Overrideables
		internal abstract void VerifyReplace(ExcelFile StockCount, TTemplateShift IsInProgress, LogOnModel HttpSession);
			#endregion

		internal TimeOfDay(PopType ShowTabs, int CatchToken, int HasVariables, int Version1, int Successor)
		{
			Coarseness = ShowTabs;
			OrderHelper = CatchToken;
			CachedFiles = HasVariables;
			BlendComboBox = Version1;
			RuleType = Successor;
		}
		
		internal TFlxInsertMode CreatedForm
		{
			get
			{
				// Any PopType not listed here, including the default value, yields ShiftRowDown.
				switch (Coarseness)
				{
					case PopType.Consumers:
						return TFlxInsertMode.ShiftColRight;
					case PopType.Conneg:
						return TFlxInsertMode.ShiftRangeDown;
					case PopType.ObjectDef:
						return TFlxInsertMode.ShiftRangeRight;
					case PopType.InitIntegrity:
						return TFlxInsertMode.NoneRight;
					case PopType.MemberFinder:
						return TFlxInsertMode.NoneDown;
					default:
						return TFlxInsertMode.ShiftRowDown;
                }
			}
		}

		public int RangeValidator
		{
			get
			{
				return OrderHelper;
			}
		}

		public int TcpPort
		{
			get
			{
				return CachedFiles;
			}
		}
    }
}
