/*
 * Defines a node kind whose base is always built with PintaCore.LastResponse and which carries a
 * flag array; AsByteArray builds a new node from this one's parts, giving it its own flag array.
 */
using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class ErrorNode : VimUtil 
	{
		#region Private Members
		internal bool[] WasDragged;
        #endregion Private Members

        #region Constructors
		public ErrorNode(WValue WaitingForLock, byte[] WhitelistHosts, byte[] PrefixText, bool[] DateRangeType)
            : base(PintaCore.LastResponse, WaitingForLock, WhitelistHosts, PrefixText)
		{
			WasDragged = DateRangeType;
		}
		#endregion

		/// <summary>
		/// Null stays null; otherwise the flags are copied into a new array of the same length, so
		/// edits to one node's flags do not reach the other.
		/// </summary>
		internal static bool[] UpdateBehavior(bool[] SubValue)
		{
			if (SubValue == null) return null;
			bool[] Result = new bool[SubValue.Length];
			Array.Copy(SubValue, 0, Result, 0, SubValue.Length);
			return Result;
		}

		internal override TraceLogWriter AsByteArray()
		{
			return new ErrorNode(Screen.TestField(), TraceLogWriter.NoMagic(JsClustered), TraceLogWriter.NoMagic(SchedId), UpdateBehavior(WasDragged));
		}
	}
}
