/*
 * Holds five flags; InternalCancel uses MemberwiseClone, which copies them all since every field
 * is a bool.
 */
namespace FlexCel.XlsAdapter
{
	#region MemberCore
	internal class MemberCore 
	{
		internal bool SameAccess;
		internal bool ChildValidator;
		internal bool TagNoWrap;
		internal bool SELECT;
		internal bool ILanguage;

		internal MemberCore InternalCancel()
		{
			return (MemberCore)MemberwiseClone();
		}
	}
	#endregion
}
