/*
 * Abstract base for functions that take a text and an optional whole-number count and pass both to
 * ListItems.
 */
namespace FlexCel.Core
{
	internal abstract class CompilerAssign: CSDemo
	{
		#region Abstract Methods
		internal abstract object ListItems(string ExpiredMessage, int LastModified);
		#endregion

		#region Constructors

		protected CompilerAssign(int ConnectionType, OAuthProvider Touched, TrampolineSym SizeLimit):
			base(ConnectionType, Touched, SizeLimit)
		{
		}

		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword Trigger, DoubleOps AnIEnumerable, MisfireHandler MessageLog, TEvalState Create, CodeTimer RootElement)
		{
			// Slot defaults are an empty text and a count of 1; the arg-kind array tells MinusEq
			// how to read each slot.
			object[] doneResults = new object[]{string.Empty,1};
			return MinusEq(Trigger, AnIEnumerable, Create, RootElement, OldParameter, ref doneResults,
				new TArrayArgKind[]{TArrayArgKind.OffParent,TArrayArgKind.TreeNodes}, false);
		}

		protected override object AddOrderBy(DoubleOps Assistant, object[] SpaRoom12)
		{
			// Slot 0 must hold a string and slot 1 an int, or these casts throw
			// InvalidCastException.
			return ListItems((string)SpaRoom12[0],(int)SpaRoom12[1]);
		}
		#endregion
	}
}
