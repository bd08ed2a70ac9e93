/*
 * Applies Unicode Bidirectional Algorithm resolution rules to one sequence of character positions
 * held in an MvxFileStore, named by the indices array. The constructor copies each position's bidi
 * class into types, takes the first position's embedding level, and derives the boundary types sos
 * and eos from the neighbouring levels. PeekLast resolves weak types, SetHeight resolves neutrals
 * and isolates, GetCallee computes levels, and IsPathRooted writes types and levels back.
 * SetHeight and GetCallee start with CheckTypes, which throws if a class an earlier step should
 * have removed is still present. EnumEvents passes the sequence to a new ParseResult.
 */
using System;

namespace FlexCel.Core
{
    internal class GetStatistics
    {
        /// <summary>
        /// Bidi class codes. CheckTypes compares stored types against subsets of these to enforce
        /// step order.
        /// </summary>
        private const sbyte L = 0;
        private const sbyte R = 3;
        private const sbyte AL = 4;
        private const sbyte EN = 8;
        private const sbyte ES = 9;
        private const sbyte ET = 10;
        private const sbyte AN = 11;
        private const sbyte CS = 12;
        private const sbyte NSM = 13;
        private const sbyte B = 15;
        private const sbyte S = 16;
        private const sbyte WS = 17;
        private const sbyte ON = 18;
        private const sbyte LRI = 19;
        private const sbyte RLI = 20;
        private const sbyte FSI = 21;
        private const sbyte PDI = 22;

        [Borrower]
        MvxFileStore fileStore;

        private readonly int[] indices; //indices to range that should be resolved.
        /// <summary>
        /// Copied from ParentFactory for each index, rewritten in place by the rule methods, and
        /// copied back by IsPathRooted.
        /// </summary>
        private readonly sbyte[] types;
        /// <summary>
        /// Stays null until GetCallee allocates it, so IsPathRooted must not run before GetCallee.
        /// </summary>
        private sbyte[] levels;
        private readonly int length;
        /// <summary>
        /// Embedding level of the first position, applied to the whole sequence.
        /// </summary>
        private readonly sbyte level;
        private readonly sbyte sos; //before
        private readonly sbyte eos; //after

        private void SetStore(MvxFileStore store)
        {
            this.fileStore = store;
        }

        public MvxFileStore PathResolver
        {
            get
            {
                return this.fileStore;
            }
        }

        /// <summary>
        /// indices must hold at least one entry: an empty array fails at indices[0] with
        /// IndexOutOfRangeException.
        /// </summary>
        public GetStatistics(MvxFileStore item, int[] indices)
        {
            this.SetStore(item);
            this.indices = indices;
            this.length = this.indices.Length;
            this.types = new sbyte[this.length];

            for (int i = 0; i < this.length; i++)
            {
                this.types[i] = this.PathResolver.ParentFactory[this.indices[i]];
            }

            this.level = this.PathResolver.CurrentMembers[this.indices[0]];

            //before
            int before;
            // Walks backward past positions for which BalanceRight is true. If it runs off the
            // start, before is -1 and IsDelete supplies the neighbour level.
            for (before = this.indices[0] - 1; before >= 0; before--)
            {
                if (!MvxFileStore.BalanceRight(this.PathResolver.Messaging[before])) break;
            }
            sbyte ba;
            if (before >= 0) ba = this.PathResolver.CurrentMembers[before];
            else ba = this.PathResolver.IsDelete;

            // The higher of the neighbour level and the sequence level is passed to ReadHeader.
            // For example, neighbour 2 and own level 1 give ReadHeader(2).
            this.sos = MvxFileStore.ReadHeader((int)ba > (int)this.level ? ba : this.level);
            //after
            sbyte aaf;
            sbyte j = this.types[this.length - 1];
            // A sequence ending in LRI, RLI or FSI does not look at the following text; its eos
            // neighbour level is IsDelete.
            if (j == LRI || j == RLI || j == FSI)
            {
                aaf = this.PathResolver.IsDelete;
            }
            else
            {
                int after;
                for (after = this.indices[this.length - 1] + 1; after < this.PathResolver.NearbyStores; after++)
                {
                    if (!MvxFileStore.BalanceRight(this.PathResolver.Messaging[after])) break;
                }
                if (after < this.PathResolver.NearbyStores) aaf = this.PathResolver.CurrentMembers[after];
                else aaf = this.PathResolver.IsDelete;
            }
            this.eos = MvxFileStore.ReadHeader((int)aaf > (int)this.level ? aaf : this.level);
        }

