using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class ArraySpecifier:
		GenderEncoder
	{
		public bool TimerHandle;
		public PluginFixture IsPressed;
		public PluginFixture TestWrite;
		private PrepareInfo[] PreviewHeight;
		private JsonSchemaType[][] TimeStamp;
		#region Constructors
        #region Private Methods
        internal ArraySpecifier(bool KeysPerIndex)
        {
            this.TimerHandle = KeysPerIndex;
        }

        internal void IsRegistered(int CronExpression)
        {
            this.TimeStamp = new JsonSchemaType[CronExpression][];
        }

        internal void OnParsed(int JustADouble, int Association)
        {
            this.TimeStamp[JustADouble] = new JsonSchemaType[Association];
        }

        internal void SetJSMode(int CommitSequence, int RunProjections, JsonSchemaType Clustered)
        {
            this.TimeStamp[CommitSequence][RunProjections] = Clustered;
        }

        internal void GetArrayRank(PrepareInfo[] MessageCounter)
        {
            this.PreviewHeight = MessageCounter;
        }

        #endregion

        #endregion

        public override bool TestBit(GenClass OptionalValue, TcpService IsRetryable, int CaretBlinkTime, int[] IsoDateUtc, int Incoming, LiftedOperator UniqueId, ushort AbsolutePath)
        {
            int UID;
		    if (!OptionalValue.GetRegion(UniqueId, AbsolutePath, out UID)) {return false;}
		
		    int IndNum = TestWrite.AddNamespaces(OptionalValue.AddNewChunk(UID));
		    if (IndNum < 0 || IndNum >= this.TimeStamp.Length) {return false;}
		    int IndLev = IsPressed.AddNamespaces(OptionalValue.AddNewChunk(0));
            if (IndLev < 0 || IndLev >= this.PreviewHeight.Length) { return false; }

		    ushort IndLst = this.PreviewHeight[IndLev].CommitterID;
		    if (IndLst >= this.TimeStamp[IndNum].Length) {return false;}

		    JsonSchemaType ObjId = this.TimeStamp[IndNum][IndLst];
		    JsonSchemaType Idx = this.PreviewHeight[IndLev].Flyweight;

		    ObjId.ToBigInt(Idx, OptionalValue, ValueSet.AddBefore(OptionalValue.AddNewChunk(UID), IsoDateUtc), Incoming, UID);

		    return true;
        }
    }
}
