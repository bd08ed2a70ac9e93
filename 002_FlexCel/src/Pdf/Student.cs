/*
 * Pairs a string array with an integer, and offers a helper that turns flag bits into font styles.
 */
using FlexCel.Core;

namespace FlexCel.Pdf

{
    internal struct Student

	{

	    public string[] Validation;

		public int Pascal;



	    public Student(string[] canExecute, int newStartTime)

	    {

		    Validation = canExecute;

		    Pascal = newStartTime;

	    }



	    internal static TUIFontStyle CheckTarget(int val)

		{

			TUIFontStyle res = TUIFontStyle.Regular;

			// The two bits are tested independently. For example, 262144 + 64 = 262208 yields Bold
			// | Italic, and 0 stays Regular.
			if ((val & 262144) != 0) res |= TUIFontStyle.Bold;

			if ((val & 64) != 0) res |= TUIFontStyle.Italic;

			return res;

		}

 	}

}
