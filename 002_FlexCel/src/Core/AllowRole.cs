/*
 * An abstract token tied to a SubClassMap that keeps the OptionChanged of the LookupTable it was
 * built from, and registers itself in that table's Actual chain when one exists. TestLength9
 * returns the token retargeted to another map. It reuses an instance already stored in the
 * WriterChain under the same start position, map and Unauthorized value, so repeated retargets
 * share one object.
 */
namespace FlexCel.Core
{
	#region AllowRole
	internal abstract class AllowRole : GetResult
	{
		#region Variables (2)

		private SubClassMap NoArgs;
		protected OptionChanged TabSize;

		#endregion

		#region Constructors (1)

		protected AllowRole(int MaxLines, SubClassMap IsReplicaSet, LookupTable OrderDate)
			: base(MaxLines)
		{
			NoArgs = IsReplicaSet;
			TabSize = OrderDate.PossibleTypes;
			if (OrderDate.Actual != null)
			{
				OrderDate.Actual.AssignNewAlias(OrderDate.PossibleTypes.StartPosition, IsReplicaSet, MaxLines, this);
			}
		}

		#endregion

		#region Properties (1)

		internal override SubClassMap SkipFrames
		{
			get { return NoArgs; }
		}

		#endregion

		#region Methods

		internal override GetResult TestLength9(SubClassMap VisibleFlag, WriterChain Readable)
		{
			if (VisibleFlag == NoArgs) return this;

			AllowRole Cached;
			if (Readable.Report2(TabSize.StartPosition, VisibleFlag, Unauthorized, out Cached)) return Cached;

			// The shallow copy keeps the same TabSize reference, so IsAsync still matches it
			// against this token.
			Cached = (AllowRole)MemberwiseClone();
			Cached.NoArgs = VisibleFlag;
			Readable.AssignNewAlias(TabSize.StartPosition, VisibleFlag, Unauthorized, Cached);
			return Cached;
		}

		internal override GetResult TryCreateJoin()
		{
			return this;
		}

		internal OptionChanged IsMultiContent()
		{
			return TabSize;
		}

		internal override bool IsAsync(GetResult SomeString)
		{
			AllowRole Other = SomeString as AllowRole;
			if (Other == null) return false;

			if (Other.NoArgs != NoArgs || Other.Unauthorized != Unauthorized || !object.ReferenceEquals(Other.TabSize, TabSize)) return false;
			return true;
		}

		#endregion
	}
	#endregion
}
