using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// The tokens of a formula, in reverse polish notation. Read it from a cell to look at or change
	/// a formula token by token, and write it back to set the formula.
	/// </summary>
	public class TTokenList: IEnumerable<TToken>
	{
		#region Variables
		private readonly List<TToken> FList;
		private bool FIsArrayFormula;
		private TFormulaSpan FSpan;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an empty list.
		/// </summary>
		public TTokenList()
		{
			FList = new List<TToken>();
		}

		/// <summary>
		/// Creates an empty list with room for a number of tokens.
		/// </summary>
		public TTokenList(int aCapacity)
		{
			FList = new List<TToken>(aCapacity < 0 ? 0 : aCapacity);
		}

		/// <summary>
		/// Creates a list with the given tokens.
		/// </summary>
		public TTokenList(IEnumerable<TToken> aTokens)
		{
			FList = new List<TToken>(aTokens);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Number of tokens in the list.
		/// </summary>
		public int Count { get { return FList.Count; } }

		/// <summary>
		/// Token at a position of the list (0 based).
		/// </summary>
		public TToken this[int index] { get { return FList[index]; } set { FList[index] = value; } }

		/// <summary>
		/// True when the tokens are those of an array formula.
		/// </summary>
		public bool IsArrayFormula { get { return FIsArrayFormula; } set { FIsArrayFormula = value; } }

		/// <summary>
		/// Cells filled by an array formula.
		/// </summary>
		public TFormulaSpan Span { get { return FSpan; } set { FSpan = value; } }
		#endregion

		#region Methods
		/// <summary>
		/// Adds a token at the end of the list.
		/// </summary>
		public void Add(TToken token)
		{
			FList.Add(token);
		}

		/// <summary>
		/// Inserts a token at a position of the list.
		/// </summary>
		public void Insert(int index, TToken token)
		{
			FList.Insert(index, token);
		}

		/// <summary>
		/// Removes the token at a position of the list.
		/// </summary>
		public void RemoveAt(int index)
		{
			FList.RemoveAt(index);
		}

		/// <summary>
		/// Removes all the tokens.
		/// </summary>
		public void Clear()
		{
			FList.Clear();
		}

		/// <summary>
		/// Returns an enumerator over the tokens.
		/// </summary>
		public IEnumerator<TToken> GetEnumerator()
		{
			return FList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return FList.GetEnumerator();
		}
		#endregion
	}
}
