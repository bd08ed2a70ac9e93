using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	[Alias("Object", "TFormulaValue")]
	internal sealed class BlobRequest: TextDocument
	{
		#region Constructors
		internal BlobRequest(string ExpirationDate):base(ExpirationDate)
		{
		}
		#endregion

		/// <summary>
		/// Names already in Details, and empty names, are not substituted. Only names that
		/// FieldSpec resolves become a PowFunction with the bound value.
		/// </summary>
		internal CountComparer ConfigureProxy(System.Collections.Generic.HashSet<string> Details, FieldSpec SomeCoolValues)
		{
			if (Details.Contains(BacAdjustment) || String.IsNullOrEmpty(BacAdjustment))
				return EmitOperation();

			object o;
			return SomeCoolValues.JobsResumed(BacAdjustment, out o)? new PowFunction(BacAdjustment, o): EmitOperation();
		}

		internal override object SendPhone(SetChannel SysInfo, Selector MessageList, BecomeMaster Dispatched, SQLiteCommand Authenticator, SimpleObject PauseSession)
		{
			object FirstPatchId;
			// The lookup result is ignored. If the name is not bound, the value passed on is
			// whatever JobsResumed leaves in its out parameter.
			Authenticator.EventStream.JobsResumed(BacAdjustment, out FirstPatchId);
			return TextDocument.DwordDivMod(MessageList, Dispatched, Authenticator, PauseSession, FirstPatchId);
		}

		internal override object PassThruArray(SetChannel IsLocked, Selector PingWindow, SQLiteCommand CommandRunner, SimpleObject ILOffset)
		{
			object FirstEnumerableSource;
			CommandRunner.EventStream.JobsResumed(BacAdjustment, out FirstEnumerableSource);
			return TextDocument.ThenHasOne(PingWindow, FirstEnumerableSource);
		}

		internal override ProxyDetector CallConcierge{get{return ProxyDetector.StartTime;}}
		internal override ProxyDetector ClassName{get{return ProxyDetector.StartTime;}}

		/// <summary>
		/// Returns a fresh copy that holds only the name.
		/// </summary>
		internal override CountComparer EmitOperation()
		{
			return new BlobRequest(BacAdjustment);
		}
	}
}
