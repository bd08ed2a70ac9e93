/*
 * OrderDtoInt is a series-options object holding a XapRunner and one flag. The pair is copied
 * through SendBadRequest and moved to and from a ChartSeriesOptions by DependsOnMsmq and
 * GetShared.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Class ArrayProperties
	internal class OrderDtoInt: PropertyChain
	{
		#region Public Methods

		public override void SendBadRequest(FixedBufferPtr TypeHandle)
		{
			base.SendBadRequest(TypeHandle);
			// The target must be an OrderDtoInt or the cast throws.
			OrderDtoInt Result = (OrderDtoInt)TypeHandle;

			if (ProjectFiles != null) Result.ProjectFiles = ProjectFiles.ReadFixedArg();
			Result.BodyResult = BodyResult;
		}

		public OrderDtoInt LookupType()
		{
			OrderDtoInt Result = new OrderDtoInt();
			SendBadRequest(Result);
			return Result;
		}

		public override FixedBufferPtr RelocateSymURL()
		{
			return new OrderDtoInt();
		}
		#endregion


		#region Internal Members

		internal XapRunner ProjectFiles;
		internal bool BodyResult;

		protected override ChartSeriesOptions DependsOnMsmq()
		{
			// BodyResult goes out as the first misc option and comes back from SmoothedLines in
			// GetShared.
			return ChartSeriesOptions.NoLayoutsTest(-1, TimeEncode(OldOffset, false),
				ColumnBytes(OldOffset), null, SetNextNode(ProjectFiles),
				new ChartSeriesMiscOptions(BodyResult, false,false), true);
		}

		protected override void GetShared(ChartSeriesOptions Dashes)
		{
			base.GetShared(Dashes);
            EditActions.GetNLogLevel(Dashes, ref ProjectFiles);
			if (Dashes.MiscOptions != null) BodyResult = Dashes.MiscOptions.SmoothedLines;

		}
		/// <summary>
		/// IsRegistered and ReadBinary read and write the same flag, BodyResult.
		/// </summary>
		protected override bool IsRegistered()
		{
			return BodyResult;
		}

		protected override void ReadBinary(bool NLogDir)
		{
			BodyResult = NLogDir;
		}
		#endregion
	}
	#endregion
}
