/*
 * Exposes the captions of a named data set as a cell value. The constructor looks the set up on
 * the report and wraps it in an ExprClass. Each evaluation fills SatFactor and PackageNumber from
 * that wrapper, and Dispose releases it.
 */
namespace FlexCel.Report
{
	#region ReportCopy X

	internal class HashSetHelper : Endpoint
	{
		private readonly ExprClass SeqRange1;

		internal HashSetHelper(string SimpleProperty, TOneCellValue DotLocation, string ShowSpaces, int CopyState, FlexCelReport GridFSSettings) : base(SimpleProperty, TValueType.FullDataSetCaptions, CopyState)
		{
			Source2 ds = GridFSSettings.CoreCharList1(ShowSpaces);
			// A missing data set and a set with no Deletions table both raise the same not-found
			// error.
			if (ds == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, ShowSpaces, string.Empty);
			VirtualDataTable vds = ds.Deletions;
			if (vds == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, ShowSpaces, string.Empty);
			SeqRange1 = new ExprClass(ShowSpaces, vds, GridFSSettings.LeaseIdMissing, GridFSSettings.Delimiters, null, string.Empty, GridFSSettings);
		}


		protected override void CtorNullStore(int ActualPolicies, int IsBsonArray, int RemovedItems, int RawOptions, FieldGetter IsStaticCall)
		{
			base.CtorNullStore(ActualPolicies, IsBsonArray, RemovedItems, RawOptions, IsStaticCall);
			// The base evaluation runs first. A PrefixString of zero or less yields a null value;
			// otherwise the value is picked using ColorOutHigh from the request.
			if (SeqRange1.PrefixString > 0)
			{
				IsStaticCall.SatFactor = SeqRange1.CreatePool(SeqRange1.TestCStringId(IsStaticCall.ColorOutHigh));
			}
			else
			{
				IsStaticCall.SatFactor = null;
			}
			IsStaticCall.PackageNumber = SeqRange1.PrefixString;
		}

		protected override void Dispose(bool WithTheSubject)
		{
			try
			{
				if (WithTheSubject && SeqRange1 != null) SeqRange1.Dispose();
			}
			finally
			{
				base.Dispose(WithTheSubject);
			}
		}
	}
	#endregion

}
