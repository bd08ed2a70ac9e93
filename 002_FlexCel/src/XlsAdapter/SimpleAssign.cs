/*
 * Bundles one int and nine other fields into a single holder. The parameterless constructor leaves
 * them all at their defaults, and the full constructor copies each argument into one field.
 */
using System.Security;

namespace FlexCel.XlsAdapter
{
	internal class SimpleAssign
	{

		#region Variables
		internal int GetterCache;
		[FlexCel.Core.Borrower]
		internal DestValue Graph;
		[FlexCel.Core.Borrower]
		internal ReflectBlendOp Inherited;
		[FlexCel.Core.Borrower]
		internal AnonymousType FullnameRow;
		internal MockMailTarget Objmodel;
		internal LetExpr ScopeOption;
		internal NativeMD5 StringField;
		internal TChartFontIndexRecord Todoist;
		internal ImageReader IfRange;
		internal RefsSample NextOther;
		#endregion

		internal SimpleAssign() { }

		/// <summary>
		/// The last two parameters cross the field order: FolderSize, the ninth argument, sets
		/// NextOther, and Checkout, the tenth, sets IfRange.
		/// </summary>
		internal SimpleAssign(int Reputation, DestValue TheTextBox, ReflectBlendOp BundleInit, AnonymousType Discount, MockMailTarget IsSetter, LetExpr IsInReplace, NativeMD5 CurrentManager, TChartFontIndexRecord EmitEnabled, RefsSample FolderSize, ImageReader Checkout) 
		{
			GetterCache = Reputation;
			Graph = TheTextBox;
			Inherited = BundleInit;
			FullnameRow = Discount;
			Objmodel = IsSetter;
			ScopeOption = IsInReplace;
			StringField = CurrentManager;
			Todoist = EmitEnabled;
			IfRange = Checkout;
			NextOther = FolderSize;
		}
	}
}
