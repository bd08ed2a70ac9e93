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

		/// <summary>
		/// Writes the three values as 16-bit numbers in this order; the two int values are cut down
		/// to 16 bits.
		/// </summary>
		internal void TimerTick(LeafAlias oFile, MvxApplicable oRetVal)
		{
			oFile.ExpandNodes(FirstValue);
			oFile.ExpandNodes((ushort)SecondValue);
			oFile.ExpandNodes((ushort)ThirdValue);
		}
	}
}
