/*
 * Holds bubble-series state on top of Manifest. NeedsId copies every field, and TrimFragment
 * returns that copy as the base-typed clone. The region's overrides count, append to, cap and
 * index the SetterRole list, and OnStart creates the list the first time it runs.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///A bubble series.
	///</summary>
	internal class BundleConfig: Manifest
	{
		internal double Thoroughfare=1;
		internal bool TextLine;
		internal SsaFormBuilder<FlexCel.Core.ObservedChange> SetterRole;
        internal bool Attempt2;
        internal bool QuartzSchema;
        internal AsExpression ExternalHttp;

		public BundleConfig():base(TChartType.Bubble)
		{
		}

		/// <summary>
		/// TestDelete handles the base state first, then each field here is copied. SetterRole is
		/// duplicated through SessionStarted only when present, so a null list stays null, while
		/// ExternalHttp is assigned without any cloning call.
		/// </summary>
		public BundleConfig NeedsId()
		{
			BundleConfig NewObj = new BundleConfig();
			TestDelete(NewObj);
			NewObj.TextLine = TextLine;
			if (SetterRole != null)
                NewObj.SetterRole = SetterRole.SessionStarted();
			NewObj.Attempt2 = Attempt2;
			NewObj.Thoroughfare = Thoroughfare;
            NewObj.QuartzSchema = QuartzSchema;
            NewObj.ExternalHttp = ExternalHttp;
            return NewObj;
		}

		public override ClientOptions TrimFragment()
		{
			return NeedsId();
		}

		#region ChartSeries Members

		public override int CommentHeader()
		{
			// Reports 0 rather than failing when no list has been created yet.
			if (SetterRole == null) return 0;
			return SetterRole.IsAbsoluteUri;
		}

		public override void OnStart()
		{
			if (SetterRole == null) SetterRole = new SsaFormBuilder<FlexCel.Core.ObservedChange>();
			SetterRole.Equality1(new FlexCel.Core.ObservedChange());
		}

		public override void SizeRequest(int QueueLimit)
		{
			// DoSend runs only when the count exceeds the limit: with 5 entries and a limit of 3,
			// DoSend(3) is called; with 3 entries and a limit of 3, nothing happens.
			if (SetterRole != null && SetterRole.IsAbsoluteUri > QueueLimit) SetterRole.DoSend(QueueLimit);
		}

		public override FlexCel.Core.Configurations SetInModule(int PROMPT)
		{
			return SetterRole[PROMPT];
		}

		#endregion

	}
}
