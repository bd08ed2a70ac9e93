/*
 * Resolves the types and levels of one sequence of positions held by a TrackedSegment owner. The
 * constructor copies each position's type from the owner. It also works out the two boundary
 * values from the nearest neighbouring levels, skipping positions that PrintCharacter accepts.
 * RunProgram, AsSubstitute and AppendMany then rewrite Types in place and build ResolvedLevels,
 * and each one asserts the type set the step before it leaves. LoadGuidStream writes the results
 * back to the owner, so it needs AppendMany to have run first.
 */
using System;
using FlexCel.Core;


#nullable disable
namespace FlexCel.Core;

internal class RecolorTool
{
	[Borrower]
	private TrackedSegment FOwner;

	/// <summary>
	/// Positions in the owner's arrays, in sequence order; the constructor reads Indexes[0], so
	/// this must not be empty.
	/// </summary>
	private readonly int[] Indexes;

	/// <summary>
	/// Stays null until AppendMany fills it; LoadGuidStream reads it.
	/// </summary>
	private sbyte[] ResolvedLevels;

	/// <summary>
	/// A local copy of the owner's types, rewritten in place by each pass.
	/// </summary>
	private readonly sbyte[] Types;

	private readonly int Length;

	private readonly sbyte Level;

	/// <summary>
	/// Boundary type before the first position: TryModify of the larger of the previous level and
	/// Level.
	/// </summary>
	private readonly sbyte Sos;

	private readonly sbyte Eos;

	public TrackedSegment ResourceLoader => FOwner;

	private void SetOwner(TrackedSegment aOwner)
	{
		FOwner = aOwner;
	}

	public RecolorTool(TrackedSegment aOwner, int[] aIndexes)
	{
		SetOwner(aOwner);
		Indexes = aIndexes;
		Length = Indexes.Length;
		Types = new sbyte[Length];
		for (int i = 0; i < Length; i = checked(i + 1))
		{
			Types[i] = ResourceLoader.Equality[Indexes[i]];
		}
		Level = ResourceLoader.GenericInst[Indexes[0]];
		// Example: Indexes[0]=5, PrintCharacter accepts positions 4 and 3 but not 2, so prevLevel
		// comes from GenericInst[2]; with no such position, XamlCodeBehind is used.
		int prevChar = checked(Indexes[0] - 1);
		while (prevChar >= 0 && TrackedSegment.PrintCharacter(ResourceLoader.LazyLoading[prevChar]))
		{
			prevChar = checked(prevChar - 1);
		}
		sbyte prevLevel = ((prevChar >= 0) ? ResourceLoader.GenericInst[prevChar] : ResourceLoader.XamlCodeBehind);
		Sos = TrackedSegment.TryModify((sbyte)Math.Max(prevLevel, Level));
		sbyte lastType = Types[checked(Length - 1)];
		sbyte succLevel;
		// When the last type is 19, 20 or 21, the next position is not examined and XamlCodeBehind
		// stands in for its level.
		if ((int)lastType == 19 || (int)lastType == 20 || (int)lastType == 21)
		{
			succLevel = ResourceLoader.XamlCodeBehind;
		}
		else
		{
			int limit = checked(Indexes[Length - 1] + 1);
			while (limit < ResourceLoader.Prior && TrackedSegment.PrintCharacter(ResourceLoader.LazyLoading[limit]))
			{
				limit = checked(limit + 1);
			}
			succLevel = ((limit < ResourceLoader.Prior) ? ResourceLoader.GenericInst[limit] : ResourceLoader.XamlCodeBehind);
		}
		Eos = TrackedSegment.TryModify((sbyte)Math.Max(succLevel, Level));
	}

	public void HasBookmark()
	{
		ResourceLoader.Entries = new CharacterInput();
		ResourceLoader.Entries.GetOrientation(Indexes, ResourceLoader.LazyLoading, Types, ResourceLoader.Discriminator, ResourceLoader.Repository, Sos, Level);
	}

