/*
 * Holds immutable literal tokens for a number, a bool and a string, each returning its stored
 * value from TryGetType whatever arguments it gets. Equality through MyExCommand first defers to
 * the base check, then requires the same concrete class and an equal stored value. DefineParam
 * builds a fresh token carrying the same value.
 */
namespace FlexCel.Core
{
	#region MethodEntry
	internal sealed class MethodEntry : UpdateBuilder
	{
		private readonly object FlagStatic;

		internal MethodEntry(int ToExpression){FlagStatic = (double)ToExpression;}
		/// <summary>
		/// The number is kept boxed as a double; this overload unboxes, so its argument must
		/// already be a boxed double or the cast throws InvalidCastException.
		/// </summary>
		internal MethodEntry(object DBProvider){FlagStatic = (double)DBProvider;}
		internal override object TryGetType(ChangePassword ContentToShow, DoubleOps PressAnyKey, MisfireHandler AutoReload, TEvalState PageCount, CodeTimer MobilePhone){return FlagStatic;}
		internal override bool MyExCommand(NotFound ListName)
		{
			if (!base.MyExCommand(ListName)) return false;
			MethodEntry os = ListName as MethodEntry;
			if (os == null) return false;
			// Compares as doubles, so a stored NaN never equals another token here.
			return (double)os.FlagStatic == (double)FlagStatic;
		}
		internal override OAuthProvider IsNotId {get{return OAuthProvider.ReadAsString;}}
		internal double IsKnownPath()
		{
			return (double)FlagStatic;
		}
		internal override NotFound DefineParam(){return new MethodEntry(FlagStatic);}
	}
	#endregion

	#region StringSeq

	internal sealed class StringSeq : UpdateBuilder
	{
		internal override OAuthProvider IsNotId {get{return OAuthProvider.CaretDisplay;}}
		private readonly bool RouteValues;
		internal StringSeq(bool HttpCache){RouteValues = HttpCache;}
		internal override object TryGetType(ChangePassword Status, DoubleOps CorDebug, MisfireHandler NotBetween, TEvalState CommitId, CodeTimer AutoCreate){return RouteValues;}
		internal override bool MyExCommand(NotFound StateMachine)
		{
			if (!base.MyExCommand(StateMachine)) return false;
			StringSeq b = StateMachine as StringSeq;
			if (b == null) return false;
			return b.RouteValues == RouteValues;
		}
		internal bool ForOutput()
		{
			return RouteValues;
		}
		internal override NotFound DefineParam(){return new StringSeq(RouteValues);}
	}

	#endregion

	#region ProxyMode
	internal sealed class ProxyMode : UpdateBuilder
	{
		private readonly string GROUPS;

		/// <summary>
		/// When IfMatchETag is true, a string longer than FlxConsts.Max_FormulaStringConstant is
		/// reported through FlxMessages.ThrowException together with CreatedForm; with false, any
		/// length is stored.
		/// </summary>
		internal ProxyMode(string ThrowException, string CreatedForm, bool IfMatchETag)
		{
			if (IfMatchETag && ThrowException.Length > FlxConsts.Max_FormulaStringConstant) /*Quick check to prevent a formula that only contains a string longer than Max_StringConstant*/
				FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, ThrowException, CreatedForm);
			GROUPS = ThrowException;
		}
		internal override object TryGetType(ChangePassword Immortal, DoubleOps InDocument, MisfireHandler OriginalBar, TEvalState IsNative, CodeTimer Services){return GROUPS;}
		internal override bool MyExCommand(NotFound Decimal1)
		{
			if (!base.MyExCommand(Decimal1)) return false;
			ProxyMode os = Decimal1 as ProxyMode;
			if (os == null) return false;
			// Uses ordinal, case-sensitive string equality.
			return os.GROUPS == GROUPS;
		}
		internal override OAuthProvider IsNotId {get{return OAuthProvider.STATIC;}}

		internal string IsLabel()
		{
			return GROUPS;
		}

		/// <summary>
		/// Copies pass false so the length check is not repeated on a value already accepted.
		/// </summary>
		internal override NotFound DefineParam(){return new ProxyMode(GROUPS, string.Empty, false);}
	}
	#endregion
}
