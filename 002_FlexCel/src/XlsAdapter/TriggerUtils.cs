/*
 * Holds three integers and writes them as three consecutive 16-bit values through the writer's
 * ExpandNodes. FirstValue is truncated to 16 bits when constructed, and the other two only when
 * written; for example, 70000 is written as 4464. The ref-returning members expose the fields
 * themselves, so writes through them change the stored values.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives


	#endregion //Using Directives

	internal class TriggerUtils
	{
		internal ushort FirstValue;
		internal int SecondValue;
		internal int ThirdValue;
		
		internal TriggerUtils(int firstValue, int secondValue, int thirdValue)
		{
			this.FirstValue = (ushort)firstValue;
			this.SecondValue = secondValue;
			this.ThirdValue = thirdValue;
		}

		internal void TimerTick(IXlsStreamWriter oFile, TSaveData oRetVal)
		{
			oFile.ExpandNodes(FirstValue);
			oFile.ExpandNodes((ushort)SecondValue);
			oFile.ExpandNodes((ushort)ThirdValue);
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref ushort re7ed71fde9df48f2a25ed532caf6def3 => ref FirstValue;
		internal ref int ee8b98eab3dc54897a4e92fcd6ffe0573 => ref SecondValue;
		internal ref int o55302b642ac9455785ac71cf26c48b8c => ref ThirdValue;
		#endregion
	}
}
