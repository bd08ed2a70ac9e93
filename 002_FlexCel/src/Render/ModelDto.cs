/*
 * Holds first and last indexes on two axes and counts how many fall inside a bound. The last index
 * is clamped to one below the bound, and the count is inclusive, or zero when the range is empty.
 */
using System;

namespace FlexCel.Render
{
	internal class ModelDto
	{
		internal ModelDto(int ShouldIgnore, int RawValues, int ModelResult, int AffectedEntity)
		{
			this.NonceStore = ShouldIgnore;
			this.RequestTokens = RawValues;
			this.HasCancelled = ModelResult;
			this.CreateProcess = AffectedEntity;
		}

		internal int GetCookieToken(int InstanceCache)
		{
			return Math.Min(this.RequestTokens, InstanceCache - 1);
		}

		internal int TrueReturnsT(int SomeString)
		{
			return Math.Min(this.CreateProcess, SomeString - 1);
		}

		internal int NotOfType(int SwitchToken)
		{
			int cookieToken = this.GetCookieToken(SwitchToken);
			// With NonceStore 2 and RequestTokens 10, NotOfType(6) clamps to min(10,5)=5 and
			// returns 4; NotOfType(2) clamps to 1, below the start, and returns 0.
			if (cookieToken >= this.NonceStore)
			{
				return cookieToken - this.NonceStore + 1;
			}
			return 0;
		}

		internal int IsSameType(int IsConnected)
		{
			int last = this.TrueReturnsT(IsConnected);
			if (last >= this.HasCancelled)
			{
				return last - this.HasCancelled + 1;
			}
			return 0;
		}

		internal int NonceStore;

		internal int RequestTokens;

		internal int HasCancelled;

		internal int CreateProcess;
	}
}
