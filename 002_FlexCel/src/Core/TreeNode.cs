using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Represents a token for the parsing tree.
	/// </summary>
	internal class TreeNode
	{
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		internal TreeNode(ExcelFile xls, int actPtg, int args, int pos):this(xls, null, actPtg, args, pos)
		{
		}

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		internal TreeNode(ExcelFile xls, string display, int actPtg, int args, int pos)
		{
			TagWrap = xls;
			Markup = display;
			MarginControl = actPtg;
			WriteThrough = args;
			WTimeout = pos;
		}


		/// <summary>
		/// Current xls file.
		/// </summary>
		[Borrower]
		public ExcelFile TagWrap;

		/// <summary>
		/// Current token string. For example, for arguments (or parenthesis) is "(", for infix operators is "+", "-", "*", etc.
		/// For unary operators it is "()". For functions, it is the function name.
		/// For textboxes out of a formula, it is the name of the textbox, and the func and arg count can be used to get the index or the function.
		/// </summary>
		internal string Markup;

		/// <summary>
		/// Current token type (see CParser.FuncType, ParserToken.OpType, ParserToken.TokenGroup, ParserToken.SpecialGroup, 
		/// or ParserToken.XmlXAttPgm.
		/// For functions, is the function number, for other types (like TextBox) it can be used to get extra information.
		/// </summary>
		internal int MarginControl;

		/// <summary>
		/// Only used on OpType.Func. For all other token types it is 0. It contains the number of arguments for the current token.
		/// </summary>
		internal int WriteThrough;

		/// <summary>
		/// Only used to track errors. This field indicates the position where an error occured or
		/// is expected, the next time the parser finds an invalid character.
		/// </summary>
		internal int WTimeout;
	}
}
