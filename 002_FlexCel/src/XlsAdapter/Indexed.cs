/*
 * Base fragment rewriting plus fixed values for DefineMethod and CustomProfile.
 */
using FlexCel.Core;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
	internal class Indexed : CaseExpr
	{

		private readonly TypeTreeNode StartVC;
		private readonly string PayBill;

		/// <summary>
		/// The parser goes to the base, which rewrites its fragment before the fields below are
		/// set.
		/// </summary>
		internal Indexed(IntParser AnotherValue, string Called, string WithTheSubject, string IsEndElement, TXlsxAttribute[] EndKey, string Scheme)
			: base(AnotherValue)
		{
			StartVC.HscalespinBlue = Called;
			StartVC.IsEndOfFile = WithTheSubject;
			StartVC.ServerRegex = IsEndElement;
			StartVC.Capacity = EndKey;
			PayBill = Scheme;
		}

		internal override TypeTreeNode DefineMethod()
		{
			return StartVC;
		}

		internal override string CustomProfile()
		{
			return PayBill;
		}
	}
}
