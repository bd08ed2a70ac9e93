/*
 * Evaluates to the value of OperatorsMask times the cosine of Expire applied to the value of
 * INDEXED, both evaluated with the same three arguments; it writes itself as "cos".
 */
using System;

namespace FlexCel.Core
{
	internal class BlendConstant : GrandChild
	{
		protected override double ReplaceNode(int CreatedForm, TDrawingRelativeRect OptAttributes, Guid TestClient)
		{
			return OperatorsMask.RenderHeroCard(CreatedForm, OptAttributes, TestClient) * Math.Cos(Expire(INDEXED.RenderHeroCard(CreatedForm, OptAttributes, TestClient)));
		}

		internal override string VisitElement()
		{
			return "cos";
		}

        public override NodeWrapper IsNested(PropertyGetter BufferedEvents)
		{
			// The copy starts as a fresh instance and ToRgbColor is given the argument to fill it
			// in.
			return ToRgbColor(new BlendConstant(), BufferedEvents);
		}
	}
}
