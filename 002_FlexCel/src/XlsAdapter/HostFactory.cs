/*
 * Keeps a protection value at offset 0 of a two-byte record, plus four fields that live outside
 * the record data and are set only by the four-argument constructor. Projector reports protection
 * when the stored value is nonzero or UuidStandard holds text.
 */
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents the password hash of a sheet or workbook.
	/// </summary>
	internal class HostFactory: ToplevelBlock
	{
		internal string Pluralizer;        
        internal string UuidStandard;
        internal string CmapEntrySize;
        internal int Conflict;
        
		internal HostFactory(int DecimalRange, byte[] IncrementValue, TFormulaChain BarValue2) : base(DecimalRange, IncrementValue, BarValue2)
		{
		}
		
        internal HostFactory() : base(0x13, new byte[2], null) 
        {
        }

		internal HostFactory(int NotFor) : this()
		{
			TestFloat(0, NotFor);
		}

        internal HostFactory(string Levels, string LineId, string FooValue, int IsBsonArray)
            : this()
        {
            Pluralizer = Levels;
            UuidStandard = LineId;
            CmapEntrySize = FooValue;
            Conflict = IsBsonArray;
        }

        internal void ParseGlobal(string ModuleCompiled)
        {
            // The four fields are cleared first, so a password set here replaces any earlier
            // state; an empty or null password stores 0, and over 15 characters throws inside
            // Reparse.
            Pluralizer = null;
            UuidStandard = null;
            CmapEntrySize = null;
            Conflict = 0;

            if (ModuleCompiled == null || ModuleCompiled.Length == 0) { TestFloat(0, 0); return; }
            TestFloat(0, MisfireHandler.Reparse(ModuleCompiled));
        }

        internal int ForService()
        {
            return Calculate(0);
        }

        internal bool InMainThread
        {
            get { return Calculate(0) != 0; }
        }

        internal bool MacKey
        {
            get { return !string.IsNullOrEmpty(UuidStandard); }
        }
        internal bool Projector
        {
            get { return InMainThread || MacKey; }
        }

        /// <summary>
        /// The four fields are not part of the record data, so the copy made by the base would lose
        /// them without these assignments.
        /// </summary>
        protected override SetUpFixture NeedsDummy(HorzJoinRec ProgressColour)
        {
            HostFactory Erc = (HostFactory)base.NeedsDummy(ProgressColour);
            Erc.Pluralizer = this.Pluralizer;
            Erc.UuidStandard = this.UuidStandard;
            Erc.CmapEntrySize = this.CmapEntrySize;
            Erc.Conflict = this.Conflict;
            return Erc;
        }

	}
}