	public void RunProgram()
	{
		this.AssertOnly(new sbyte[17]
		{
			0, 3, 4, 8, 9, 10, 11, 12, 15, 16,
			17, 18, 13, 19, 20, 21, 22
		});
		// Each type 13 takes the last type before it that is not 13, starting from Sos, so
		// [3,13,13] becomes [3,3,3].
		sbyte precedingType = Sos;
		for (int i = 0; i < Length; i = checked(i + 1))
		{
			sbyte type = Types[i];
			if (type == 13)
			{
				Types[i] = precedingType;
			}
			else
			{
				precedingType = type;
			}
		}
		for (int j = 0; j < Length; j = checked(j + 1))
		{
			if (Types[j] != 8)
			{
				continue;
			}
			// Looks back for the nearest 0, 3 or 4; only a 4 turns this 8 into 11. This must run
			// before the pass that turns 4 into 3.
			for (int back = checked(j - 1); back >= 0; back = checked(back - 1))
			{
				sbyte prevType = Types[back];
				if (prevType == 0 || prevType == 3 || prevType == 4)
				{
					if (prevType == 4)
					{
						Types[j] = 11;
					}
					break;
				}
			}
		}
		for (int k = 0; k < Length; k = checked(k + 1))
		{
			if (Types[k] == 4)
			{
				Types[k] = 3;
			}
		}
		// First and last positions are skipped because they lack a neighbour on one side. The scan
		// runs left to right on values it has already updated, so [8,9,8,9,8] becomes all 8.
		for (int l = 1; l < checked(Length - 1); l = checked(l + 1))
		{
			if (Types[l] == 9 || Types[l] == 12)
			{
				sbyte before = Types[checked(l - 1)];
				sbyte after = Types[checked(l + 1)];
				if (before == 8 && after == 8)
				{
					Types[l] = 8;
				}
				else if (Types[l] == 12 && before == 11 && after == 11)
				{
					Types[l] = 11;
				}
			}
		}
		for (int m = 0; m < Length; m = checked(m + 1))
		{
			if (Types[m] != 10)
			{
				continue;
			}
			// A whole run of 10 becomes 8 if the type just before it (or Sos) or just after it (or
			// Eos) is 8: [8,10,10,3] becomes [8,8,8,3].
			int runStart = m;
			int runLimit = FindRunLimit(runStart, Length, new sbyte[1] { 10 });
			sbyte adjacentType = ((runStart != 0) ? Types[checked(runStart - 1)] : Sos);
			if (adjacentType != 8)
			{
				adjacentType = ((runLimit != Length) ? Types[runLimit] : Eos);
			}
			if (adjacentType == 8)
			{
				SetTypes(runStart, runLimit, 8);
			}
			// Jumping to runLimit is enough because the loop increment then skips Types[runLimit],
			// which is not 10.
			m = runLimit;
		}
		for (int n = 0; n < Length; n = checked(n + 1))
		{
			sbyte type = Types[n];
			if (type == 9 || type == 10 || type == 12)
			{
				Types[n] = 18;
			}
		}
		// An 8 becomes 0 when the nearest 0 or 3 before it, or Sos if there is none, is 0. An 8
		// already turned into 0 counts as a 0 for the 8s after it.
		for (int idx = 0; idx < Length; idx = checked(idx + 1))
		{
			if (Types[idx] != 8)
			{
				continue;
			}
			sbyte prevStrongType = Sos;
			for (int back = checked(idx - 1); back >= 0; back = checked(back - 1))
			{
				sbyte prevType = Types[back];
				if (prevType == 0 || prevType == 3)
				{
					prevStrongType = prevType;
					break;
				}
			}
			if (prevStrongType == 0)
			{
				Types[idx] = 0;
			}
		}
	}

