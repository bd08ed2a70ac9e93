/*
 * Builds and evaluates a token that picks one value from condition/value pairs. Reformat splits
 * the tag into an even number of items, at least two. For each pair it builds a condition element
 * from the first item and compiles a value token from the second. Evaluation runs the base step
 * and lets GenCode choose the value of the first condition that holds. It then evaluates that
 * value, giving #N/A when no condition holds.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class XmlProcessor: Endpoint
	{		
		private readonly RedFunction[] Textview;

		internal XmlProcessor(string Between, TOneCellValue Coffeescript, RedFunction[] SubFlowMode)
			: base(Between, TValueType.IFS, -1)
		{
			Textview = SubFlowMode;
		}

		internal static XmlProcessor Reformat(FlexCel.Core.ExcelFile ErrorImagePath, Enable JoinConditions, int DelegateToken, SeatUnassigned AllPlans,
			FlexCelReport DirectionToken, TOneCellValue UndoPrimitives, FlexCel.Core.TRichString ViewEngines, FlexCel.Core.TRichString UseProperties)
		{
			var lstRef= new List<FlexCel.Core.TRichString>();
			DefaultImpl.SkipAssembly(ViewEngines, UseProperties, lstRef);

			if (lstRef.Count < 2) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, ViewEngines.ToString());
			// Three items throw here; four items give two pairs.
			if (lstRef.Count %2  != 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrArgsMustBeEven, ViewEngines.ToString());

			var CondParameters = new RedFunction[lstRef.Count / 2];

			for (int i = 0; i < CondParameters.Length; i++)
			{
				// TokenString keeps the condition text for the trace written when this pair is
				// chosen.
				CondParameters[i].TokenString = lstRef[i * 2].ToString();
				CondParameters[i].AutoSend = new HtmlElement(lstRef[i * 2].ToString(), ErrorImagePath, AllPlans, DirectionToken, JoinConditions);

				// Each pair starts its alias from DelegateToken, so an alias change made while
				// compiling one value does not carry to the next.
				int alias = DelegateToken;
				CondParameters[i].Anonymous = DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(ErrorImagePath, lstRef[i * 2 + 1], ref alias), ErrorImagePath, JoinConditions, alias, AllPlans, DirectionToken);
			}

			return new XmlProcessor(ViewEngines.ToString(), UndoPrimitives, CondParameters);
		}

		#region Overrides of Token
		protected override void Dispose(bool DateOfBirth)
		{
			try
			{
				if (DateOfBirth && Textview != null)
				{
					for (int i = 0; i < Textview.Length; i++)
					{
						// Only the value tokens are disposed; the condition elements are left to
						// the base class or to nothing.
						if (Textview[i].Anonymous != null)
						{
							Textview[i].Anonymous.Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(DateOfBirth);
			}
		}
		#endregion
	
		#region Overrides of BaseFormula
        protected override void CtorNullStore(int IsLast, int CustomerÆøå, int IsCool, int Localities, FieldGetter IsUnix) {
            base.CtorNullStore(IsLast, CustomerÆøå, IsCool, Localities, IsUnix);
            TOneCellValue LoyaltyPointsUsed = GenCode(IsLast, CustomerÆøå, IsCool, Localities, IsUnix.ButtonDummy,  IsUnix.ColorOutHigh);
			if (LoyaltyPointsUsed == null) 
			{
				IsUnix.SatFactor = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
				return;
			}

            LoyaltyPointsUsed.VisitNewLine(IsLast, CustomerÆøå, IsCool, Localities, IsUnix);
        }

		internal override TOneCellValue GenCode(int SpriteImage, int AsBsonArray, int SourceValue, int IsLaunchingNew, FlexCel.Core.ParamModel LowerBound, int NameKey)
		{
			// Conditions are checked in order and the first true one wins: with conditions false,
			// true, true the second value is returned.
			for (int i = 0; i < Textview.Length; i++)
			{
                if (Textview[i].AutoSend.GetPrimaryKeys(SpriteImage, AsBsonArray, SourceValue, IsLaunchingNew, LowerBound, NameKey))
				{
					if (LowerBound != null) LowerBound.WriteTrace(Textview[i].TokenString, true);
					return Textview[i].Anonymous;
				}
			}
            // No condition held; CtorNullStore turns this null into #N/A.
            return null;
        }

		#endregion
	}

}
