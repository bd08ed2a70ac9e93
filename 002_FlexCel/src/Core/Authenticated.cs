using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;

namespace FlexCel.Core
{
	internal sealed class Authenticated: Matcher
	{
		private readonly string OutIdx;
        private readonly string CookieName;

		/// <summary>
		/// Holds two text parts that ForwardReply joins; evaluation never uses them.
		/// </summary>
		public Authenticated(string Primitive, string WholeWords):base(0)
		{
            OutIdx = Primitive;
            CookieName = WholeWords;
		}

        internal override OperationType StrictMode { get { return OperationType.WButton; } }

		#region TParsedType Members

		/// <summary>
		/// Evaluating this token always gives #N/A.
		/// </summary>
		internal override object TestDistinctId(ReadAllEvents Template, DateTimeUtils TypeAttr, DataDirectory IsThis, ArgModel QBitCount, ComplexItem CreditCard)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal override OperationType Myself
		{
			get { return OperationType.CloseInput; }
		}

		internal override OperationType Memento
		{
			get { return OperationType.CloseInput; }
		}

		#endregion

		public string ForwardReply()
		{
            // Example: "Book" and "Sheet1" give "Book[Sheet1]".
            string trueText = OutIdx + '[' + CookieName + ']';
            return trueText;
		}


	}
}
