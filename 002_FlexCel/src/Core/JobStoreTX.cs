using System;

#if (FRAMEWORK30 || COMPACTFRAMEWORK || WPF || NETCOREAPP)
#endif


namespace FlexCel.Core
{
	internal class JobStoreTX: CommandB
	{
		#region Variables
		private readonly TFlxFormulaErrorValue ErrorValue;
		#endregion

		#region Constructors
		internal JobStoreTX(MasterInfo Info, int Index, TFlxFormulaErrorValue aErrorValue): base(Info, Index)
		{
            ErrorValue = aErrorValue;
		}
		#endregion

		internal override bool ReadBoolean(object Value, ref int CompareResult)
		{
			if (Value is TFlxFormulaErrorValue)
			{
                CompareResult = ((int)ErrorValue).CompareTo((int)(TFlxFormulaErrorValue)Value);
				return true;
			}

			return false;
		}

        internal override bool CreateBrowser(object Value)
		{
			if (Value is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)Value == ErrorValue) return true;
			return false;
		}
	}
}
