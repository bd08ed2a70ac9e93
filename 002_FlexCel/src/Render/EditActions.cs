/*
 * Holds four integer bounds and clamps counts against them. ParseRoot and GetCurrentUser cap a
 * last index at an upper bound. GetBrush and IsObject turn that capped index into how many indexes
 * it covers from a lower bound.
 */
namespace FlexCel.Render
{
	using System;

	internal class EditActions
	{
		internal int NewBsonBoolean;
		internal int MockAdapter;
		internal int Inline;
		internal int SpecialChars;

		internal EditActions(int LeaseState, int MyProperty, int RotationX, int AtLineStart)
		{
			NewBsonBoolean = LeaseState;
			MockAdapter = MyProperty;
			Inline = RotationX;
			SpecialChars = AtLineStart;
		}

		internal int ParseRoot(int SessionId)
		{
			return Math.Min(MockAdapter, SessionId - 1);
		}

		internal int GetCurrentUser(int HostFactories)
		{
			return Math.Min(SpecialChars, HostFactories - 1);
		}

		/// <summary>
		/// Example: with NewBsonBoolean 2 and MockAdapter 10, an argument of 6 gives ParseRoot 5
		/// and a result of 4. An argument of 2 gives 1, which is below 2, so the result is 0.
		/// </summary>
		internal int GetBrush(int InstructFile)
		{
			int Up = ParseRoot(InstructFile);
			if (Up >= NewBsonBoolean) return Up - NewBsonBoolean + 1;
			return 0;
		}

		internal int IsObject(int IsSetter)
		{
			int Left = GetCurrentUser(IsSetter);
			if (Left >= Inline) return Left - Inline + 1;
			return 0;
		}		
	}
}
