/*
 * Forms the abstract base for a list of FileFormat items plus a saved array of attributes.
 * FromDirectory captures the attributes from a JsonModule and drops four names. Exactly later
 * passes those attributes, then each item, to a CV_special2. The other methods forward calls to
 * every non-null item. TrueAndFalse builds a copy inside the instance that the subclass's
 * ReadXmlIdent returns.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class CommandWrapper<T> where T : FileFormat
	{
		#region Variables
		/// <summary>
		/// Stays null until FromDirectory runs, and Exactly does nothing while it is null.
		/// </summary>
		private GeoJsonPoint[] XsrfCookieName;
		/// <summary>
		/// Created in the constructor, so subclasses and TrueAndFalse can add to it without a null
		/// check.
		/// </summary>
		protected List<T> XOffsetBasis;
		#endregion

		#region Abstract Methods
        /// <summary>
        /// Supplies the value written for the cacheId attribute in Exactly, in place of the stored
        /// one.
        /// </summary>
        internal abstract long QueryOperators { get; }
		/// <summary>
		/// Returns the new, empty instance that TrueAndFalse fills as the copy.
		/// </summary>
		internal abstract CommandWrapper<T> ReadXmlIdent();
		#endregion

		#region Public Methods
		/// <summary>
		/// Creates an empty container.
		/// </summary>
		protected CommandWrapper()
		{
			this.XOffsetBasis = new List<T>();
		}
		protected void FromDirectory(JsonModule LastKey, bool SpecificName)
		{
			List<GeoJsonPoint> ProtectsToken = new List<GeoJsonPoint>();
			// When SpecificName is true, an entry built from "invalid" and "true" comes first in
			// the saved array.
			if (SpecificName) ProtectsToken.Add(new GeoJsonPoint("", "invalid", "true", ""));

			GeoJsonPoint[] items = LastKey.IsValidToken();
			foreach (GeoJsonPoint item in items)
			{
				// Drops four names. For example, input names id, cacheId, refreshOnLoad and foo
				// save only cacheId and foo.
				if (item.SYMBOLS != "id" && item.SYMBOLS != "invalid" && item.SYMBOLS != "refreshOnLoad" && item.SYMBOLS != "upgradeOnRefresh") ProtectsToken.Add(item);
			}

			// Each call replaces the previously saved array instead of adding to it.
			this.XsrfCookieName = ProtectsToken.ToArray();
		}
		#endregion

        #region Internal Methods
        internal void Exactly(CV_special2 CommitPosition, string DefaultAccents, bool Combiner)
        {
            // Returning here also skips ScanChildren and GetLines5, so nothing at all is passed
            // for this object.
            if (XsrfCookieName == null) return;

            CommitPosition.ScanChildren(DefaultAccents, true);

            foreach (GeoJsonPoint attribute in XsrfCookieName)
            {
                // Skips attributes in the standard namespace URI reserved for xmlns declarations.
                if (attribute.LineStrings != "http://www.w3.org/2000/xmlns/")
                {
                    if (attribute.SYMBOLS == "cacheId")
                    {
                        // Uses the current QueryOperators value, so the cacheId value captured in
                        // FromDirectory is never written.
                        CommitPosition.LoadIcon("cacheId", QueryOperators);
                    }
                    else
                    {
                        // Passes every other attribute through unchanged, with its OpcodeBase,
                        // LineStrings, SYMBOLS and GenericWrite.
                        CommitPosition.ThrowInternal(attribute.OpcodeBase, attribute.LineStrings, attribute.SYMBOLS, attribute.GenericWrite);
                    }
                }
            }

            if (Combiner)
            {
                // Restores two of the names that FromDirectory filtered out, both with the value
                // true.
                CommitPosition.TypeAttribute("refreshOnLoad", true);
                CommitPosition.TypeAttribute("upgradeOnRefresh", true);
            }

            foreach (FileFormat i in XOffsetBasis)
            {
                FileFormat w = i;
                // Every entry must be non-null here, because AddRule is called on each one without
                // the null check used elsewhere.
                w.AddRule(CommitPosition);
            }
            // Runs only after all attributes and items have been passed.
            CommitPosition.GetLines5();
        }
        /// <summary>
        /// Reached from BsonDateTime.GetForeground; skips null entries and calls GetCertificate on
        /// each of the others.
        /// </summary>
        internal void GetWindowLong(TXlsCellRange ElseToken, int RootNamespaces, int HandlerStart, GacInterop IncludeOutput)
        {
            for (int i = 0; i < XOffsetBasis.Count; i++)
            {
                FileFormat obj = XOffsetBasis[i];
                if (obj != null) obj.GetCertificate(ElseToken, RootNamespaces, HandlerStart, IncludeOutput);
            }
        }
        #endregion

        #region Internal Methods
		/// <summary>
		/// Reached from BsonDateTime.TestAddGet; forwards to each non-null item's AddDocument.
		/// </summary>
		internal void EnsureValid(TXlsCellRange CacheFilename, int RetrieveRowKey, int ValuePlusTwo, GacInterop ModuleType)
		{
			for (int i = 0; i < XOffsetBasis.Count; i++) 
			{
				FileFormat obj = XOffsetBasis[i];
				if (obj != null) obj.AddDocument(CacheFilename, RetrieveRowKey, ValuePlusTwo, ModuleType);
			}
		}
		/// <summary>
		/// Reached from BsonDateTime.WriteGuidHeap; forwards to each non-null item's Separator2.
		/// </summary>
		internal void ToSnapshot(int IsError, int AddingSnapshot, CookieValue PublicProperty)
        {
            for (int i = 0; i < this.XOffsetBasis.Count; i++)
            {
                FileFormat obj = this.XOffsetBasis[i];
                if (obj != null) obj.Separator2(IsError, AddingSnapshot, PublicProperty);
            }
        }
		/// <summary>
		/// Null items are dropped, so the copy can be shorter. For example, items [a, null, b]
		/// produce [a', b'], where each clone comes from SortTypeFlag.TimerElapsed.
		/// </summary>
		internal virtual CommandWrapper<T> TrueAndFalse(GacInterop IsInDesignTime)
		{
			CommandWrapper<T> Result;

			Result = ReadXmlIdent();

			for (int i = 0; i < this.XOffsetBasis.Count; i++)
			{
				T obj = XOffsetBasis[i];
				if (obj != null)
				{
					// Casting through object lets the generic T convert to SortTypeFlag and back;
					// a mismatch throws InvalidCastException.
					Result.XOffsetBasis.Add((T)(object)SortTypeFlag.TimerElapsed((SortTypeFlag)(object)obj, IsInDesignTime));
				}
			}

			// When there are no saved attributes, the copy keeps a null array, so Exactly on the
			// copy also does nothing.
			if (this.XsrfCookieName != null)
			{
				// Uses a new array, so replacing an entry in one object does not affect the other;
				// the elements themselves are assigned, not cloned.
				Result.XsrfCookieName = new GeoJsonPoint[this.XsrfCookieName.Length];
				for (int i = 0; i < this.XsrfCookieName.Length; i++)
				{
					Result.XsrfCookieName[i] = this.XsrfCookieName[i];
				}
			}

			return Result;
		}
        #endregion
	} //CommandWrapper
}
