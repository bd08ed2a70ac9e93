/*
 * Evaluates to the value of OperatorsMask times the tangent of Expire applied to the value of
 * INDEXED, both evaluated with the same arguments; it writes itself as "tan".
 */
using System;

namespace FlexCel.Core
{
	internal class WhenFooFilter : GrandChild
	{
		protected override double ReplaceNode(int BehaviorTypes, TDrawingRelativeRect ShippingCode, Guid Balance)
		{
			return OperatorsMask.RenderHeroCard(BehaviorTypes, ShippingCode, Balance) * Math.Tan(Expire(INDEXED.RenderHeroCard(BehaviorTypes, ShippingCode, Balance)));
		}

		internal override string VisitElement()
		{
			return "tan";
		}

        public override NodeWrapper IsNested(PropertyGetter VersionMinor)
		{
			return ToRgbColor(new WhenFooFilter(), VersionMinor);
		}
	}
}
