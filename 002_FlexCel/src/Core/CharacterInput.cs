/*
 * Resolves the direction of matched bracket pairs in one run of bidirectional text. LocateBrackets
 * first pairs openers with closers using a bounded stack, and only considers positions whose
 * resolved type is still OtherNeutral. Substitute11 then walks the collected pairs, and TryInvoke
 * picks a direction from the strong types inside each pair and, if needed, before it. That
 * direction is written onto both brackets and onto any non-spacing marks right after them.
 * Resolved types are run-relative, while pair types, pair values and initial types are read
 * through _indexes.
 */
using System.Collections.Generic;


namespace FlexCel.Core
{

	/// <summary>
	/// Resolves the direction of paired brackets in a run of text.
	/// </summary>
	sealed class CharacterInput
	{
		#region Variables
		/// <summary>
		/// Pair type codes: 0 means not a bracket, 1 an opener and 2 a closer.
		/// </summary>
		public const sbyte PostActions = 0;
		public const sbyte RemoveLast = 1;
		public const sbyte SortBy = 2;

		private const sbyte DirLeft = 0;
		private const sbyte DirRight = 3;
		private const sbyte ArabicLetter = 4;
		private const sbyte EuropeanNumber = 8;
		private const sbyte ArabicNumber = 11;
		private const sbyte NonSpacingMark = 13;
		private const sbyte OtherNeutral = 18;


		internal sbyte LabelToCfNode; //Direction used when no strong type is found before a bracket.

		/// <summary>
		/// Capacity of the opener stack; a 64th unmatched opener stops the pairing search.
		/// </summary>
		public const int NullTask = 63;
		private int[] _openerStack; //contains the open brackets
		private int _sp = 0;
		/// <summary>
		/// Holds each matched pair as (opener position, closer position), iterated in the set's own
		/// ordering.
		/// </summary>
		private SortedSet<CSharpResolver> _pairPositions;  
		private sbyte[] _initialTypes;
		private sbyte[] _resolvedTypes;
		private int[] _indexes;
		
		#endregion Variables
        #region Methods

        public CharacterInput()
        {
        }

		/// <summary>
		/// Resolves the paired brackets in a run.
		/// </summary>
		public void GetOrientation(int[] indexes, sbyte[] initialTypes, sbyte[] resolvedTypes, sbyte[] pairTypes, int[] pairValues, sbyte startType, sbyte embeddingLevel)
		{
			// Odd embedding levels give a right-to-left direction: level 1 yields DirRight and
			// level 2 yields DirLeft.
			sbyte Items = (1 == (embeddingLevel & 1)) ? DirRight : DirLeft;

			LabelToCfNode = startType;
			_indexes = indexes;
			_resolvedTypes = resolvedTypes;
			_initialTypes = initialTypes; 
			
			LocateBrackets(pairTypes, pairValues);

			Substitute11(Items);
		}

		/// <summary>
		/// Resolves the paired brackets in a run where every position is its own index.
		/// </summary>
		public void SkipIf(sbyte[] types, sbyte[] pairTypes, int[] pairValues, sbyte startType, sbyte embeddingLevel)
		{
			// The identity map lets one array serve as both initial and resolved types, so writes
			// land in both.
			_indexes = new int[types.Length];
			for (int Local_i = 0; Local_i < _indexes.Length; Local_i++)
			{
				_indexes[Local_i] = Local_i;
			}

			GetOrientation(_indexes, types, types, pairTypes, pairValues, startType, embeddingLevel);
		}


		private bool IsPairMatch(int[] pairValues, int opener, int closer)
		{
			// Positions are run-relative and are mapped through _indexes before looking up pair
			// values.
			return pairValues[_indexes[opener]] == pairValues[_indexes[closer]];
		}

