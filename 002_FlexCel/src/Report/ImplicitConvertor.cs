/*
 * Holds small record objects and a list of them, plus an equality comparer for object arrays.
 * ScopeVariable keeps two strings and two string arrays fixed at construction. LeafQuad is a thin
 * list of ScopeVariable that can be cleared, appended to, indexed, counted and enumerated.
 * OAuthWindow compares arrays element by element after converting each element with
 * TExcelTypes.ConvertToAllowedObject, and hashes them with that same conversion.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Public Enums
	#endregion Public Enums

	#region Public Delegates
	#endregion Public Delegates

	#region Public Exceptions
	#endregion Public Exceptions

	#region Public Structs
	#endregion Public Structs

	#region Public Interfaces
	#endregion Public Interfaces

	#region Public Attributes
	#endregion Public Attributes

	#region Public Classes

	#endregion Public Classes

	#region Friend Enums
	#endregion Friend Enums

	#region Friend Delegates
	#endregion Friend Delegates

	#region Friend Exceptions
	#endregion Friend Exceptions

	#region Friend Structs
	#endregion Friend Structs

	#region Friend Interfaces
	#endregion Friend Interfaces

	#region Friend Attributes
	#endregion Friend Attributes

	#region Friend Classes

	internal class ScopeVariable
	{
		private readonly string destSubFieldAddr;
		private readonly string destSubFieldType;
		private readonly string[] destInstallDir;
		private readonly string[] irqVector;

		public ScopeVariable(string forInputFile, string forIncludeSubpackages, string[] forShouldClose, string[] forRelNames)
		{
			destSubFieldAddr = forInputFile;
			destSubFieldType = forIncludeSubpackages;
			destInstallDir = forShouldClose;
			irqVector = forRelNames;
		}

		/// <summary>
		/// Returns the stored array itself, so changing its elements changes what this object
		/// holds, and the same applies to IrqVector.
		/// </summary>
		public string[] DestInstallDir
		{
			get { return destInstallDir; }
		}

		public string[] IrqVector
		{
			get { return irqVector; }
		}

		public string DestSubFieldAddr
		{
			get { return destSubFieldAddr; }
		}

		public string DestSubFieldType
		{
			get { return destSubFieldType; }
		}
	}

	internal sealed class LeafQuad: System.Collections.Generic.IEnumerable<ScopeVariable>
	{
		private readonly List<ScopeVariable> master;

		public LeafQuad()
		{
			master = new List<ScopeVariable>();
		}

		/// <summary>
		/// DateOf empties the list and ReadTokenFrom appends, so items keep their insertion order
		/// for the indexer and for enumeration.
		/// </summary>
		public void DateOf() { master.Clear(); }
		public void ReadTokenFrom(ScopeVariable item) { master.Add(item); }

		/// <summary>
		/// An out-of-range index throws, as List does.
		/// </summary>
		public ScopeVariable this[int index] { get { return master[index]; } }

		public int Flags32 { get { return master.Count; } }

		#region IEnumerable<ScopeVariable> Members

		System.Collections.Generic.IEnumerator<ScopeVariable> System.Collections.Generic.IEnumerable<ScopeVariable>.GetEnumerator()
		{
			return master.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return master.GetEnumerator();
		}

		#endregion
	}

	internal class OAuthWindow: IEqualityComparer<object[]>
	{
		#region IEqualityComparer<object[]> Members

		public bool Equals(object[] x, object[] y)
		{
            // Arrays of different length never match. Equal-length arrays match when every
            // converted pair is equal by object.Equals, which also treats two nulls as equal.
            if (x.Length != y.Length) return false;
			for (int i = 0; i < x.Length; i++)
			{
				if (!object.Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;
			}
			return true;
		}

		public int GetHashCode(object[] obj)
		{
			unchecked
			{
				// Seeds with the length and folds each element with 31, so two elements hashing to
				// 5 and 7 give (2*31+5)*31+7 = 2084. The unchecked block lets large values wrap
				// instead of throwing. Elements go through the same conversion as in Equals, so
				// arrays judged equal get equal hashes.
				int h = obj.Length;
				for (int i = 0; i < obj.Length; i++)
				{
					object v = TExcelTypes.ConvertToAllowedObject(obj[i], true);
					h = h * 31 + (v == null ? 0 : v.GetHashCode());
				}
				return h;
			}
		}

		#endregion
	}
	#endregion Friend Classes
}
