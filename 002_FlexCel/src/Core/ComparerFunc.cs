namespace FlexCel.Core
{
	#region BuilderContext
    internal struct BuilderContext
	{
		public PinvokeMap[] MachineHash;
		public TFlxFormulaErrorValue Preparing;

		public BuilderContext(PinvokeMap[] NavigatePage) 
		{
			this = new BuilderContext();
			MachineHash = NavigatePage;
			Preparing = TFlxFormulaErrorValue.ErrInvalid;
		}

        public BuilderContext(TFlxFormulaErrorValue EmailPrompt)
		{
			this = new BuilderContext();
			MachineHash = null;
			Preparing = EmailPrompt;
		}

		public bool RemoteTrim
		{
			get
			{
				return Preparing != TFlxFormulaErrorValue.ErrInvalid;
			}
		}
	}
	#endregion

	#region ComparerFunc
	internal struct ComparerFunc
	{
        public ProductSum[] RandomBytes;

        public BuilderContext ThreadAgnostic;

		/// <summary>
		/// Both types are structs, so a change to ThreadAgnostic made through WriteEndObject only
		/// reaches the variable the call is made on. The RandomBytes array, by contrast, is shared
		/// between copies.
		/// </summary>
		public ComparerFunc(int SourceType)
		{
			this = new ComparerFunc();
            RandomBytes = new ProductSum[SourceType];
			ThreadAgnostic = new BuilderContext(TFlxFormulaErrorValue.ErrNA);
		}

        public int InQueryString
        {
            get
            {
                return RandomBytes.Length;
            }
        }

        internal void OnPreviewKeyUp(int HasBody, EquatableModel[,] ColumnTemplate)
        {
            RandomBytes[HasBody].EventJson = ColumnTemplate;
		}

        internal ProductSum this[int CorValue]
		{
			get
			{
				return RandomBytes[CorValue];
			}
		}

        internal void WriteEndObject(int ResourceId, SecondClass RootDirectory)
		{
			SerializeList(RootDirectory);
            RandomBytes[ResourceId].Deserialize = RootDirectory;
		}

        private void SerializeList(SecondClass IntoIdentifier)
 		{
			if (ThreadAgnostic.MachineHash == null)
			{
				ThreadAgnostic = IntoIdentifier.Decompile();
			}
		}
	}
	#endregion
}