		private void LocateBrackets(sbyte[] pairTypes, int[] pairValues)
		{
			_openerStack = new int[NullTask + 1];
			_sp = 0;
			_pairPositions = new SortedSet<CSharpResolver>();


            for (int Local_j = 0; Local_j < _indexes.Length; Local_j++)
            {
                if (pairTypes[_indexes[Local_j]] != PostActions)
                {
                    if (_resolvedTypes[Local_j] == OtherNeutral)
                    {
                        switch (pairTypes[_indexes[Local_j]])
                        {
                            case RemoveLast: //open
                                // On overflow the stack is emptied and scanning ends, but pairs
                                // already found are kept.
                                if (_sp == NullTask)
                                {
                                    _sp = 0;
                                    return;
                                }


                                _openerStack[_sp] = Local_j;
                                _sp++;

                                break;

                            case SortBy: //close
                                {
                                    if (_sp > 0)
                                    {
                                        // Searches from the innermost opener outward. A closer
                                        // that matches no opener is ignored and leaves the stack
                                        // unchanged.
                                        for (int Local_i = _sp - 1; Local_i >= 0; Local_i--)
                                        {
                                            int Local_opentag = _openerStack[Local_i];
                                            if (IsPairMatch(pairValues, Local_opentag, Local_j))
                                            {
                                                _pairPositions.Add(new CSharpResolver(Local_opentag, Local_j));
                                                // Pops the matched opener together with every
                                                // unmatched opener above it.
                                                _sp = Local_i;
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
		}

		private sbyte GetStrongType(int position)
		{
			sbyte Local_state = _resolvedTypes[position];


			// Numbers count as right-to-left, so EN or AN map to DirRight; anything not strong
			// maps to OtherNeutral.
			switch (Local_state)
			{
				case DirLeft:
					return DirLeft;

				case DirRight:
				case ArabicLetter:
				case EuropeanNumber:
				case ArabicNumber:
					return DirRight;

				default:
					return OtherNeutral;
			}
		}

		internal sbyte SignIn(CSharpResolver pair, sbyte direction)
		{
			sbyte Local_result = OtherNeutral;

			for (int Local_i = pair.PromptTags + 1; Local_i < pair.LogicalMask; Local_i++)
			{
				sbyte Local_state = GetStrongType(Local_i);

				if (Local_state != OtherNeutral)
				{
					// A strong type matching the embedding direction wins at once; otherwise the
					// last opposite type seen is returned.
					if (Local_state == direction) return Local_state;

					Local_result = Local_state;
				}
			}

			return Local_result;
		}

		internal sbyte GetState(CSharpResolver pair)
		{
			// Reads resolved types, so brackets fixed by earlier pairs act as context for later
			// ones.
			for (int Local_i = pair.PromptTags - 1; Local_i >= 0; Local_i--)
			{
				sbyte Local_state = GetStrongType(Local_i);
				if (Local_state != OtherNeutral)
				{
					return Local_state;
				}
			}

			return LabelToCfNode;
		}

		internal void TryInvoke(CSharpResolver pair, sbyte direction)
		{
			sbyte Local_current = SignIn(pair, direction);
			// With no strong type inside, the brackets stay neutral.
			if (Local_current == OtherNeutral) return;

			if (Local_current != direction)
			{
				Local_current = GetState(pair);
				// Example: embedding L with only R inside gives R when the preceding strong type
				// is R, and L when it is L.
				if (Local_current == direction || Local_current == OtherNeutral)
					Local_current = direction;
			}
			SetBracketsToType(pair, Local_current);
		}

		private void SetBracketsToType(CSharpResolver pair, sbyte direction)
		{
			_resolvedTypes[pair.PromptTags] = direction;
			_resolvedTypes[pair.LogicalMask] = direction;

			// Non-spacing marks directly after the opener take the bracket's direction, stopping
			// at the first other type.
			for (int Local_i = pair.PromptTags + 1; Local_i < pair.LogicalMask; Local_i++)
			{
				int Local_index = _indexes[Local_i];

				if (_initialTypes[Local_index] != NonSpacingMark)
                {
					break;
				}

				_resolvedTypes[Local_i] = direction;
			}

			// The same carry-over applies to marks following the closer, up to the end of the run.
			for (int Local_i = pair.LogicalMask + 1; Local_i < _indexes.Length; Local_i++)
			{
				int Local_index = _indexes[Local_i];

                if (_initialTypes[Local_index] != NonSpacingMark)
                {
                    break;
				}

				_resolvedTypes[Local_i] = direction;
			}
		}

        public void Substitute11(sbyte direction)
        {
            // Requires LocateBrackets to have filled _pairPositions, as GetOrientation ensures.
            foreach (CSharpResolver Local_dp in _pairPositions)
            {
                TryInvoke(Local_dp, direction);
            }
        }

        #endregion Methods
    }
}
