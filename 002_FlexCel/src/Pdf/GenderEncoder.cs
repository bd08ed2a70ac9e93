using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal abstract class GenderEncoder
	{
		public const int DataContext = 100;
		public virtual bool CleanFiles(GenClass CloseCount, TcpService IsDirty, int Surname, LiftedOperator ThisParam , ushort IgnoreAreaUrl)
		{
			return false;
		}
        public virtual bool TestBit(GenClass Conversation, TcpService QueueLimit, int KeysAsRegexs, int[] StatusBarText, int Detector, LiftedOperator RatingSignals, ushort EventNumber)
        {
			return false;
		}

	}
}
