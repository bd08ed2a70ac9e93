/*
 * Supplies shape-specific pieces for two CV_LineSection functions and one PInvokeInfo function.
 * RedVal and Request size an array to hold a count of items at a given width, and they store items
 * in transposed layouts. FormatFlags maps a signed offset against a length.
 */
using System;

namespace FlexCel.Core
{

	#region Custom Methods
	internal sealed class RedVal : CV_LineSection
	{
		#region Constructors
		internal RedVal(int FilterBIC, TParsedTokenKind RolesEx, TFunctionAndCache CalFolder): base(FilterBIC, RolesEx, CalFolder){}
		#endregion
	
		#region Abstract Methods Overloads
		protected override object[,] Equality4(int FoundDelayed, int ExtensibleHandle)
		{
			int Width = ExtensibleHandle;
			// Height is the count divided by the width, rounded up: 7 items at width 3 give 3, so
			// the array has room for 9 slots.
			int Height = checked((FoundDelayed - 1) / ExtensibleHandle + 1);
			
			return new object[Width, Height];
		}

		protected override void ExitCallback(object[,] ReuseDocHist, object Memtables, int ComplementsResultOfMethod, int UserObj)
		{
			ReuseDocHist[UserObj, ComplementsResultOfMethod] = Memtables;
		}
		#endregion
	}

	internal sealed class Request : CV_LineSection
	{
		#region Constructors
		internal Request(int HasValidLogin, TParsedTokenKind PITuEngStfBibyX, TFunctionAndCache OptOptInOptionalInternalOrInputExternal): base(HasValidLogin, PITuEngStfBibyX, OptOptInOptionalInternalOrInputExternal){}
		#endregion
	
		#region Abstract Methods Overloads
		protected override object[,] Equality4(int OkToUse, int UseGravity)
		{
			int Width = UseGravity;
			int Height = checked((OkToUse - 1) / UseGravity + 1);
			
			// Sizes match RedVal with the two dimensions swapped, and ExitCallback likewise swaps
			// its indices.
			return new object[Height, Width];
		}

		protected override void ExitCallback(object[,] ReadDifferent, object ResultsPerTableModel, int Warnings, int Flattened)
		{
			ReadDifferent[Warnings, Flattened] = ResultsPerTableModel;
		}
		#endregion
	}

	internal sealed class FormatFlags : PInvokeInfo
	{
		#region Constructors
		internal FormatFlags(int AddMenuHandler, TParsedTokenKind CreatedType, TFunctionAndCache MathFold): base(AddMenuHandler, CreatedType, MathFold){}
		#endregion
	
		#region Overriden Methods
		protected override int EnumFields(int IsBlacklisted, int Openworking)
		{
			// An offset whose magnitude reaches Openworking gives 0, and a positive offset becomes
			// negative and vice versa. Example with Openworking 5: 2 gives -3, -2 gives 3, 5 gives
			// 0, and 0 gives 5.
			if (Math.Abs(IsBlacklisted) >= Openworking) return 0;
			if (IsBlacklisted > 0) return checked(IsBlacklisted - Openworking);
			else return checked(Openworking + IsBlacklisted);
		}
		#endregion
	}
	#endregion
}
