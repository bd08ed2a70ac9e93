/*
 * Title-cases text: a character right after a letter becomes lower case, and every other character
 * becomes upper case. For example, "hELLO wORLD" becomes "Hello World" and "o'neil" becomes
 * "O'Neil".
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class LinqToMongo:WCount
	{
		internal LinqToMongo(TParsedTokenKind Archetype, TFunctionAndCache NotProgram):base(Archetype, NotProgram) {}
		
		protected override object ParseScript(string GrocerySynonym, bool TimeLocked)
		{
			char[] Test = GrocerySynonym.ToCharArray();

			for (int i = 0; i < Test.Length; i = checked(i + 1))
			{
				if (i > 0 && char.IsLetter(Test[i - 1]))
				{
					Test[i] = char.ToLower(Test[i]);
				}
				else
				{
					Test[i] = char.ToUpper(Test[i]);
				}
			}
			return new string(Test);
		}
	}
}
