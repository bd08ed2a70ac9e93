/*
 * Nineteen members with implicit values 0 to 18, in declaration order.
 */
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal enum RootContext
	{
		GreaterEqual,
		NiCompiler,
		Bindings,
		ActualPos,
		IsDropped,
		FaultBlock,
		PortCount,
		TypeMembers,
		LocaleEN,
		RaiseEventRole,
		NFileSizeHigh,
		DbPathDefault,
		ImageIdField,
		LocalIndex,
		YieldBreak,
		Decimal32,
		Change,
		WorkingSet64,
		/// <summary>
		/// Last member, at 18; inserting a member earlier shifts every later value.
		/// </summary>
		GenericExecute,
	}
}
