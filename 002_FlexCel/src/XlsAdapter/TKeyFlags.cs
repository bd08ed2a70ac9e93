namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds a flag for each of a set of integer keys.
	/// </summary>
	internal class TKeyFlags
	{
		/// <summary>
		/// Creates a new TKeyFlags
		/// </summary>
		public TKeyFlags()
		{
			Flags = new System.Collections.Generic.Dictionary<int, bool>();
		}

		/// <summary>
		/// Returns the flag stored for a key.
		/// </summary>
		/// <param name="key">The key to look up.</param>
		/// <returns>The flag for the key.</returns>
		public bool this[int key]
		{
			get
			{
				// The getter throws KeyNotFoundException when the key was never set; it does not
				// default to false.
				return Flags[key];
			}
			set
			{
                Flags[key] = value;
            }
		}

        /// <summary>
        /// A true value always wins, while false is written only for a new key, so merging never
        /// clears a flag once it is true.
        /// </summary>
        internal void MergeFlag(int key, bool value)
        {
	        if (value || !Flags.ContainsKey(key))
	        {
                Flags[key] = value;
            }
        }

        /// <summary>
        /// Yields keys only, in dictionary order; read each flag through the indexer.
        /// </summary>
        public System.Collections.Generic.IEnumerator<int> GetEnumerator()
        {
	        return Flags.Keys.GetEnumerator();
        }

        private readonly System.Collections.Generic.Dictionary<int, bool> Flags;
    }
}
