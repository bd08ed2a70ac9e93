/*
 * Represents a call to a user-defined function inside a report expression. AddTaskAsync splits the
 * call's parameter text into pieces and parses each piece into a cell value, and the new node
 * keeps the function and that argument array. On evaluation, CtorNullStore evaluates the arguments
 * in order into an object array, passes it to the function's Evaluate and stores the result on the
 * caller's FieldGetter; Dispose releases the arguments.
 */
using System;

namespace FlexCel.Report
{
	#region ReportCopy X

	internal class ByteEnum : Endpoint
	{
		[FlexCel.Core.Borrower]
		internal TFlexCelUserFunction Sections;
		internal TOneCellValue[] XamlNamespace;

		internal ByteEnum(string IndentEnumBody, TOneCellValue TargetObject, TFlexCelUserFunction CommandName, TOneCellValue[] IsByReference, int SeatType) : base(IndentEnumBody, TValueType.Array, SeatType)
		{
			// A missing function is rejected here, so CtorNullStore can call Sections.Evaluate
			// without a null check.
			if (CommandName == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUndefinedUserFunction);
			Sections = CommandName;
			XamlNamespace = IsByReference;
		}

		internal static ByteEnum AddTaskAsync(FlexCel.Core.ExcelFile FormattedPhone, Enable DummyProp, SeatUnassigned DequeueCount, FlexCelReport IsUndecided, TFlexCelUserFunction NoElement, TOneCellValue Expressions, FlexCel.Core.TRichString DateTimeField, FlexCel.Core.TRichString SalePrice, int ResetPeriod)
		{
			System.Collections.Generic.List<FlexCel.Core.TRichString> Parameters = new System.Collections.Generic.List<FlexCel.Core.TRichString>();
			// CState goes to TestSetAliases by reference and is not reset between parameters, so
			// the value one parameter leaves in it is where the next one starts.
			int CState = -1;
			DefaultImpl.SkipAssembly(DateTimeField, SalePrice, Parameters);
			TOneCellValue[] ReArgs = new TOneCellValue[Parameters.Count];
				
			for(int i = 0; i < ReArgs.Length; i++) 
				ReArgs[i] = DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(FormattedPhone, Parameters[i], ref CState), FormattedPhone, DummyProp, CState, DequeueCount, IsUndecided);  
				
			return new ByteEnum(DateTimeField.ToString(), Expressions, NoElement, ReArgs, ResetPeriod);
		}

		protected override void Dispose(bool StickyVisible)
		{
			try
			{
				if (StickyVisible)
				{
					foreach(TOneCellValue uef in XamlNamespace)
						if (uef != null) uef.Dispose();

				}
			}
			finally
			{
				base.Dispose(StickyVisible);
			}
		}


		protected override void CtorNullStore(int VisualTop, int RankCode, int AddressLine1, int ExtentHeight, FieldGetter FooValueBar)
		{
			object[] Args = new Object[XamlNamespace.Length];

			FieldGetter DelayedState = new FieldGetter();

			for (int i = 0; i < Args.Length; i++)
			{
				// One FieldGetter serves every argument: PrepareRequest runs first, then the three
				// fields are copied from the caller's current state.
				DelayedState.PrepareRequest();
				DelayedState.PackageNumber = FooValueBar.PackageNumber;
				DelayedState.ColorOutHigh = FooValueBar.ColorOutHigh;
				DelayedState.ButtonDummy = FooValueBar.ButtonDummy;
				XamlNamespace[i].VisitNewLine(VisualTop, RankCode, AddressLine1, ExtentHeight, DelayedState);
				Args[i] = DelayedState.SatFactor;
				// A positive PackageNumber from an argument is written back to the caller, so
				// later arguments start from it and it remains after the call.
				if (DelayedState.PackageNumber > 0)
				{
					FooValueBar.PackageNumber = DelayedState.PackageNumber;
					FooValueBar.ColorOutHigh = DelayedState.ColorOutHigh;
				}
			}

			FooValueBar.SatFactor = Sections.Evaluate(Args);
			FooValueBar.Function = CurrentStatus;
		}
	}
	#endregion

}
