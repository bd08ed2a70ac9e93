/*
 * Gives one-based access to the items of FaultBlock. CodeFor and SyncDownBase check ID against
 * 1..Statements before calling DoFlush or IsInSection on item ID - 1. RunFindTest numbers every
 * item with its position plus one. Each instance registers as JoinSelector.Mappers on creation or
 * copy, throwing when one is already registered, and clears it in EndDocument.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	#region ThingOne
	internal class ThingOne : WindowSettings
	{
		#region Constructors

		internal ThingOne(TypedValue attr, MvxStorePage data, SimpleAssign comm, WindowSettings ttl)
			: base(attr, data, comm, ttl)
		{
			Bitpos();
		}
		#endregion

		#region Public Methods

		private void Bitpos()
		{
			if (JoinSelector.Mappers == null)
				JoinSelector.Mappers = this;
			else
				XlsMessages.ThrowException(XlsErr.ErrBStoreDuplicated);
		}

		protected override ParentSource TestUnsetArray(int first, int second, SimpleAssign comm, MvxStorePage data, OperatorCast context)
		{
			ThingOne Result = (ThingOne)base.TestUnsetArray(first, second, comm, data, context);
			Result.Bitpos();
			return Result;
		}

		internal override void EndDocument()
		{
			base.EndDocument();
			JoinSelector.Mappers = null;
		}
		#endregion

		#region Internal Methods

		internal void CodeFor(int ID)
		{
			// An ID of 0 or one above the item count is rejected before indexing.
			if (ID < 1 || ID > FaultBlock.Statements) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			((SystemRoles)FaultBlock[ID - 1]).DoFlush();
		}

		internal void SyncDownBase(int ID)
		{
			if (ID < 1 || ID > FaultBlock.Statements) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			((SystemRoles)FaultBlock[ID - 1]).IsInSection();
		}

		internal void RunFindTest()
		{
			// This numbering matches the one-based IDs that CodeFor and SyncDownBase accept.
			for (int i = 0; i < FaultBlock.Statements; i++) ((SystemRoles)FaultBlock[i]).HiddenProperty = i + 1;
		}

		internal override void TestGUID(PragmaCmd cmd, OutlineData outline, PersonError error)
		{
			base.TestGUID(cmd, outline, error);
		}
		#endregion

		#region Properties


		public int NSDiag
		{
			get
			{
				return FaultBlock.Statements;
			}
		}
		#endregion

	}

	#endregion
}
