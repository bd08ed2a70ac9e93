/*
 * Evaluates to the value of OperatorsMask times the sine of Expire applied to the value of
 * INDEXED, both evaluated with the same arguments; it writes itself as "sin".
 */
using System;

namespace FlexCel.Core
{
    internal class LabelsRange : GrandChild
	{
        protected override double ReplaceNode(int CommentTags, TDrawingRelativeRect AttributeCount, Guid MemberNames)
		{
			return OperatorsMask.RenderHeroCard(CommentTags, AttributeCount, MemberNames) * Math.Sin(Expire(INDEXED.RenderHeroCard(CommentTags, AttributeCount, MemberNames)));
		}

		internal override string VisitElement()
		{
			return "sin";
		}

        public override NodeWrapper IsNested(PropertyGetter OnMissing)
		{
			return ToRgbColor(new LabelsRange(), OnMissing);
		}
	}
}
