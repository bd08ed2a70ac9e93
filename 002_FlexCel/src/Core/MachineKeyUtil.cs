/*
 * Works on private copies of the categories at the given text positions. The constructor also
 * derives sor and eor from neighbouring levels. NamedArgs, GetMatch and BuildFrom must run in that
 * order, because each asserts only the categories the previous pass leaves. CtorTypes then writes
 * the categories and levels back to the text at the same positions. DoFindOne hands the sequence
 * to a new RopeTextSource stored on the text.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Resolves the weak types, the neutral types and the implicit levels of the
	/// Unicode Bidirectional Algorithm for one sequence of positions in a text.
	/// The categories and levels are read from the text and written back to it.
	/// </summary>
	internal class MachineKeyUtil
	{
		/// <summary>
		/// Numeric codes matched against the values held in the text's Snapshots array.
		/// </summary>
		private const sbyte catL = 0;
		private const sbyte catR = 3;
		private const sbyte catAL = 4;
		private const sbyte catEN = 8;
		private const sbyte catES = 9;
		private const sbyte catET = 10;
		private const sbyte catAN = 11;
		private const sbyte catCS = 12;
		private const sbyte catNSM = 13;
		private const sbyte catB = 15;
		private const sbyte catS = 16;
		private const sbyte catWS = 17;
		private const sbyte catON = 18;
		private const sbyte catLRI = 19;
		private const sbyte catRLI = 20;
		private const sbyte catFSI = 21;
		private const sbyte catPDI = 22;

		[Borrower]
		private JsonConverter fws;
		/// <summary>
		/// cat[i] and, after BuildFrom, levels[i] belong to text position start[i].
		/// </summary>
		private readonly int[] start;
		private readonly sbyte[] cat;
		/// <summary>
		/// Stays null until BuildFrom runs, so CtorTypes needs BuildFrom first.
		/// </summary>
		private sbyte[] levels;
		private readonly int count;
		private readonly sbyte level;
		private readonly sbyte sor;
		private readonly sbyte eor;

		private void SetText(JsonConverter text)
		{
			fws = text;
		}

		public JsonConverter HeaderTemplate {get {return fws;}}

		/// <summary>
		/// Creates the resolver for the positions in start, which must hold at least one position.
		/// </summary>
		/// <param name="text">Text to resolve.</param>
		/// <param name="start">Positions in the text that form the sequence.</param>
		public MachineKeyUtil(JsonConverter text, int [] start)
		{
			SetText(text);
			this.start=start;
			this.count = start.Length;

			cat = new sbyte [count];
			for (int i=0; i<count; i++)
				cat[i]=fws.Snapshots[start[i]];

			level = fws.ClassKeyword[start[0]];
			int pindex;
			// Scans backwards past positions for which ListItems is true. If it runs off the
			// start, the level falls back to LockScope.
			for (pindex = start[0] - 1;  pindex >= 0; pindex--)
				if (!JsonConverter.ListItems(fws.CredentialBlob[pindex]))
					break;
			sbyte plevel = (pindex >= 0) ? fws.ClassKeyword[pindex] : fws.LockScope;
			// Uses the higher of the two levels; for example, a previous level of 1 and a run
			// level of 2 give 2.
			sor = JsonConverter.SetWindowLong(Math.Max((byte)plevel, (byte)level));

			sbyte nlevel;
			sbyte bcat= cat[count-1];
			// When the sequence ends in an LRI, RLI or FSI, the following text is not looked at
			// and LockScope is used instead.
			if (bcat == catLRI || bcat == catRLI || bcat == catFSI)
				nlevel = fws.LockScope;
			else
			{
				int nindex;
				for (nindex = start[count-1] + 1;  nindex < fws.Child1; nindex++)
					if (!JsonConverter.ListItems(fws.CredentialBlob[nindex]))
						break;

				nlevel = (nindex < fws.Child1) ? fws.ClassKeyword[nindex] : fws.LockScope;
			}

			eor=JsonConverter.SetWindowLong(Math.Max((byte)nlevel, (byte)level));
		}

		public void DoFindOne()
		{
			fws.Openidnp = new RopeTextSource();
			fws.Openidnp.ImportedType(start, fws.CredentialBlob, cat, fws.CommitPosition, fws.Idempotent, sor, level);
		}

		// Resolving weak types (W1 - W7)
		public void NamedArgs()
		{
			AssertCategories(new sbyte [] {catL, catR, catAL, catEN, catES, catET, catAN, catCS, catB, catS, catWS, catON, catNSM, catLRI, catRLI, catFSI, catPDI});

			// W1: an NSM takes the category before it, or sor at the start, so R NSM NSM becomes R
			// R R. Any non-NSM category, including neutrals, becomes the new value to copy.
			sbyte lastStrong=sor;
			for (int i = 0; i < count; i++)
				if (cat[i] == catNSM)
					cat[i] = lastStrong;  //W1.
				else lastStrong = cat[i];

			// W2: searches backwards for the nearest L, R or AL; only AL turns the EN into AN.
			for (int i = 0; i < count; i++)
				if (cat[i] == catEN)
					for (int j = i - 1; j >= 0; j--)
					{
						sbyte prev = cat[j];
						if (prev == catL || prev == catR || prev == catAL)
						{
							if (prev == catAL)
								cat[i] = catAN; //W2.
							break;
						}
					}

			for (int i = 0; i < count; i++)
				if (cat[i] == catAL)
					cat[i] = catR; //W3.

			// W4: only interior positions can qualify. EN CS EN and EN ES EN become all EN, but AN
			// needs CS, so AN ES AN stays unchanged.
			for (int i = 1; i< count - 1; i++)
				if (cat[i] == catES || cat[i] == catCS)
				{
					sbyte prevSeparator=cat[i-1];
					sbyte followSeparator=cat[i+1];
					if (prevSeparator == catEN && followSeparator == catEN)
						cat[i]= catEN; //W4.
					else if (cat[i] == catCS && prevSeparator==catAN && followSeparator==catAN)
						cat[i]=catAN; //W4.
				}

			// W5: a run of ET from lb up to ub becomes EN if either bound, using sor or eor at the
			// edges, is EN. For example, ET ET EN gives EN EN EN.
			for (int i = 0; i < count; i++)
				if (cat[i] == catET)
				{
					int lb = i;
					int ub = IndexOfNonISO(lb, count, new sbyte [] {catET});

					sbyte b = (lb == 0) ? sor : cat[lb - 1];
					if (b != catEN)
						b = (ub == count) ? eor : cat[ub];

					if (b == catEN)
						Fill(lb, ub, catEN); //W5.

					// Jumps to the first non-ET element; the loop increment then steps past it.
					i = ub;
				}

			for (int i = 0; i < count; i++)
			{
				sbyte c = cat[i];
				if (c == catES || c == catET || c == catCS)
					cat[i] = catON; //W6.
			}

			// W7: only L and R are searched, since W3 already turned every AL into R. With no
			// match, sor decides.
			for (int i = 0; i < count; i++)
				if (cat[i] == catEN)
				{
					sbyte prevStrong = sor;
					for (int j = i - 1; j >= 0; j--)
					{
						sbyte prev = cat[j];
						if (prev == catL || prev == catR)
						{
							prevStrong = prev;
							break;
						}
					}
					if (prevStrong == catL)
						cat[i] = catL; //W7.
				}
		}

		// Resolving neutral and isolate types (N1 - N2)
		public void GetMatch()
		{
			AssertCategories(new sbyte [] {catL, catR, catEN, catAN, catB, catS, catWS, catON, catRLI, catLRI, catFSI, catPDI});

			// A neutral run takes the category of both bounds when they agree (R WS ON R gives R R
			// R R). Otherwise it takes the category derived from the sequence level.
			for (int i=0; i<count;i++)
			{
				sbyte c = cat[i];
				if (c == catWS || c == catON || c == catB || c == catS || c == catRLI || c == catLRI || c == catFSI || c == catPDI) // Neutrals
				{
					int lb = i;
					int ub = IndexOfNonISO(lb, count, new sbyte [] {catB, catS, catWS, catON, catRLI, catLRI, catFSI, catPDI});

					sbyte b;
					if (lb == 0)
						b=sor;
					else
					{
						b = cat[lb - 1];
						// Numbers count as R when bounding a neutral run.
						if (b == catAN || b == catEN) //Left Bound
							b = catR;
					}

					sbyte e;
					if (ub == count)
						e = eor;
					else
					{
						e = cat[ub];
						if (e == catAN || e == catEN) //Right bound
							e = catR;
					}

					if (e == b)
						Fill(lb, ub, b); //N1.
					else
						Fill(lb, ub, JsonConverter.SetWindowLong(level)); //N2.

					i = ub;
				}
			}
		}

		// Resolving Implicit Levels (I1 - I2)
		public void BuildFrom()
		{
			AssertCategories(new sbyte [] {catL, catR, catEN, catAN});

			// Even level: R adds 1, EN and AN add 2, L adds nothing. Odd level: everything except
			// R adds 1. So at level 0, R becomes 1 and EN becomes 2; at level 1, L becomes 2.
			levels = new sbyte [count];
			// Called with levels, 0, count and the sequence level; the increments below add to
			// whatever this leaves in levels.
			fws.GetLongValue(levels, 0, count, level);
			if ((level & 1) == 0) //Even level.
			{
				for (int i=0; i<count;i++)
				{
					sbyte cati=cat[i];
					if (cati == catR)
						levels[i] += 1;
					else if (cati != catL)
						levels[i] += 2;
				}
			}
			else
			{
				for (int i=0; i<count;i++)
				{
					sbyte cati=cat[i];
					if (cati != catR)
						levels[i] +=1;
				}
			}
		}

		public void CtorTypes()
		{
			for (int i=0; i < count; i++)
			{
				int pos = start[i];
				fws.Snapshots[pos] = cat[i];
				fws.ClassKeyword[pos] = levels[i];
			}
		}

		/// <summary>
		/// Returns index of first character at or after index lb whose category is not in allowedCats, or count if it doesn't find any.
		/// </summary>
		private int IndexOfNonISO(int lb, int count, sbyte [] allowedCats)
		{
			// The count parameter, not the field, bounds the scan.
			while (lb < count)
			{
				if (!Contains(allowedCats, cat[lb]))
					return lb;
				lb++;
			}

			return count;
		}

		private static bool Contains(sbyte [] cats, sbyte c)
		{
			for (int n = 0; n < cats.Length; n++)
				if (cats[n] == c)
					return true;
			return false;
		}

		private void Fill(int begin, int endp1, sbyte eqVal)
		{
			for (int i = begin;i < endp1;i++)
				cat[i] = eqVal;
		}

		/// <summary>
		/// Throws on the first category outside the list, naming it through MinLine and giving its
		/// text position.
		/// </summary>
		private void AssertCategories(sbyte [] assertOnly)
		{
			for (int i = 0; i < count; i++)
			{
				sbyte c = cat[i];
				if (!Contains(assertOnly, c))
					throw new Exception("invalid bidi code " + JsonConverter.MinLine[c] + " present in assertOnly at position " + start[i]);
			}
		}
	}
}