	public void AsSubstitute()
	{
		this.AssertOnly(new sbyte[12]
		{
			0, 3, 8, 11, 15, 16, 17, 18, 20, 19,
			21, 22
		});
		for (int i = 0; i < Length; i = checked(i + 1))
		{
			sbyte type = Types[i];
			// Runs of these eight types are resolved as one, with neighbouring 8 and 11 counted as
			// 3. Matching sides give the run that type, otherwise TryModify(Level). Example:
			// [0,17,18,0] gives 0 for both; [0,17,3] gives TryModify(Level).
			if (type == 17 || type == 18 || type == 15 || type == 16 || type == 20 || type == 19 || type == 21 || type == 22)
			{
				int runStart = i;
				int runLimit = FindRunLimit(runStart, Length, new sbyte[8] { 15, 16, 17, 18, 20, 19, 21, 22 });
				sbyte leadingType;
				if (runStart == 0)
				{
					leadingType = Sos;
				}
				else
				{
					leadingType = Types[checked(runStart - 1)];
					if (leadingType == 11 || leadingType == 8)
					{
						leadingType = 3;
					}
				}
				sbyte trailingType;
				if (runLimit == Length)
				{
					trailingType = Eos;
				}
				else
				{
					trailingType = Types[runLimit];
					if (trailingType == 11 || trailingType == 8)
					{
						trailingType = 3;
					}
				}
				sbyte resolvedType = ((leadingType != trailingType) ? TrackedSegment.TryModify(Level) : leadingType);
				SetTypes(runStart, runLimit, resolvedType);
				i = runLimit;
			}
		}
	}

	public void AppendMany()
	{
		// Only 0, 3, 8 and 11 can remain after the earlier passes.
		this.AssertOnly(new sbyte[4] { 0, 3, 8, 11 });
		ResolvedLevels = new sbyte[Length];
		ResourceLoader.GetBlobIndex(ResolvedLevels, 0, Length, Level);
		// At an even Level, 0 is unchanged, 3 goes up by 1 and 8 or 11 by 2; at an odd Level,
		// every type but 3 goes up by 1. The checked casts throw above 127.
		if ((Level & 1) == 0)
		{
			for (int i = 0; i < Length; i = checked(i + 1))
			{
				sbyte type = Types[i];
				if (type != 0)
				{
					if (type == 3)
					{
						ResolvedLevels[i] = checked((sbyte)(ResolvedLevels[i] + 1));
					}
					else
					{
						ResolvedLevels[i] = checked((sbyte)(ResolvedLevels[i] + 2));
					}
				}
			}
			return;
		}
		for (int j = 0; j < Length; j = checked(j + 1))
		{
			if (Types[j] != 3)
			{
				ResolvedLevels[j] = checked((sbyte)(ResolvedLevels[j] + 1));
			}
		}
	}

	public void LoadGuidStream()
	{
		// Puts each result back at its original owner position.
		for (int i = 0; i < Length; i = checked(i + 1))
		{
			int index = Indexes[i];
			ResourceLoader.Equality[index] = Types[i];
			ResourceLoader.GenericInst[index] = ResolvedLevels[i];
		}
	}

	/// <summary>
	/// Returns the first index from index onward whose type is not in validSet, or limit if there
	/// is none.
	/// </summary>
	private int FindRunLimit(int index, int limit, sbyte[] validSet)
	{
		while (index < limit)
		{
			sbyte type = Types[index];
			bool found = false;
			for (int i = 0; i < validSet.Length; i = checked(i + 1))
			{
				if (type == validSet[i])
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				return index;
			}
			index = checked(index + 1);
		}
		return limit;
	}

	private void SetTypes(int start, int limit, sbyte newType)
	{
		for (int i = start; i < limit; i = checked(i + 1))
		{
			Types[i] = newType;
		}
	}

	/// <summary>
	/// Throws on the first type outside validTypes, naming it through NextMarker and giving its
	/// owner position.
	/// </summary>
	private void AssertOnly(sbyte[] validTypes)
	{
		for (int i = 0; i < Length; i = checked(i + 1))
		{
			sbyte type = Types[i];
			bool found = false;
			for (int j = 0; j < validTypes.Length; j = checked(j + 1))
			{
				if (type == validTypes[j])
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				throw new Exception("invalid bidi code " + TrackedSegment.NextMarker[type] + " present in assertOnly at position " + Indexes[i]);
			}
		}
	}
}
