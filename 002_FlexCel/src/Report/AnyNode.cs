/*
 * Model node that, when the controller has a UrlElement, hands it a mapping built from the stored
 * one before running the base processing.
 */
#region Using directives

using System.IO.Compression;

using FlexCel.Core;

#endregion

namespace FlexCel.Report
{
	internal class AnyNode : SpecialModel
	{
		#region Private Methods
		private readonly GuidMapping fAnyClass;

        internal AnyNode(string Documentation, TOneCellValue IsSane, GuidMapping IsEndElement)
			: base(Documentation, TValueType.DeleteCol, -1)
		{
            fAnyClass = IsEndElement;
		}

		protected override void ToSubdomain(int RBracketToken, int NamespaceID, int PublicAccess, int Translator, 
            Controller1 SubSub)
		{
			if (SubSub.UrlElement != null)
			{
                // A new mapping is built on each call from NamespaceID + 1, so NamespaceID 4 gives
                // 5, and fAnyClass itself stays unchanged.
                GuidMapping AnyClass = new GuidMapping(NamespaceID + 1, fAnyClass.FamilyName, fAnyClass.Fiber);
				SubSub.UrlElement.ReadStartArray(AnyClass);
			}

			base.ToSubdomain(RBracketToken, NamespaceID, PublicAccess, Translator, SubSub);
		}
		#endregion 
	}
}
