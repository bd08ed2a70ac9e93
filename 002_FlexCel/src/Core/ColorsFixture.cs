/*
 * Keeps TObjectProperties items in a list in insertion order, and also indexes some of them by a
 * number. Removal only sets the RemoveOn flag and decrements a live counter, so list indexes stay
 * stable and MouseSelection still counts removed items.
 */
namespace FlexCel.Core
{
	#region usings

	using System;
	using System.Collections.Generic;

	#endregion

	/// <summary>
	/// Helps looking up objects in a list.
	/// </summary>
	internal class ColorsFixture
	{
		private readonly List<TObjectProperties> ShadowSize = new List<TObjectProperties>();
		private readonly Dictionary<int, TObjectProperties> CodeWScopeCode = new Dictionary<int, TObjectProperties>();

		public int MouseSelection
		{
			get{return ShadowSize.Count;}
		}

		int Written1;

		internal void AddBorder(TObjectProperties IsAbsolute)
		{
			Written1++;
			ShadowSize.Add(IsAbsolute);

			int Occurs;
			// Only items whose ExclusiveOr is "\0s" followed by an integer get a key. For example
			// "\0s12" gives key 12. A later item with the same number replaces the earlier one
			// here, while both stay in the list.
			if (IsAbsolute.ExclusiveOr != null && IsAbsolute.ExclusiveOr.StartsWith("\0s") && int.TryParse(IsAbsolute.ExclusiveOr.Substring(2), out Occurs)) CodeWScopeCode[Occurs] = IsAbsolute;
		}

		internal bool CountEnum()
		{
			return Written1 > 0;
		}

		internal TObjectProperties NameToCode(int NewSaltLength)
		{
			return ShadowSize[NewSaltLength];
		}

		internal bool AskTaskContent(int ConceptId)
		{
			return ShadowSize[ConceptId].RemoveOn;
		}

		internal void UnFrameData(int WriteCount3)
		{
			Written1--;
			// An unknown key throws KeyNotFoundException, but only after Written1 has already been
			// decremented.
			CodeWScopeCode[WriteCount3].RemoveOn = true;
		}

		internal bool CreateEventA(int TestAnswers, out TObjectProperties TimeExecution)
		{
			return CodeWScopeCode.TryGetValue(TestAnswers, out TimeExecution);
		}
	}
}
