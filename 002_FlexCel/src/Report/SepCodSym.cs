/*
 * Picks one of several values by comparing a switch value with case keys. ZeroInZeroOut reads the
 * switch expression, then pairs of key and result, with an odd trailing argument used as the
 * default. GetMatch evaluates the switch value and returns the result of the first case that
 * equals it or is the default. ToLineRange evaluates that result, or gives #N/A when no case
 * matches.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class SepCodSym: ProcSym32
	{
		private readonly TOneCellValue Managed;

		/// <summary>
		/// Cases are kept in argument order. A default, when present, is last and has no
		/// LineComment.
		/// </summary>
		private readonly SchemaScope[] RenderControl;
		/// <summary>
		/// The workbook's OptionsDates1904 setting, used when both sides are converted for
		/// comparison.
		/// </summary>
		private readonly bool OPTIONS;

        internal SepCodSym(string CursorPosition, TOneCellValue ClassOrder, TOneCellValue MemberProvider, SchemaScope[] NextActionTime, bool IsOverridable)
			: base(CursorPosition, TValueType.SWITCH, -1)
		{
			Managed = MemberProvider;
			RenderControl = NextActionTime;
			OPTIONS = IsOverridable; 
		}

		internal static SepCodSym ZeroInZeroOut(ExcelFile RequestTraces, UIRequestTools CreditText, int PreComments, UpdateResult RequestedBy, FlexCelReport AssetsDir, TOneCellValue TypeRequested, TRichString TextWrapping, TRichString RawJson)
		{
            List<TRichString> AddressCollection = new List<TRichString>();
            ActionManager.IsAltGr(TextWrapping, RawJson, AddressCollection);
            if (AddressCollection.Count < 3)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TextWrapping.ToString());
            // Example with 6 arguments: 3 cases, keys at 1 and 3, results at 2 and 4, and argument
            // 5 as the default. With 5 arguments there are 2 cases and no default; with 4,
            // argument 3 is the default.
            SchemaScope[] StoryTypes = new SchemaScope[AddressCollection.Count / 2];
			for (int i = 0; i < StoryTypes.Length; i++)
			{
				// j points at the key and moves on to the result only when a key exists, so a
				// default reads its result from j itself.
				int j = 1 + i * 2;
				if (j < AddressCollection.Count - 1)
				{
					StoryTypes[i].EnumValue = AddressCollection[j].ToString(); 
					StoryTypes[i].LineComment = new ActionQueue(AddressCollection[j].ToString(), RequestTraces, RequestedBy, AssetsDir, CreditText); 
					j++;
				}
				else 
				{
					StoryTypes[i].EnumValue = "(default)";
				}

				int Offset2 = PreComments;
				StoryTypes[i].Watch = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(RequestTraces, AddressCollection[j], ref Offset2), RequestTraces, CreditText, Offset2, RequestedBy, AssetsDir); 
			}
            int ConstTokens = PreComments;

			return new SepCodSym(TextWrapping.ToString(), TypeRequested, ActionManager.ReadFieldType(ActionManager.WriteFlyweight(RequestTraces, AddressCollection[0], ref ConstTokens), RequestTraces, CreditText, ConstTokens, RequestedBy, AssetsDir), 
				StoryTypes, RequestTraces.OptionsDates1904);
		}

        protected override void Dispose(bool WithDynamic)
        {
            try
            {
                if (WithDynamic)
                {
                    if (Managed != null) Managed.Dispose();
                    if (RenderControl != null)
                    {
                        for (int i = 0; i < RenderControl.Length; i++)
                        {
                            if (RenderControl[i].Watch != null) RenderControl[i].Watch.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(WithDynamic);
            }
        }

		protected override void ToLineRange(int WeeklyToken, int HasPInvokeInfo, int ShouldShow, int DelegateType, RootModule TheTextBox)
		{
			base.ToLineRange(WeeklyToken, HasPInvokeInfo, ShouldShow, DelegateType, TheTextBox);

			TOneCellValue TotalMinutes = GetMatch(WeeklyToken, HasPInvokeInfo, ShouldShow, DelegateType, TheTextBox.StressTest, TheTextBox.BadUri); 
			if (TotalMinutes == null) 
			{
				TheTextBox.ObjectDef = TFlxFormulaErrorValue.ErrNA; 
				return; 
			}
			TotalMinutes.LessOrEqual(WeeklyToken, HasPInvokeInfo, ShouldShow, DelegateType, TheTextBox);
		}

		internal override TOneCellValue GetMatch(int ModifierTokens, int ImageName, int Libexec, int NeedDetail, TextAnchorTree MyselfConst, int IsFreeOfCharge)
		{
			RootModule InitialTokens = new RootModule(MyselfConst); 
			Managed.LessOrEqual(ModifierTokens, ImageName, Libexec, NeedDetail, InitialTokens); 

			for (int i = 0; i < RenderControl.Length; i++)
			{
                // A case with no key matches anything. Because the default is last, all keys are
                // tried first.
                if (RenderControl[i].LineComment == null || FindSegment(InitialTokens.ObjectDef, RenderControl[i].LineComment.TestMoveTo(ModifierTokens, ImageName, Libexec, NeedDetail, MyselfConst, IsFreeOfCharge)))
                {
                    // The trace entry records the switch value and the chosen key.
                    if (MyselfConst != null) MyselfConst.ElemMatch("(switch)" + FlexCel.Core.ExplainPlan.ResolveForIL(InitialTokens.ObjectDef) + " = " + RenderControl[i].EnumValue, true);
                    return RenderControl[i].Watch;
                }
            }
			return null;
		}


		private bool FindSegment(object InputType, object MenuOrder)
		{
			TFlxFormulaErrorValue Jar;
            // Both values are converted using the workbook's date setting before comparing.
            int CherryRollup = Matcher.SpriteImages(TExcelTypes.ConvertToAllowedObject(InputType, this.OPTIONS), TExcelTypes.ConvertToAllowedObject(MenuOrder, this.OPTIONS), out Jar);
			// Any error value other than the one cast from 255 counts as no match. Otherwise a
			// comparison result of 0 means the values are equal.
			if (Jar != (TFlxFormulaErrorValue)255) return false; 

            return CherryRollup == 0;
		}

    }
}
