/*
 * Stores strings in a character trie built from YieldBreak nodes and finds the longest stored
 * string at a given position. In the reversed mode each string is inserted back to front, and
 * matching walks leftward from the position, so it finds the longest stored string ending there.
 * The trie's comparer is the default char comparer or a StringConstant.
 */
using System.Collections.Generic;


namespace FlexCel.Core
{
	internal class CopyInput
	{
		private IComparer<char> TagKey;
		private YieldBreak PerfCounter;
		private bool CreateService;

		public CopyInput(IComparer<char> TypeUri, bool Counter5)
		{
			TagKey = TypeUri;
			PerfCounter = new YieldBreak(TypeUri);
			CreateService = Counter5;
		}

		public CopyInput(string[,] MessageBuilder, bool VersionMinor, bool Person)
		{
			IComparer<char> ToUse;
			if (VersionMinor) ToUse = Comparer<char>.Default;
			else ToUse = new StringConstant();

			TagKey = ToUse;
			CreateService = Person;
			PerfCounter = new YieldBreak(ToUse);
			if (MessageBuilder == null) return;

			for (int i = 0; i < MessageBuilder.GetLength(0); i++)
			{
				for (int j = 0; j < MessageBuilder.GetLength(1); j++)
				{
					ToSnakeCase(MessageBuilder[i, j]);
				}
			}
		}

		public void ToSnakeCase(string Comment)
		{
			// Null or empty strings are ignored, so the root is never marked and a zero-length
			// match is never reported.
			if (string.IsNullOrEmpty(Comment)) return;

			YieldBreak Current = PerfCounter;
			if (CreateService)
			{
				for (int i = Comment.Length - 1; i >= 0; i--)
				{
					Current = Current.WriteRowCount(Comment[i]);
				}
			}
			else
			{
				foreach (char c in Comment)
				{
					Current = Current.WriteRowCount(c);
				}
			}

			// Marks the last node of the string so lookups can tell a stored string from a mere
			// prefix of one.
			Current.TestClient = true;
		}

		/// <summary>
		/// Returns the length of the longest stored string starting at Millisecond, or 0 if none.
		/// With "ab" and "abcd" stored, "abcx" from 0 marks 2 at 'b', then stops at 'x' and returns
		/// 2.
		/// </summary>
		public int GetAttributes(string EnumProperty, int Millisecond)
		{
			if (CreateService) return TestRawValues(EnumProperty, Millisecond);
			int max = 0;
			YieldBreak Current = PerfCounter;

			for (int i = Millisecond; i < EnumProperty.Length; i++)
			{
				Current = Current.LoadFullName(EnumProperty[i]);
				if (Current == null) return max;
				if (Current.TestClient) max = i - Millisecond + 1;
			}
			return max;
		}


		/// <summary>
		/// Walks from SysInfo down to index 0 inclusive; the result counts the characters ending at
		/// SysInfo.
		/// </summary>
		private int TestRawValues(string ReferenceCount, int SysInfo)
		{
			int max = 0;
			YieldBreak Current = PerfCounter;

			for (int i = SysInfo; i >= 0; i--)
			{
				Current = Current.LoadFullName(ReferenceCount[i]);
				if (Current == null) return max;
				if (Current.TestClient) max = SysInfo - i + 1;
			}
			return max;
		}
	}
}
