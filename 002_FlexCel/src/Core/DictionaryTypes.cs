/*
 * Pairs a function location with its description and indexes these pairs by name. Two
 * case-insensitive dictionaries are used: one is keyed by Desc.InternalName and always gets the
 * entry, and the other is keyed by Desc.Name only when it differs. BsonException is a row and
 * column pair with value equality.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Contains an object that can be loaded on a dictionary.
	/// </summary>
	internal class TextType
	{
		internal TUserDefinedFunctionLocation					Obj;
		internal TUserDefinedFunction				Desc;
		internal TextType(TUserDefinedFunctionLocation BaseName, TUserDefinedFunction BaseDescr)
		{
			Obj = BaseName;		
			Desc = BaseDescr;
		}
	}

	internal sealed class LightenBlendOp
	{
		private readonly Dictionary<string, TextType> InternalDict;
		private readonly Dictionary<string, TextType> BaseDict;

		public LightenBlendOp()
		{
			InternalDict = new Dictionary<string, TextType>(System.StringComparer.OrdinalIgnoreCase);
			BaseDict = new Dictionary<string, TextType>(System.StringComparer.OrdinalIgnoreCase);
		}
		
		public void CountIs2(TextType aoHash)
		{
			// Dictionary.Add throws on a name that is already present, ignoring case.
			InternalDict.Add(aoHash.Desc.InternalName, aoHash);
			// This != is ordinal and case-sensitive, so a Name that differs from InternalName only
			// in case is still added to BaseDict.
			if (aoHash.Desc.Name != aoHash.Desc.InternalName) BaseDict.Add(aoHash.Desc.Name, aoHash);
		}

		public TextType PageDown(string asHash)
		{
			TextType aoHash;
			if (InternalDict.TryGetValue(asHash, out aoHash)) return aoHash;
			return null;
		}

		/// <summary>
		/// The lookup tries display names first. It falls back to the internal name only for
		/// entries whose Name equals InternalName, so an entry with a separate Name cannot be found
		/// here by its internal name.
		/// </summary>
		public TextType ConvertToList(string asHash)
		{
			TextType aoHash;
			if (!BaseDict.TryGetValue(asHash, out aoHash))
			{
				if (!InternalDict.TryGetValue(asHash, out aoHash))
					return null;
				
				if (aoHash.Desc.Name != aoHash.Desc.InternalName) return null;
			}
			return aoHash;
		}

		public void PerformUp()
		{
			InternalDict.Clear();
			BaseDict.Clear();
		}

		internal bool ToLinkedList(string asHash)
		{
			TextType aoHash = PageDown(asHash);
			if (aoHash == null) return false;

			// BaseDict is cleaned first, while the entry is still at hand, so a later
			// ConvertToList cannot find the removed entry by its other name.
			if (aoHash.Desc.Name != aoHash.Desc.InternalName) BaseDict.Remove(aoHash.Desc.Name);
			InternalDict.Remove(asHash);
			return true;
		}
	}

	internal struct BsonException
	{
		public int R;
		public int C;

		public BsonException(int aR, int aC) 
		{
			R = aR;
			C = aC;
		}

		#region Equality
		public static bool operator ==(BsonException a, BsonException b)
		{
			return (a.R == b.R && a.C == b.C);
		}

		public static bool operator !=(BsonException a, BsonException b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is BsonException)) return false;
			return (BsonException)obj == this;
		}

		/// <summary>
		/// Built on AudienceScope.AsGetAsync, which depends on order, so (1, 2) and (2, 1) normally
		/// hash differently even though the two are unequal anyway.
		/// </summary>
		public override int GetHashCode()
		{
			return AudienceScope.AsGetAsync(R, C);
		}
		#endregion
	}

}
