/*
 * A PaymentItem variant whose NameConflict3 returns its first argument unchanged and ignores the
 * second.
 */
namespace FlexCel.Core
{
	internal sealed class DbReference: PaymentItem
	{
		#region Constructors
		internal DbReference(int ScrolledWindow, TParsedTokenKind AdjustLocation, TFunctionAndCache ReadWriteProp):base(ScrolledWindow, AdjustLocation, ReadWriteProp){}
		#endregion

		protected override int NameConflict3(int Claims, int ImageSource)
		{
			return Claims;
		}
	}
}
