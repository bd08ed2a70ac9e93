/*
 * Holds an annotation rectangle through the base class, plus a target number and two coordinates;
 * EmptyIndexer renders them as a PDF XYZ destination array.
 */
namespace FlexCel.Pdf
{
	internal class ReplicaSetTag : SystemHeaders
	{
        #region Variables
        private readonly int EndDate;
        private readonly double ConfigsEnv;
        private readonly double HandleCount;
		#endregion

        internal ReplicaSetTag(double NeedTime, double Participant, double MockDatabase, double InitLocals, int AnotherId, double IntroSent, double HasFile)
            : base(NeedTime, Participant, MockDatabase, InitLocals)
		{
            EndDate = AnotherId;
            ConfigsEnv = IntroSent;
            HandleCount = HasFile;

            }

        private string EmptyIndexer(OneRowTable BlobStorage)
        {
            // The stored number is mapped through the table's SetGroups before it is written.
            string GrantTypes = TagController.SwitchOverBool(BlobStorage.SetGroups(EndDate));

            // Coordinates go through PairingHeap.Conditions, so they are clamped to plus or minus
            // 4000000, and the zoom slot is written as null.
            return TPdfTokens.GetString(TPdfToken.OpenArray)
                    + GrantTypes
                    + TPdfTokens.GetString(TPdfToken.XYZName)
                    + " "
                    + PairingHeap.Conditions(ConfigsEnv)
                    + " "
                    + PairingHeap.Conditions(HandleCount)
                    + " null"
                    + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
	}
}
