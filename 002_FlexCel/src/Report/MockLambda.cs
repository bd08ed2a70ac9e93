/*
 * Shared base for aggregate functions that run over dataset records. It holds the dataset, an
 * optional per-record value expression, an optional per-record filter and a field column index. It
 * also keeps text for the filter error message. Subclasses drive the record loop and call
 * RemoveRecord, then MakeReference, for each record.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Base class for aggregate functions that run over the records of a dataset.
	/// </summary>
	internal abstract class MockLambda: ResolveOptions 
	{
		/// <summary>
		/// Field column index, or a negative value when no column is used.
		/// </summary>
		protected int FileBasename;
		[Borrower] protected Sprite VboxInputSpin;
		protected FakeScheduler STACKALLOC;
		protected FakeScheduler DataStrategy;
		protected string Resource;

		protected MockLambda(string Claims, TOneCellValue DocType, Sprite TokenValidator, int Geolocation, FakeScheduler SpecialFolders, FakeScheduler IsAccepted, string CounterName, TValueType Orientation):base(Claims, Orientation, -1)
		{
			FileBasename = Geolocation;
			VboxInputSpin = TokenValidator;
			STACKALLOC = SpecialFolders;
			DataStrategy = IsAccepted;
			Resource = CounterName;
		}

		[return: AtomicLong("TCellValue")] protected object MakeReference(HostArg Person, int NotLike, int AppConfig, int GrandChild, int UriElements, ExecutionState Privacy)
		{
			if (STACKALLOC != null) return STACKALLOC.AsNamespaced(NotLike, AppConfig, GrandChild, UriElements, Privacy.GraphBaseUrl, Privacy.Ovlops);
			var Identifier = NumberCast(Privacy);
			// With no value expression, the record's value is read from the field column, shifted
			// by the state's offset.
			return Person.ReadProperty(Identifier);
		}

		protected int NumberCast(ExecutionState Workspaces)
		{
			// Negative indexes pass through unshifted. Otherwise Ovlops is added, e.g. index 3
			// with Ovlops 2 reads column 5.
			if (FileBasename < 0) return FileBasename;
			return FileBasename + Workspaces.Ovlops;
		}

		protected bool RemoveRecord(HostArg LastEvent, int FormName, int SelectionStart, int Shared, int OPIdentifier, ExecutionState MasterName)
		{
			// With no filter every record is kept.
			if (DataStrategy == null) return false;

			bool Retval;
			// The filter must give a boolean: true keeps the record, and false makes this return
			// true so the caller skips it. Any other value raises an error naming the stored
			// expression text.
			if (DataStrategy.AsNamespaced(FormName, SelectionStart, Shared, OPIdentifier, MasterName.GraphBaseUrl, MasterName.Ovlops).LoadVimRc2(out Retval)) return !Retval;
			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, Resource);
			return false; //not reached.
		}
	}
}
