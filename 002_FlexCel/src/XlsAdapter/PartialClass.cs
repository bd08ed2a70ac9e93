namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One page break entry. SortKey is the value used for sorting and binary searching a break
	/// list.
	/// </summary>
	internal abstract class PartialClass
	{
        #region Variables
        internal bool BlendColor;
        #endregion

        #region Public
        #region Constructors

        internal PartialClass(bool insertBase)
		{
			BlendColor = insertBase;
		}
        #endregion

        #region Properties
        /// <summary>
        /// Every entry is written as three 16-bit values, six bytes.
        /// </summary>
        internal static int DataSize
		{
			get
			{
				return 0x6;
			}
		}
        #endregion

        #region Methods
        #endregion

        #endregion

        #region Internal
        internal int SortKey
		{
			get
			{
				return Split2();
			}
			set
			{
				GetExtensions(value);
			}
		}

		internal abstract byte[] PromoteTypes();

		protected abstract int Split2();
		
		protected abstract void GetExtensions(int value);

		internal abstract int Position
		{
			get;
		}
		internal abstract int RangeStart
		{
			get;
		}
		internal abstract int RangeEnd
		{
			get;
		}

		/// <summary>The position of the break, under the name the xlsx writer reads it by.</summary>
		internal int mbe01b357482849b28b38bfbdb70f26a5 => Position;
		/// <summary>The first row or column of the break, under the name the xlsx writer reads it by.</summary>
		internal int ffe1a9741495543d993b785723156a8ea => RangeStart;
		/// <summary>The last row or column of the break, under the name the xlsx writer reads it by.</summary>
		internal int t67ff3428f6a2468081064fea369f403d => RangeEnd;
        #endregion
    }
}
