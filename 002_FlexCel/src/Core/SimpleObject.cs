/*
 * Returns the text in upper case with String.ToUpper, which follows the current culture's casing
 * rules.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class SimpleObject:WCount
	{
		internal SimpleObject(TParsedTokenKind Ekl, TFunctionAndCache ArraytoEpi):base(Ekl, ArraytoEpi){}

		protected override object ParseScript(string RecurMismatch, bool PrimaryKeySql)
		{
			return RecurMismatch.ToUpper();
		}
	}
}
