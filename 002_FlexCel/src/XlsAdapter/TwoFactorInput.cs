/*
 * TwoFactorInput holds three flags, a number and an AnonymousType reference. LoadPostData copies
 * all of them into a new instance.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	





	#endregion
	internal class TwoFactorInput
	{
		internal bool TrafficDelay = default(bool);
		internal bool CorrId = default(bool);
		internal bool CharSetTypeRef = default(bool);
		internal AnonymousType FirstEventId = null;
		internal double RecoveryAction = default(double);
		internal TwoFactorInput LoadPostData()
		{
			// The flags and the number are copied by value, but FirstEventId is shared with the
			// original.
			return new TwoFactorInput()
			{
				TrafficDelay = this.TrafficDelay, 
				CorrId = this.CorrId, 
				CharSetTypeRef = this.CharSetTypeRef, 
				FirstEventId = this.FirstEventId, 
				RecoveryAction = this.RecoveryAction, 
			};
		}
	}
}
