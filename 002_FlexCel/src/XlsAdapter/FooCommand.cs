/*
 * Carries IsSending and the OpenAlways flag, copying them into another instance and converting
 * them to and from ChartSeriesOptions, where OpenAlways goes in as the first
 * ChartSeriesMiscOptions flag and comes back through SmoothedLines.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class FooCommand : ExtensionBase
	{
		internal CopyDataStruct IsSending;
		internal bool OpenAlways;

		public override void GetReference(AjaxError IsResolved) 
		{
			base.GetReference(IsResolved);

			// The cast throws InvalidCastException unless the target passed in is a FooCommand.
			FooCommand Route = (FooCommand)IsResolved;

			// A null IsSending is left unset on the target rather than copied.
			if (IsSending != null) Route.IsSending = this.IsSending.NestedParens();
			Route.OpenAlways = this.OpenAlways;
		}

		public FooCommand RunCRAWorker()
		{
			var Papa = new FooCommand();
			this.GetReference(Papa);
			return Papa;
		}

		public override AjaxError EatKeyword()
		{
			return new FooCommand();
		}

		protected override ChartSeriesOptions SeqReturnsSelf()
		{
			return ChartSeriesOptions.GetIdentifier(-1, this.GetTemplate(StateReadOnly, false), this.AddSeats(StateReadOnly), null, this.DispatchWrite(IsSending),
				new ChartSeriesMiscOptions(OpenAlways, false, false), true);
		}

		protected override void GetParents(ChartSeriesOptions IsPreserveSig)
		{
			base.GetParents(IsPreserveSig);
			LabelSym32.Decompile(IsPreserveSig, ref IsSending);
			if (IsPreserveSig.MiscOptions != null) OpenAlways = IsPreserveSig.MiscOptions.SmoothedLines ;
		}

		protected override bool ZoomOut()
		{
			return OpenAlways;
		}
		protected override void ApplyTransform(bool ValueTwo)
		{
			OpenAlways = ValueTwo;
		}

	}
}
