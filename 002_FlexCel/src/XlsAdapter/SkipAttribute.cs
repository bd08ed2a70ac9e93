/*
 * Abstract surface-chart base over Manifest. EnumSignatures copies its fields into a given target,
 * ExpandPath duplicates the SendQueue array, and the region's overrides count, append to, cap and
 * index the DefaultGen list.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class SkipAttribute :Manifest
	{
		internal bool RaiseEventRole;
		internal SsaFormBuilder<InputTarget> DefaultGen;
		internal ConsoleLogger[] SendQueue;

		protected SkipAttribute() : base(TChartType.Surface){}

		public ConsoleLogger[] ExpandPath(ConsoleLogger[] FauxHomePath)
		{
			// A null array stays null. Otherwise each element, which must be non-null, goes
			// through NotTest into a new array of the same length, so an empty array yields an
			// empty one.
			if (FauxHomePath == null) return null;
			ConsoleLogger[] Result = new ConsoleLogger[FauxHomePath.Length];
			for (int i = 0; i < FauxHomePath.Length; i++)
			{
				Result[i] = FauxHomePath[i].NotTest();
			}
			return Result;
		}


		public void EnumSignatures(SkipAttribute RememberMeText)
		{
			TestDelete(RememberMeText);

			RememberMeText.RaiseEventRole= RaiseEventRole;
			if (DefaultGen != null) RememberMeText.DefaultGen = DefaultGen.SessionStarted();
			RememberMeText.SendQueue = ExpandPath(SendQueue);
		}

		
		#region ChartSeries Members
 
		public override int CommentHeader()
		{
			if (DefaultGen == null) return 0;
			return DefaultGen.IsAbsoluteUri;
		}

		public override void OnStart()
		{
			// Equality1 runs on every call, not only when the list is created, so each OnStart
			// adds one new InputTarget.
			if (DefaultGen == null)DefaultGen = new SsaFormBuilder<InputTarget>();
				DefaultGen.Equality1(new InputTarget());
		}

		public override void SizeRequest(int SelectedIndex)
		{
			if (DefaultGen != null && DefaultGen.IsAbsoluteUri > SelectedIndex) DefaultGen.DoSend(SelectedIndex);
		}

		public override Configurations SetInModule(int Altitude)
		{
			return DefaultGen[Altitude];
		}

        #endregion
    }
}
