/*
 * Declares three int enums and one struct: BulkUpdater and RoleAssignment each run from 0 through
 * 6, and GuidConverter runs from -1 through 7.
 */
namespace FlexCel.Core
{
	internal enum BulkUpdater
	{
		StateData = 0,
		RetryStrategy = 1,
		BtnDock = 2,
		NWButton = 3,
		IsVisible = 4,
		QueryString = 5,
		KnownTypeTable = 6
	}

	internal enum GuidConverter
	{
		/// <summary>
		/// ParentGroup is the only negative member and sits below OnNext at zero.
		/// </summary>
		ParentGroup = -1,
		OnNext = 0,
		NeverVerify = 1,
		GetCount = 2,
		InlineR = 3,
		FireMethod = 4,
		RegisterMap = 5,
		Durability = 6,
		Working = 7
	}

	/// <summary>
	/// Plain value struct of three strings and a SectionAuto; the string fields default to null.
	/// </summary>
	internal struct LeafReal80
	{
		public string PaymentId;
		public string LogFilePath;
		public string Assocs;
		public SectionAuto PartitionAt;
	}




	internal enum RoleAssignment
	{
		InvalidInput = 0,
		DelegateType = 1,
		RevisionNumber = 2,
		StateValid = 3,
		MHWNDSource = 4,
		MoveBack = 5,
		TenantTypeName = 6
	}
}
