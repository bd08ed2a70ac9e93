/*
 * MvxVerbs provides two recursive walkers over a list of SensorInfo records. For each record whose
 * MockConfig is below OrderItem.Birthday, the walker tries the HeightSpinner entries of the
 * matching Redirect in order. WindowClosed calls UpdateIndices and LoadChunk calls BindModel, each
 * passing the depth plus one, and a depth above 100 throws ErrTooManyNestedObjects. ProjectionTask
 * uses ConvertToByte to match a DataElement against three CommandFactory arrays: forward from
 * position 0, backward from -1, then forward past the last forward match. On success it hands its
 * AclDelete records to the matching walker. HasFlag, Iterate, DeleteNonce and ValidateUrl create
 * the arrays and must run before their setters.
 */
using System;
using FlexCel.Core;

using gid = System.Int32;

namespace FlexCel.Pdf
{
	internal class MvxVerbs: Type1Point3
	{
		protected void WindowClosed(SensorInfo[] MinRange, DataElement PrevSibling, OrderItem Origin, int DateEntered, int InputItems, HeapBuffer PageLocation)
		{
			// Every nested call gets DateEntered + 1, so a depth of 101 throws.
			if (DateEntered > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

			for (int i = 0; i < MinRange.Length; i++)
			{
				SensorInfo Weinkellers = MinRange[i];
				// Records whose MockConfig is not below Origin.Birthday are passed over without
				// error.
				if (Weinkellers.MockConfig < Origin.Birthday)
				{
					Redirect FDIndices = Origin[Weinkellers.MockConfig];
					for (int j = 0; j < FDIndices.HeightSpinner.Length; j++)
					{
						BundlePipeline Aboutitlealldone = FDIndices.HeightSpinner[j];

						// Null entries are passed over, and the break stops at the first entry
						// that succeeds, so at most one entry applies per record.
						if (Aboutitlealldone != null && Aboutitlealldone.UpdateIndices(PrevSibling, Origin, DateEntered + 1, PageLocation, FDIndices.AltCtorDrops)) break;
					}
				}
			}
		}

        protected void LoadChunk(SensorInfo[] HasMarshalInfo, DataElement ChildObject, OrderItem Longitude, int KeysAsStrings, int TaggerFactory, int[] WriteWindow, int TestMember, HeapBuffer ResultUrl)
        {
            // This is the same depth limit as WindowClosed, counted through KeysAsStrings.
            if (KeysAsStrings > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

            for (int i = 0; i < HasMarshalInfo.Length; i++)
            {
                SensorInfo GlobalId = HasMarshalInfo[i];
                if (GlobalId.MockConfig < Longitude.Birthday)
                {
                    Redirect IsNetStubId = Longitude[GlobalId.MockConfig];
                    for (int j = 0; j < IsNetStubId.HeightSpinner.Length; j++)
                    {
                        BundlePipeline Couplets = IsNetStubId.HeightSpinner[j];

                        if (Couplets != null && Couplets.BindModel(ChildObject, Longitude, KeysAsStrings + 1, WriteWindow, TestMember, ResultUrl, IsNetStubId.AltCtorDrops)) break;
                    }
                }
            }
            // After all records run, NotifyPaused receives TaggerFactory. ProjectionTask.BindModel
            // sets TaggerFactory to one past the last forward-matched position.
            ChildObject.NotifyPaused(TaggerFactory);
        }
    }

    internal class ProjectionTask: MvxVerbs
	{
		private CommandFactory[] MonitoringBus;
		private CommandFactory[] Closes;
		private CommandFactory[] Ldexception;
		private SensorInfo[] AclDelete;
		internal void HasFlag(int ValueUser)
		{
			MonitoringBus = new CommandFactory[ValueUser];
		}

		internal void Iterate(int CanAccept)
		{
			Closes = new CommandFactory[CanAccept];
		}

		internal void DeleteNonce(int VarianceToken)
		{
			Ldexception = new CommandFactory[VarianceToken];
		}

		internal void SetEnv(int BlockStack, CommandFactory IsAtSafePoint)
		{
			MonitoringBus[BlockStack] = IsAtSafePoint;
		}

		internal void AddToEnd(int Optimisation, CommandFactory NameToken)
		{
			Closes[Optimisation] = NameToken;
		}

		internal void TestAll(int GuidNull, CommandFactory IsMainAssembly)
		{
		    Ldexception[GuidNull] = IsMainAssembly;
		}

		internal void ValidateUrl(int PageBytes)
		{
		    AclDelete = new SensorInfo[PageBytes];
		}

		internal void RandomShuffle(int MockDatabase, SensorInfo TravelMode)
		{
		    AclDelete[MockDatabase] = TravelMode;
		}




		public override bool UpdateIndices(DataElement HasResources, OrderItem TestServer, int TomorrowLower, HeapBuffer RequestedBy, ushort TimeoutDefault)
		{
			int GlobalName;

			// A failed context match returns false before any record runs, so the element is not
			// changed.
			if (!ConvertToByte(HasResources, RequestedBy, TimeoutDefault, out GlobalName)) return false;

			WindowClosed(AclDelete, HasResources, TestServer, TomorrowLower, GlobalName + 1, RequestedBy);
			return true;
		}

        public override bool BindModel(DataElement GlobalId, OrderItem MergeLayerDown, int FromAssetPath, int[] NotAvailable, int ModelBinders, HeapBuffer Writers, ushort ErrorStream)
        {
            int NonceReqId;
            if (!ConvertToByte(GlobalId, Writers, ErrorStream, out NonceReqId)) return false;
            // FromAssetPath is the depth, and NonceReqId + 1 is the count of positions covered by
            // the forward match.
            LoadChunk(AclDelete, GlobalId, MergeLayerDown, FromAssetPath, NonceReqId + 1, NotAvailable, ModelBinders, Writers);
            return true;
        }

        /// <summary>
        /// TriggerKey ends at the position of the last Closes match. For example, three entries
        /// with a skipped element at 1 match positions 0, 2 and 3, so TriggerKey is 3. With an
        /// empty Closes it stays -1.
        /// </summary>
        private bool ConvertToByte(DataElement Participant, HeapBuffer Numbers, ushort Outputs, out int TriggerKey)
        {
            TriggerKey = (-1);
            int filelist = 0;
            // Closes has no null check, so Iterate must have run, while the other two arrays may
            // be left null.
            while (filelist < Closes.Length)
            {
                TriggerKey += 1;
                if (Participant.AwaitInForEach(TriggerKey)) return false;
                ushort GlobalUjtNotification = Participant.GetBoundaries(TriggerKey);

                if (!Numbers.GoToFile2(GlobalUjtNotification, Outputs))
                {
                    if (Closes[filelist].SetLineLength(GlobalUjtNotification) < 0) return false;
                    filelist += 1;
                }
            }

            if (MonitoringBus != null)
            {
                int ZOrder = 0;
                filelist = 0;
                while (filelist < MonitoringBus.Length)
                {
                    // The backward match starts at -1 and moves one position further back each
                    // pass.
                    ZOrder -= 1;
                    if (Participant.AwaitInForEach(ZOrder)) return false;
                    ushort LogFlags = Participant.GetBoundaries(ZOrder);

                    if (!Numbers.GoToFile2(LogFlags, Outputs))
                    {
                        if (MonitoringBus[filelist].SetLineLength(LogFlags) < 0) return false;
                        filelist += 1;
                    }
                }
            }


            if (Ldexception != null)
            {
                // The third sequence starts right after the last Closes position, not after any
                // skipped elements that follow it.
                int HashChecker = TriggerKey;
                filelist = 0;
                while (filelist < Ldexception.Length)
                {
                    HashChecker += 1;
                    if (Participant.AwaitInForEach(HashChecker)) return false;
                    ushort CurrentPort = Participant.GetBoundaries(HashChecker);

                    if (!Numbers.GoToFile2(CurrentPort, Outputs))
                    {
                        if (Ldexception[filelist].SetLineLength(CurrentPort) < 0) return false;
                        filelist += 1;
                    }
                }
            }
            return true;
        }
    }
}
