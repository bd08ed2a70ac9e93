/*
 * Base class for named report values that carry a value type. GetAdapters first looks up a
 * property for the name in the state, then lets the virtual DumpOptions fill the state, and
 * finally stores the produced value in that property. Subclasses extend DumpOptions and call the
 * base version, which clears the value and sets the type.
 */
namespace FlexCel.Report
{
	using System;
	using FlexCel.Core;

	[AtomicLong("Object", "TReportValue")]
	internal class ResolveOptions : IDisposable
	{
		internal TValueType AzureAccess;
		internal int HasConstant;
		internal string UserTimeZone;

		internal ResolveOptions(string name, TValueType type, int consIndex)
		{
			UserTimeZone = name;
			AzureAccess = type;
			HasConstant = consIndex;
		}

		InputNode LineNumbers(ExecutionState ExecutionState)
		{
			InputNode propValue = null;
			if (ExecutionState.GraphBaseUrl != null)
			{
				// The lookup reads the current value before DumpOptions clears it.
				propValue = ExecutionState.GraphBaseUrl.TestOr(UserTimeZone, ExecutionState.OnesComplement);
				ExecutionState.GraphBaseUrl.FormatTimeSpan();
			}

			return propValue;
		}

		internal void ValueEquals(ExecutionState ExecutionState)
		{
			ExecutionState.OnesComplement = null;
			ExecutionState.ConstantsID = AzureAccess;
		}

		protected virtual void DumpOptions(int left, int top, int right, int bottom, ExecutionState ExecutionState)
		{
			ValueEquals(ExecutionState);
		}

		internal void GetAdapters(int Left, int Top, int Right, int Bottom, ExecutionState SaveState)
		{
			InputNode prop = LineNumbers(SaveState);
			DumpOptions(Left, Top, Right, Bottom, SaveState);

			if (prop != null)
			{
				// When the state has no lookup object or nothing matched, the value is left only
				// in the state.
				prop.LazyLoading = SaveState.OnesComplement;
				SaveState.GraphBaseUrl.SaveToBinary();
			}
		}

		internal virtual TOneCellValue SetFileSize(int left, int top, int right, int bottom, OrderDtoString ltrt, int sheetindex)
		{
			return null;
		}

		/// <summary>
		/// Evaluates with zero coordinates and no orientation; the base version returns null.
		/// </summary>
		internal virtual TOneCellValue PeekOrDefault()
		{
			return SetFileSize(0, 0, 0, 0, null, 0);
		}

		internal virtual Sprite SimpleComment()
		{
			return null;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}

}
