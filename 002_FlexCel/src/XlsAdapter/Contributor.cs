/*
 * Treats up to five optional objects as one unit. ReadIntAsync adds up the InitToolbar result of
 * each field that is set. SetLineLength passes the same two arguments, with 0 as the last one, to
 * GetProfile on each set field in a fixed order: ViewCode, Adapters, LoginName1, SlaveOK,
 * NoAttributes. Both methods skip null fields, so with no fields set ReadIntAsync returns 0 and
 * SetLineLength makes no calls.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Contributor
	{
		internal OperationBase ViewCode;
		internal NewDelegate Adapters;
		internal TimerScheduler LoginName1;
		internal DiskIo SlaveOK;
		internal HeadResponse NoAttributes;


		internal int ReadIntAsync()
		{
			int num = 0;
			if (ViewCode != null)
			{
				num += ViewCode.InitToolbar();
			}

			if (Adapters != null)
			{
				num += Adapters.InitToolbar();
			}

			if (LoginName1 != null)
			{
				num += LoginName1.InitToolbar();
			}

			if (SlaveOK != null)
			{
				num += SlaveOK.InitToolbar();
			}

			if (NoAttributes != null)
			{
				num += NoAttributes.InitToolbar();
			}

			return num;
		}

		internal void SetLineLength(MessageOpcode CurrentProcess, AMapEntry RemoteUsername)
		{
			if (ViewCode != null)
			{
				ViewCode.GetProfile(CurrentProcess, RemoteUsername, 0);
			}
			if (Adapters != null)
			{
				Adapters.GetProfile(CurrentProcess, RemoteUsername, 0);
			}
			if (LoginName1 != null)
			{
				LoginName1.GetProfile(CurrentProcess, RemoteUsername, 0);
			}
			if (SlaveOK != null)
			{
				SlaveOK.GetProfile(CurrentProcess, RemoteUsername, 0);
			}
			if (NoAttributes != null)
			{
				NoAttributes.GetProfile(CurrentProcess, RemoteUsername, 0);
			}
		}
	}


}