        public void EnumEvents()
        {
            // Each call replaces Padlock with a fresh ParseResult before handing it the indices,
            // types, sos and level.
            this.PathResolver.Padlock = new ParseResult();
            this.PathResolver.Padlock.FailConversion(this.indices, this.PathResolver.Messaging, this.types, this.PathResolver.Before, this.PathResolver.Noconstruct, this.sos, this.level);
        }

        public void PeekLast()
        {
            // Every class is listed here, so this check only rejects codes outside the known set.
            this.CheckTypes(new[]{	L, R,
				AL, EN,
				ES, ET,
				AN, CS,
				B, S,
				WS, ON,
				NSM, LRI,
				RLI, FSI,
				PDI});

            // W1: an NSM copies the type just before it, which is sos at the start. This tracks
            // the previous type of any class, not only strong ones. Example: sos R with [NSM, EN,
            // NSM] becomes [R, EN, EN].
            sbyte lastStrong = this.sos;
            for (int i = 0; i < this.length; i++)
            {
                sbyte c = this.types[i];
                if (c == NSM)
                {
                    this.types[i] = lastStrong;
                }
                else
                {
                    lastStrong = c;
                }
            }

            //W2
            for (int i = 0; i < this.length; i++)
            {
                // W2: search back to the nearest L, R or AL; only AL turns the EN into AN. With no
                // strong type found, sos is not consulted and EN stays. Example: [AL, ON, EN]
                // gives [AL, ON, AN].
                if (this.types[i] == EN)
                {
                    //Look for strong
                    for (int j = i - 1; j >= 0; j--)
                    {
                        sbyte k = this.types[j];
                        if (k == L || k == R || k == AL)
                        {
                            if (k == AL) this.types[i] = AN;
                            break;
                        }
                    }
                }
            }

            //W3
            for (int i = 0; i < this.length; i++)
            {
                if (this.types[i] == AL)
                {
                    this.types[i] = R;
                }
            }

            //W4
            for (int i = 1; i < this.length - 1; i++)
            {
                // W4 needs both neighbours, so the first and last positions are skipped. A left
                // neighbour changed earlier in this pass is read as changed: [EN, CS, EN, CS, EN]
                // becomes all EN.
                if (this.types[i] == ES || this.types[i] == CS)
                {
                    sbyte prevWeak = this.types[i - 1];
                    sbyte nextWeak = this.types[i + 1];

                    if (prevWeak == EN && nextWeak == EN)
                    {
                        this.types[i] = EN;
                    }
                    else if (this.types[i] == CS && (prevWeak == AN) && (nextWeak == AN))
                    {
                        this.types[i] = AN;
                    }
                }
            }

            //W5
            for (int i = 0; i < this.length; i++)
            {
                // W5: a run of ET next to EN on either side becomes EN, with sos or eos standing
                // in at the sequence edges. Example: [ET, ET, EN] gives [EN, EN, EN].
                if (this.types[i] == ET)
                {
                    int startET = i;
                    int endET = this.FindRunLimit(startET, this.length, new[] { ET });
                    sbyte prevWeak = startET == 0 ? this.sos : this.types[startET - 1];

                    if (prevWeak != EN)
                    {
                        prevWeak = endET == this.length ? this.eos : this.types[endET];
                    }
                    if (prevWeak == EN)
                    {
                        this.SetTypes(startET, endET, EN);
                    }
                    // Setting i to endET lets the loop's i++ skip the position at endET, which is
                    // known not to be ET.
                    i = endET;
                }
            }

            //W6           
            for (int i = 0; i < this.length; i++)
            {
                // W6: any separator or terminator left after W4 and W5 becomes ON.
                sbyte c = this.types[i];
                if (c == ES || c == ET || c == CS)
                {
                    this.types[i] = ON;
                }
            }

            //N0 not implemented.
            //W7
            for (int i = 0; i < this.length; i++)
            {
                // W7: the nearest preceding L or R, or sos if none, decides the result; EN becomes
                // L only when that type is L.
                if (this.types[i] == EN)
                {
                    sbyte strong = this.sos;
                    for (int j = i - 1; j >= 0; j--)
                    {
                        sbyte c = this.types[j];
                        if (this.types[j] == L || this.types[j] == R)
                        {
                            strong = c;
                            break;
                        }
                    }
                    if (strong == L)
                    {
                        this.types[i] = L;
                    }
                }
            }
        }

