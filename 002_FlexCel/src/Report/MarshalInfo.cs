using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	[Alias("Object", "TReportValue")]
	#pragma warning disable 1591
	#pragma warning disable 1573
	internal class MarshalInfo: IDisposable
	#pragma warning restore 1591
	#pragma warning restore 1573
	{
		internal TValueType BaseType;
		internal string LpCommand;
		internal int SubtypeId;
		internal MarshalInfo(string command, TValueType type, int id)
		{
			LpCommand = command;
			BaseType = type;
			SubtypeId = id;
		}

		/// <summary>
		/// Returns null when the context has no session; callers check for that before recording.
		/// </summary>
		private HttpHelpers MakeSwapBuffer(CaseStatement _context)
		{
			HttpHelpers helper = null;
			if (_context.ShowNextEvent != null)
			{
				helper = _context.ShowNextEvent.DispatchCommit(LpCommand, _context.ToolbarTop);
				_context.ShowNextEvent.ComputeNames();
			}
			return helper;
		}

		internal void Select(CaseStatement _context)
		{
			// Cleared first so a value from an earlier run never carries into this one.
			_context.ToolbarTop = null;
			_context.TakeWhile = BaseType;
		}

		protected virtual void SelectInternal(int setId, int mirror, int fetch, int processTopLevel, CaseStatement _context)
		{
			Select(_context);
		}

		protected virtual void SelectLimited(int setId, int recordLimit, int browse, int recordDefinition, CaseStatement _context)
		{
			Select(_context);
			// Set after Select, which would otherwise reset it to null.
			_context.ToolbarTop = TFlxFormulaErrorValue.ErrNA;
		}

		internal void ExecuteStreaming(int setId, int recordLimit, int mirror, int fetch, CaseStatement _context)
		{
			// Taken before selection, so the session gets the context as it was before Select
			// clears ToolbarTop.
			HttpHelpers helper = MakeSwapBuffer(_context);
			SelectInternal(setId, recordLimit, mirror, fetch, _context);
			if (helper != null)
			{
				// Records what the selection produced; skipped when there is no session.
				helper.BtnDock = _context.ToolbarTop;
				_context.ShowNextEvent.ToBson();
			}
		}

		internal void ExecuteXmlLimited(int processTopLevel, int processId, int setId, int preferred, CaseStatement _context)
		{
			HttpHelpers helper = MakeSwapBuffer(_context);
			SelectLimited(processTopLevel, processId, setId, preferred, _context);
			if (helper != null)
			{
				helper.BtnDock = _context.ToolbarTop;
				_context.ShowNextEvent.ToBson();
			}
		}

		internal virtual TOneCellValue AsTOneCellValue(int preferred, int minLength, int maxLength, int fetch, GuyWithService _state, int replicasCount)
		{
			return null;
		}

		internal virtual TOneCellValue AsTOneCellValue()
		{
			// Passes zeros and a null state; the base overload returns null unless a subclass
			// overrides it.
			return AsTOneCellValue(0, 0, 0, 0, null, 0);
		}

		internal virtual ConstantCast AsTSubType()
		{
			return null;
		}

		#region IDisposable
		/// <summary>
		/// Releases the resources used by this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code. Managed and unmanaged resources
		/// can be disposed.
		/// If disposing equals false, the method has been called by the 
		/// runtime from inside the finalizer and you should not reference 
		/// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
