/*
 * Looks up a dataset by name at construction, throws ErrDataSetNotFoundInExpression if it or its
 * table is missing, and wraps the table in a CecilType. On each evaluation it stores a value from
 * SetUpProvider, at the position IfDefault maps from the context's IsAtLineBegin, when SourceLevel
 * is positive. Otherwise it stores null. Either way it copies SourceLevel into GenDelimeters.
 */
using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Process ColumnHeader label
	/// </summary>
	internal class HeadersCache: SpecialModel
	{
		private CecilType ClearAll;
		internal HeadersCache(string MaxMessageSize, TOneCellValue Object2, string LineTerminator, int FavoriteSites, FlexCelReport RefNum): base(MaxMessageSize, TValueType.FullDataSetCaptions, FavoriteSites)
		{
			ChaserCaughtUp ds = RefNum.WriteName(LineTerminator);
			if (ds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, LineTerminator, String.Empty);
			VirtualDataTable dv = ds.Writers;
			if (dv == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, LineTerminator, String.Empty);
			ClearAll = new CecilType(LineTerminator, dv, RefNum.HeadOfTf, RefNum.ListLock, null, string.Empty, RefNum);
		}

		protected override void ToSubdomain(int ContainerPath, int IsPointer, int Backend, int MinVersion, Controller1 IsIndexer)
		{
			base.ToSubdomain(ContainerPath, IsPointer, Backend, MinVersion, IsIndexer);
			if (ClearAll.SourceLevel > 0)
			{
				IsIndexer.TheSettings = ClearAll.SetUpProvider(ClearAll.IfDefault(IsIndexer.IsAtLineBegin));
			}
			else
			{
				IsIndexer.TheSettings = null;
			}
			IsIndexer.GenDelimeters = ClearAll.SourceLevel;
		}

		/// <summary>
		/// The wrapped table is disposed only when disposing managed state; base.Dispose runs in
		/// the finally block regardless.
		/// </summary>
		protected override void Dispose(bool CommitStamp)
		{
			try
			{
				if (CommitStamp)
					if (ClearAll != null) ClearAll.Dispose();
			}
			finally
			{
				base.Dispose(CommitStamp);
			}
		}
	}
}