        public void SetHeight()
        {
            // Rejects AL, ES, ET, CS and NSM, which PeekLast removes.
            this.CheckTypes(new[]{	L, R,
				EN, AN, B, S, WS, ON, RLI, LRI, FSI, PDI});
            for (int i = 0; i < this.length; i++)
            {
                sbyte currentCh = this.types[i];
                if (currentCh == WS ||
                    currentCh == ON ||
                    currentCh == B ||
                    currentCh == S ||
                    currentCh == RLI ||
                    currentCh == LRI ||
                    currentCh == FSI ||
                    currentCh == PDI)
                {
                    // Finds a maximal run of neutral and isolate types. EN and AN on either side
                    // count as R, but sos and eos are used as given. Example: [R, ON, EN] gives ON
                    // as R. [L, WS, R] gives WS as ReadHeader(level).
                    int startNeutral = i;
                    int afterNeutral = this.FindRunLimit(startNeutral, this.length, new[]{	B, S,
                    WS, ON, RLI, LRI, FSI, PDI});

                    sbyte prevStrong = startNeutral == 0 ? this.sos : this.types[startNeutral - 1];
                    if (startNeutral != 0 && (prevStrong == AN || prevStrong == EN)) prevStrong = R;

                    sbyte afterStrong = afterNeutral == this.length ? this.eos : this.types[afterNeutral];
                    if (afterNeutral != this.length && (afterStrong == AN || afterStrong == EN)) afterStrong = R;

                    sbyte newCh = prevStrong == afterStrong ? prevStrong : MvxFileStore.ReadHeader(this.level);

                    this.SetTypes(startNeutral, afterNeutral, newCh);
                    // As in W5, the loop's i++ skips afterNeutral, which holds a non-neutral type.
                    i = afterNeutral;
                }
            }

        }

        public void GetCallee()
        {
            // Only L, R, EN and AN may remain after SetHeight.
            this.CheckTypes(new[]{	L, R,
				EN, AN});
            this.levels = new sbyte[this.length];
            // The new levels array and the sequence level go to StubFile before the per-type
            // increments below.
            this.PathResolver.StubFile(this.levels, 0, this.length, this.level);


            // Even level: R gets +1 and EN/AN get +2. Odd level: everything except R gets +1.
            // Example at level 1: [L, R, EN] gets increments [1, 0, 1].
            if ((this.level & 1) == 0)
            {
                for (int i = 0; i < this.length; i++)
                {
                    sbyte c = this.types[i];
                    if (c == R)
                    {
                        this.levels[i]++;
                    }
                    else if (c != L)
                    {
                        this.levels[i] += 2;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.length; i++)
                {
                    if (this.types[i] != R)
                    {
                        this.levels[i]++;
                    }
                }
            }
        }

        /// <summary>
        /// Copies results back to each original index in the store. It needs levels from GetCallee,
        /// otherwise this.levels is null.
        /// </summary>
        public void IsPathRooted()
        {
            for (int i = 0; i < this.length; i++)
            {
                int originalIndex = this.indices[i];
                this.PathResolver.ParentFactory[originalIndex] = this.types[i];
                this.PathResolver.CurrentMembers[originalIndex] = this.levels[i];
            }
        }

        /// <summary>
        /// Returns the first index in [start, end) whose type is not in validTypes, or end if the
        /// whole range matches.
        /// </summary>
        private int FindRunLimit(int start, int end, sbyte[] validTypes)
        {
            for (int i = start; i < end; i++)
            {
                sbyte ch = this.types[i];
                if (Array.IndexOf(validTypes, ch) < 0) return i;
            }
            return end;
        }

        private void SetTypes(int start, int end, sbyte newType)
        {
            for (int i = start; i < end; i++)
            {
                this.types[i] = newType;
            }
        }

        /// <summary>
        /// The exception message names the offending class through SafeSettlement and gives its
        /// original index, not its position in this sequence.
        /// </summary>
        private void CheckTypes(sbyte[] assertOnly)
        {
            for (int i = 0; i < this.length; i++)
            {
                sbyte ch = this.types[i];
                if (Array.IndexOf(assertOnly, ch) < 0)
                {
                    throw new System.Exception("invalid bidi code " + MvxFileStore.SafeSettlement[ch] + " present in assertOnly at position " + this.indices[i]);
                }
            }
        }
    }
}
