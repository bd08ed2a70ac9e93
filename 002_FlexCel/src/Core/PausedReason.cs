/*
 * Extracts part of a text from a 1-based start and a character count, for single values or cell by
 * cell over arrays. NotFound.TestRollback reads the count and then the start, and
 * NotFound.RuleForEach reads the text. Each fills a scalar and an array out value, and any
 * non-null result it returns is passed straight back.
 */
namespace FlexCel.Core
{
	internal sealed class PausedReason: CSDemo
	{
		#region Constructors
		public PausedReason(OAuthProvider UseExplict, TrampolineSym IsolationLevel):
			base(3, UseExplict, IsolationLevel)
		{
		}

		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword NeedDuration, DoubleOps IsPreserveSig, MisfireHandler Values1, TEvalState Locals, CodeTimer Sharded)
		{
			object[,] useProxy = null;
			object[,] isPreserveSig = null;
			object[,] ephemeralAppArgs = null;

			int useProxyParam = 0, ephemeralAppArgsParam_index = 0;
			object initResult, returnValue = NotFound.TestRollback(NeedDuration, IsPreserveSig, Locals, Sharded, ref useProxyParam, out useProxy);
			if (returnValue != null) return returnValue;
			initResult = NotFound.TestRollback(NeedDuration, IsPreserveSig, Locals, Sharded, ref ephemeralAppArgsParam_index, out isPreserveSig);
			if (initResult != null) return initResult;

			string ephemeralAppArgsParam = string.Empty;
			initResult = NotFound.RuleForEach(NeedDuration, IsPreserveSig, Locals, Sharded, ref ephemeralAppArgsParam, out ephemeralAppArgs);
			if (initResult != null) return initResult;

			// When any argument came back as an array, NotFound.IsNumeric builds the result array.
			// For each cell, the three lookups load that cell's start, count and text into the
			// scalar variables, and the cell is computed only when all three return true.
			if (useProxy != null || ephemeralAppArgs != null || isPreserveSig != null)
			{
				object[,] arr;
				NotFound.IsNumeric(ref useProxy, ref ephemeralAppArgs, ref isPreserveSig, useProxyParam, ephemeralAppArgsParam, ephemeralAppArgsParam_index, out arr);
				for (int row = 0; row < arr.GetLength(0); row++)
					for (int col = 0; col < arr.GetLength(1); col++)
						if (NotFound.ThenContains(ref arr, ref useProxy, row, col, out useProxyParam) && NotFound.ThenContains(ref arr, ref isPreserveSig, row, col, out ephemeralAppArgsParam_index) && NotFound.ComputeHashKey(ref arr, ref ephemeralAppArgs, row, col, out ephemeralAppArgsParam)) arr[row, col] = ExecuteAsPost(ephemeralAppArgsParam ,ephemeralAppArgsParam_index ,useProxyParam);
				return NotFound.CreateFolder(arr);
			}
			else
			{
				return ExecuteAsPost(ephemeralAppArgsParam, ephemeralAppArgsParam_index, useProxyParam);
			}
		}
		private static object ExecuteAsPost(string NotAvailable, int LevelOrdinal, int CanRedo)
		{
			// A start past the end gives an empty string rather than an error.
			if (LevelOrdinal < 1 || CanRedo < 0) return TFlxFormulaErrorValue.ErrValue;
			if (LevelOrdinal - 1 < 0 || LevelOrdinal - 1 >= NotAvailable.Length) return string.Empty;

			checked
			{
				// The addition is checked, so a count near int.MaxValue throws OverflowException
				// instead of wrapping. Example: "Hello", start 2, count 10 gives count 4 and
				// "ello".
				if (LevelOrdinal - 1 + CanRedo > NotAvailable.Length) CanRedo = unchecked(NotAvailable.Length - (LevelOrdinal - 1));
			}
			return NotAvailable.Substring(LevelOrdinal - 1, CanRedo);
		}
		#endregion
	}
}
