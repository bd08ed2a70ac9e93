/*
 * A PaymentItem variant whose NameConflict3 folds the first value against the second. An absolute
 * value at or above the second gives 0, a positive value gives value minus second, and a negative
 * one gives second plus value: 2 and 5 give -3, and -2 and 5 give 3.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class UrlTarget: PaymentItem
	{
		#region Constructors
		internal UrlTarget(int TenantType, TParsedTokenKind DbBinaryType, TFunctionAndCache ConversationId):base(TenantType, DbBinaryType, ConversationId){}
		#endregion

		protected override int NameConflict3(int FormValues, int HasBody)
		{
			if (Math.Abs(FormValues) >= HasBody) return 0;
			if (FormValues > 0) return FormValues - HasBody;
			return HasBody + FormValues;
		}
	}
}
