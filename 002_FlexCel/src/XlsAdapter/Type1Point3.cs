/*
 * An abstract base with overridable defaults: GetTsiToken gives 4, and InitToolbar adds 4 to it,
 * which gives 8 by default. Cloning is a shallow MemberwiseClone.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal abstract class Type1Point3 : ItemsSample
	{
		internal abstract byte AddTab();

		internal virtual void ComposeEmail()
		{
		}

		internal static void ErrorMessage4(ref int SubSomething, int Afternoon, int ShouldShow, XlsErr ExpectedUser)
		{
			// The ref value changes even when it is out of range; 10 plus -12 leaves -2, and the
			// error then gets -1 and ShouldShow + 1, both as 1-based numbers.
			SubSomething += Afternoon;
			if (SubSomething >= 0 && SubSomething <= ShouldShow)
			{
				return;
			}
			XlsMessages.ThrowException(ExpectedUser, new object[]
			{
				SubSomething + 1,
				ShouldShow + 1
			});
		}
		internal virtual bool IsDebugging => false;

		internal virtual void AcquireLease(TXlsCellRange SymDocuments, int EqualValidator, int ParentFolder, int ReceiveCalls, CreateBug MarshalInfo)
		{
		}

		protected override ItemsSample SetPluralizer(CreateBug IsBsonMinKey)
		{
			return (Type1Point3) MemberwiseClone();
		}

		internal override int InitToolbar()
		{
			return checked(GetTsiToken() + 4);
		}

		internal override int GetTsiToken()
		{
			return 4;
		}
	}
}
