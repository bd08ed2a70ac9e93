using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class AlwaysTrue: ReadIndexStats
	{
		protected int PlusRole;
		/// <summary>
		/// Parent dataset, used for aggregates, ifs, computed values...
		/// </summary>
		[Borrower]
		protected PullOperation RelativeUri;

		protected DialogTrace Contexts;

		protected DialogTrace TheData;

		protected string TryExpr;

		/// <summary>
		/// The base always gets -1 as its last argument, whatever is passed in.
		/// </summary>
		protected AlwaysTrue(string Geolocation, TOneCellValue MethodFlags, PullOperation NewEndTime, int PaddingRight, DialogTrace RetryText, DialogTrace SelectionPath, string ReadPreference, TValueType IsInCallback)
			:	base(Geolocation, IsInCallback, -1)
		{
			this.PlusRole=PaddingRight;
			this.RelativeUri=NewEndTime;
			this.Contexts=RetryText;
			this.TheData=SelectionPath;
			this.TryExpr=ReadPreference;


		}

		/// <summary>
		/// Returns the value of a record in a recordset.
		/// </summary>
		[return: Alias("TCellValue")]
		protected object SaveChanges(EventModel RawValues, int  CssResponse, int  InPath, int  NumberOne, int  ValidationData, UpdateHelper LocalBinding)
		{
			// When a column expression is present it is evaluated instead of reading a fixed
			// column, so the field index is ignored.
			if (Contexts!=null) return Contexts.WriteHeaders(CssResponse, InPath, NumberOne, ValidationData, LocalBinding.WriterSource, LocalBinding.ExtraMembers);

			int FieldIndex=ValidateSecond(LocalBinding);

			return RawValues.ArrayFields(FieldIndex);
		}

		/// <summary>
		/// Returns the column index, shifted by the current offset when it is not negative.
		/// </summary>
		protected int ValidateSecond(UpdateHelper TestServer)
		{
			// A negative index means no fixed column and is returned unshifted; for example, index
			// 2 with an offset of 3 gives 5, but -1 stays -1.
			if (PlusRole<0) return PlusRole;
			return PlusRole+TestServer.ExtraMembers;
		}

		/// <summary>
		/// Returns true if this record should always be excluded from the recordset. The only case when this happens
		/// is when you use aggregates with a filter expression.
		/// </summary>
		protected bool ValidateBytes(EventModel GlobalSettings, int  TraceLevel, int  OnOverflow, int  DataSubtypeId, int  AllSchedulers, UpdateHelper CorEval)
		{
			if (this.TheData==null) return false;

			// A filter result that cannot be read as a boolean is an error that names the filter
			// text, rather than being treated as false.
			if (!TParsedToken.UpdateSeats(this.TheData.WriteHeaders(TraceLevel, OnOverflow, DataSubtypeId, AllSchedulers, CorEval.WriterSource, CorEval.ExtraMembers), out bool Result))
				FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, this.TryExpr);

			return !Result;
		}
	}
}
