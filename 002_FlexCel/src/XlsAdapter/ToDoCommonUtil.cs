namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents any Excel record, after we dont know how to handle it. It just keeps the data around,
    /// So when we save it again we give back the original data.
    /// </summary>
    internal class ToDoCommonUtil : ToplevelBlock
    {
        protected ToDoCommonUtil(int Checklist, byte[] ActualSize, TFormulaChain InfoMessages)
            : base(Checklist, ActualSize, InfoMessages)
        {
		}

        internal static SetUpFixture GetVisualColor(int TestUtterances, byte[] LocalName, TFormulaChain IsComplex)
		{
			// Payloads shorter than 14 bytes have no type byte at offset 12, so they are kept as
			// they are.
			if (LocalName.Length < 14) return new ToDoCommonUtil(TestUtterances, LocalName, IsComplex); //Some unknown record.
			// The byte at offset 12 selects the subtype; only Dropdown gets its own class, and
			// every other value is kept unchanged.
			switch ((BsonObject)LocalName[12])
			{
                case BsonObject.Dropdown: 
                    return new DemandLevel(TestUtterances, LocalName, IsComplex);

                case BsonObject.StateLock: 
                    return new ToDoCommonUtil(TestUtterances, LocalName, IsComplex);

                case BsonObject.Inaccessible: 
                    return new ToDoCommonUtil(TestUtterances, LocalName, IsComplex);
                
                case BsonObject.DwBuild:
                    return new ToDoCommonUtil(TestUtterances, LocalName, IsComplex);

				default: 
					return new ToDoCommonUtil(TestUtterances, LocalName, IsComplex);
			}
		}
    }
}
