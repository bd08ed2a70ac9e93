/*
 * Classifies each UTF-16 code unit of a string as an opening bracket, a closing bracket or
 * neither, and gives each one a number so that both halves of a pair share a value. It also maps a
 * character to its mirrored counterpart. OneToMany walks the string once: CreateMatch yields the
 * kind (1 open, 2 close, 0 other), ReadUInt32 turns an opener into its closer, and GenerateId
 * turns the result into an int. The results come back as two parallel arrays in a ChromeContent.
 * PutUser stands apart from that path, and nothing here keeps state between calls.
 */
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	    /// <summary>
	    /// Carries the two parallel per-character arrays built by OneToMany; index i of both arrays
	    /// describes character i of the input string. The fields are readonly only as references,
	    /// so the array elements can still be changed by anyone holding the struct.
	    /// </summary>
	    internal struct ChromeContent
	    {
		    /// <summary>
		    /// Bracket kind per character: 1 for an opener, 2 for a closer and 0 for anything else,
		    /// exactly as CreateMatch returns it.
		    /// </summary>
		    public readonly sbyte[] HasPaddingTop;
		    /// <summary>
		    /// Match number per character: for an opener it is the number of its closing partner,
		    /// otherwise the character's own number, so an opener and its proper closer hold equal
		    /// values.
		    /// </summary>
		    public readonly int[] Nominator;

		    /// <summary>
		    /// Stores the given array references as they are, with no copy, so later writes by the
		    /// caller into those arrays show through in this struct.
		    /// </summary>
		    public ChromeContent(sbyte[] Boolean1, int[] BigInteger)
		    {
			    HasPaddingTop =Boolean1;
			    Nominator =BigInteger;
		    }
	    }

    /// <summary>
    /// Stateless helpers: every method is static and works only from its arguments and the fixed
    /// switch tables below.
    /// </summary>
    internal static class TraceTarget
    {
        /// <summary>
        /// Builds the kind and match-number arrays in one pass. For example, "(a)" gives kinds {1,
        /// 0, 2} and numbers {41, 97, 41}, because '(' is replaced by ')' (41) before numbering.
        /// "[x}" gives {93, 120, 125}, so a mismatched pair ends up with different numbers. An
        /// empty string yields two empty arrays, and a null string fails on its Length. A character
        /// outside the basic plane arrives as two surrogate code units, and each is rated 0 and
        /// numbered by its own value.
        /// </summary>
        public static ChromeContent OneToMany(string SlaveOk)
        {
            // Both arrays take the input length so that their indices line up with the string's
            // indices.
            sbyte[] kind = new sbyte[SlaveOk.Length];
            int[] character = new int[SlaveOk.Length];


            for (int i = 0; i < SlaveOk.Length; i++)
            {
                sbyte hasPair = CreateMatch(SlaveOk[i]);
                kind[i] = hasPair;

                // Only openers go through ReadUInt32. Any other character would reach that
                // method's default case and raise an internal error, so this test is what keeps
                // the call valid.
                if (hasPair == 1)
                {
                    character[i] = GenerateId(ReadUInt32(SlaveOk[i]));
                }
                else
                {
                    // Closers and plain characters are numbered directly; for a closer this is
                    // already the number its opener was given in the branch above.
                    character[i] = GenerateId(SlaveOk[i]);
                }
            }

            return new ChromeContent(kind, character);
        }

        private static int GenerateId(char ThisName)
        {
            switch (ThisName)
            {
                case '\u3008': return 9001;
                case '\u3009': return 9002;
                default: return ThisName;
            }
        }

        /// <summary>
        /// Returns the closing partner of an opener. The precondition is that CreateMatch rated the
        /// character 1. Each such character has a case here, so the two tables must be changed
        /// together, or a newly added opener will fall to the default and fail.
        /// </summary>
        private static char ReadUInt32(char IsTypeBuilder)
        {
            switch (IsTypeBuilder)
            {
                // The cases follow the opener entries of CreateMatch one for one, in the same
                // order.
                case '(': return ')';
                case '[': return ']';
                case '{': return '}';
                case '\u0F3A': return '\u0F3B';
                case '\u0F3C': return '\u0F3D';
                case '\u169B': return '\u169C';
                case '\u2045': return '\u2046';
                case '\u207D': return '\u207E';
                case '\u208D': return '\u208E';
                case '\u2308': return '\u2309';
                case '\u230A': return '\u230B';
                case '\u2329': return '\u232A';
				case '\u2768': return '\u2769';
                case '\u276A': return '\u276B';
                case '\u276C': return '\u276D';
                case '\u276E': return '\u276F';
                case '\u2770': return '\u2771';
                case '\u2772': return '\u2773';
                case '\u2774': return '\u2775';
                case '\u27C5': return '\u27C6';
                case '\u27E6': return '\u27E7';
                case '\u27E8': return '\u27E9';
                case '\u27EA': return '\u27EB';
                case '\u27EC': return '\u27ED';
                case '\u27EE': return '\u27EF';
                case '\u2983': return '\u2984';
                case '\u2985': return '\u2986';
                case '\u2987': return '\u2988';
                case '\u2989': return '\u298A';
                case '\u298B': return '\u298C';
                case '\u298D': return '\u2990';
                case '\u298F': return '\u298E';
                case '\u2991': return '\u2992';
                case '\u2993': return '\u2994';
                case '\u2995': return '\u2996';
                case '\u2997': return '\u2998';
                case '\u29D8': return '\u29D9';
                case '\u29DA': return '\u29DB';
                case '\u29FC': return '\u29FD';
                case '\u2E22': return '\u2E23';
                case '\u2E24': return '\u2E25';
                case '\u2E26': return '\u2E27';
                case '\u2E28': return '\u2E29';
                // The partner returned here is later numbered 9002 by GenerateId rather than by
                // its own code.
                case '\u3008': return '\u3009';
                case '\u300A': return '\u300B';
                case '\u300C': return '\u300D';
                case '\u300E': return '\u300F';
                case '\u3010': return '\u3011';
                case '\u3014': return '\u3015';
                case '\u3016': return '\u3017';
                case '\u3018': return '\u3019';
                case '\u301A': return '\u301B';
                case '\uFE59': return '\uFE5A';
                case '\uFE5B': return '\uFE5C';
                case '\uFE5D': return '\uFE5E';
                case '\uFF08': return '\uFF09';
                case '\uFF3B': return '\uFF3D';
                case '\uFF5B': return '\uFF5D';
                case '\uFF5F': return '\uFF60';
                case '\uFF62': return '\uFF63';
                // Reached only for a character that CreateMatch does not rate as an opener;
                // OneToMany never sends such a character here.
                default:      FlxMessages.ThrowException(FlxErr.ErrInternal); break;
            }

            // Reached only when the call in the default case returns; every listed case has
            // already returned directly.
            return '\u0000';
        }

        /// <summary>
        /// Rates a character 1 if it is an opener, 2 if it is a closer and 0 otherwise, using a
        /// fixed table of pairs listed opener first. ASCII '&lt;' and '&gt;' and the guillemets are
        /// absent, so they rate 0 here even though PutUser mirrors them.
        /// </summary>
        private static sbyte CreateMatch(char ImplicitAuth)
        {
            switch (ImplicitAuth)
            {
                // Each pair appears as two adjacent cases, opener then closer. When extending the
                // table keep that pattern, and add the opener to ReadUInt32 as well.
                case '(': return 1;
                case ')': return 2;
                case '[': return 1;
                case ']': return 2;
                case '{': return 1;
                case '}': return 2;
                case '\u0F3A': return 1;
                case '\u0F3B': return 2;
                case '\u0F3C': return 1;
                case '\u0F3D': return 2;
                case '\u169B': return 1;
                case '\u169C': return 2;
                case '\u2045': return 1;
                case '\u2046': return 2;
                case '\u207D': return 1;
                case '\u207E': return 2;
                case '\u208D': return 1;
                case '\u208E': return 2;
                case '\u2308': return 1;
                case '\u2309': return 2;
                case '\u230A': return 1;
                case '\u230B': return 2;
                case '\u2329': return 1;
                case '\u232A': return 2;
                case '\u2768': return 1;
                case '\u2769': return 2;
                case '\u276A': return 1;
                case '\u276B': return 2;
                case '\u276C': return 1;
                case '\u276D': return 2;
                case '\u276E': return 1;
                case '\u276F': return 2;
                case '\u2770': return 1;
                case '\u2771': return 2;
                case '\u2772': return 1;
                case '\u2773': return 2;
                case '\u2774': return 1;
                case '\u2775': return 2;
                case '\u27C5': return 1;
                case '\u27C6': return 2;
                case '\u27E6': return 1;
                case '\u27E7': return 2;
                case '\u27E8': return 1;
                case '\u27E9': return 2;
                case '\u27EA': return 1;
                case '\u27EB': return 2;
                case '\u27EC': return 1;
                case '\u27ED': return 2;
                case '\u27EE': return 1;
                case '\u27EF': return 2;
                case '\u2983': return 1;
                case '\u2984': return 2;
                case '\u2985': return 1;
                case '\u2986': return 2;
                case '\u2987': return 1;
                case '\u2988': return 2;
                case '\u2989': return 1;
                case '\u298A': return 2;
                case '\u298B': return 1;
                case '\u298C': return 2;
                case '\u298D': return 1;
                case '\u298E': return 2;
                case '\u298F': return 1;
                case '\u2990': return 2;
                case '\u2991': return 1;
                case '\u2992': return 2;
                case '\u2993': return 1;
                case '\u2994': return 2;
                case '\u2995': return 1;
                case '\u2996': return 2;
                case '\u2997': return 1;
                case '\u2998': return 2;
                case '\u29D8': return 1;
                case '\u29D9': return 2;
                case '\u29DA': return 1;
                case '\u29DB': return 2;
                case '\u29FC': return 1;
                case '\u29FD': return 2;
                case '\u2E22': return 1;
                case '\u2E23': return 2;
                case '\u2E24': return 1;
                case '\u2E25': return 2;
                case '\u2E26': return 1;
                case '\u2E27': return 2;
                case '\u2E28': return 1;
                case '\u2E29': return 2;
                // These two are rated like any other pair; their special numbering happens later
                // in GenerateId.
                case '\u3008': return 1;
                case '\u3009': return 2;
                case '\u300A': return 1;
                case '\u300B': return 2;
                case '\u300C': return 1;
                case '\u300D': return 2;
                case '\u300E': return 1;
                case '\u300F': return 2;
                case '\u3010': return 1;
                case '\u3011': return 2;
                case '\u3014': return 1;
                case '\u3015': return 2;
                case '\u3016': return 1;
                case '\u3017': return 2;
                case '\u3018': return 1;
                case '\u3019': return 2;
                case '\u301A': return 1;
                case '\u301B': return 2;
                case '\uFE59': return 1;
                case '\uFE5A': return 2;
                case '\uFE5B': return 1;
                case '\uFE5C': return 2;
                case '\uFE5D': return 1;
                case '\uFE5E': return 2;
                case '\uFF08': return 1;
                case '\uFF09': return 2;
                case '\uFF3B': return 1;
                case '\uFF3D': return 2;
                case '\uFF5B': return 1;
                case '\uFF5D': return 2;
                case '\uFF5F': return 1;
                case '\uFF60': return 2;
                case '\uFF62': return 1;
                case '\uFF63': return 2;
            }

            // Any character not in the table, including letters, digits, spaces and lone
            // surrogates, is rated 0 and then numbered by its own code in OneToMany.
            return 0;
        }

        /// <summary>
        /// Returns the mirrored counterpart of a character when RangeStart is true, and the
        /// character unchanged when the flag is false or the character has no entry. For example,
        /// PutUser('(', true) gives ')', PutUser(')', true) gives '(', PutUser('(', false) gives
        /// '(' and PutUser('a', true) gives 'a'. The table is wider than the bracket tables above:
        /// it also covers '&lt;', '&gt;', guillemets and many relation signs.
        /// </summary>
        public static char PutUser(char Parent, bool RangeStart)
        {
            // The flag is tested before any table lookup, so a caller can pass every character
            // through and let the flag alone decide.
            if (!RangeStart)
            {
                return Parent;
            }

            // The initial null value is never returned, because every case, default included,
            // assigns result before its break.
            char result = '\0';
            switch (Parent)
            {
                // Entries come as two cases per pair, one for each direction, so looking up the
                // result again gives back the starting character, as with '(' to ')' and back.
                case '(':
                    result = ')';
                    break;
                case ')':
                    result = '(';
                    break;
                case '<':
                    result = '>';
                    break;
                case '>':
                    result = '<';
                    break;
                case '[':
                    result = ']';
                    break;
                case ']':
                    result = '[';
                    break;
                case '{':
                    result = '}';
                    break;
                case '}':
                    result = '{';
                    break;
                // Guillemets, like '<' and '>' above, are mirrored here but not rated as brackets
                // by CreateMatch, so OneToMany treats them as plain characters.
                case '«':
                    result = '»';
                    break;
                case '»':
                    result = '«';
                    break;
                case '\u0F3A':
                    result = '\u0F3B';
                    break;
                case '\u0F3B':
                    result = '\u0F3A';
                    break;
                case '\u0F3C':
                    result = '\u0F3D';
                    break;
                case '\u0F3D':
                    result = '\u0F3C';
                    break;
                case '\u169B':
                    result = '\u169C';
                    break;
                case '\u169C':
                    result = '\u169B';
                    break;
                case '‹':
                    result = '›';
                    break;
                case '›':
                    result = '‹';
                    break;
                case '\u2045':
                    result = '\u2046';
                    break;
                case '\u2046':
                    result = '\u2045';
                    break;
                case '\u207D':
                    result = '\u207E';
                    break;
                case '\u207E':
                    result = '\u207D';
                    break;
                case '\u208D':
                    result = '\u208E';
                    break;
                case '\u208E':
                    result = '\u208D';
                    break;
                // Counterparts need not be adjacent code points: '∈', '∉' and '∊' each map to the
                // sign three places later, and those three map back.
                case '∈':
                    result = '∋';
                    break;
                case '∉':
                    result = '∌';
                    break;
                case '∊':
                    result = '∍';
                    break;
                case '∋':
                    result = '∈';
                    break;
                case '∌':
                    result = '∉';
                    break;
                case '∍':
                    result = '∊';
                    break;
                // Some pairs span distant blocks, such as '∕' with '⧵' and '∟' with '⯾'. Their
                // reverse entries sit much lower in the table, so both must be edited together.
                case '∕':
                    result = '⧵';
                    break;
                case '∟':
                    result = '⯾';
                    break;
                case '∠':
                    result = '⦣';
                    break;
                case '∡':
                    result = '⦛';
                    break;
                case '∢':
                    result = '⦠';
                    break;
                case '∤':
                    result = '⫮';
                    break;
                case '∼':
                    result = '∽';
                    break;
                case '∽':
                    result = '∼';
                    break;
                // '≃' maps to '⋍'; the reverse entry sits further down, under '⋍'.
                case '≃':
                    result = '⋍';
                    break;
                case '≅':
                    result = '≌';
                    break;
                case '≌':
                    result = '≅';
                    break;
                case '≒':
                    result = '≓';
                    break;
                case '≓':
                    result = '≒';
                    break;
                case '≔':
                    result = '≕';
                    break;
                case '≕':
                    result = '≔';
                    break;
                // Relation signs swap direction: '≤' becomes '≥' and '≥' becomes '≤', and the
                // pairs that follow work the same way.
                case '≤':
                    result = '≥';
                    break;
                case '≥':
                    result = '≤';
                    break;
                case '≦':
                    result = '≧';
                    break;
                case '≧':
                    result = '≦';
                    break;
                case '≨':
                    result = '≩';
                    break;
                case '≩':
                    result = '≨';
                    break;
                case '≪':
                    result = '≫';
                    break;
                case '≫':
                    result = '≪';
                    break;
                case '≮':
                    result = '≯';
                    break;
                case '≯':
                    result = '≮';
                    break;
                case '≰':
                    result = '≱';
                    break;
                case '≱':
                    result = '≰';
                    break;
                case '≲':
                    result = '≳';
                    break;
                case '≳':
                    result = '≲';
                    break;
                case '≴':
                    result = '≵';
                    break;
                case '≵':
                    result = '≴';
                    break;
                case '≶':
                    result = '≷';
                    break;
                case '≷':
                    result = '≶';
                    break;
                case '≸':
                    result = '≹';
                    break;
                case '≹':
                    result = '≸';
                    break;
                case '≺':
                    result = '≻';
                    break;
                case '≻':
                    result = '≺';
                    break;
                case '≼':
                    result = '≽';
                    break;
                case '≽':
                    result = '≼';
                    break;
                case '≾':
                    result = '≿';
                    break;
                case '≿':
                    result = '≾';
                    break;
                case '⊀':
                    result = '⊁';
                    break;
                case '⊁':
                    result = '⊀';
                    break;
                // Subset and superset signs swap both ways, including the negated and strict forms
                // that follow.
                case '⊂':
                    result = '⊃';
                    break;
                case '⊃':
                    result = '⊂';
                    break;
                case '⊄':
                    result = '⊅';
                    break;
                case '⊅':
                    result = '⊄';
                    break;
                case '⊆':
                    result = '⊇';
                    break;
                case '⊇':
                    result = '⊆';
                    break;
                case '⊈':
                    result = '⊉';
                    break;
                case '⊉':
                    result = '⊈';
                    break;
                case '⊊':
                    result = '⊋';
                    break;
                case '⊋':
                    result = '⊊';
                    break;
                case '⊏':
                    result = '⊐';
                    break;
                case '⊐':
                    result = '⊏';
                    break;
                case '⊑':
                    result = '⊒';
                    break;
                case '⊒':
                    result = '⊑';
                    break;
                // '⊘' pairs with '⦸', whose reverse case appears in a later block of the table.
                case '⊘':
                    result = '⦸';
                    break;
                case '⊢':
                    result = '⊣';
                    break;
                case '⊣':
                    result = '⊢';
                    break;
                // '⊦', '⊨', '⊩' and '⊫' each pair with a sign from a later block ('⫞', '⫤', '⫣',
                // '⫥'), and those map back further down.
                case '⊦':
                    result = '⫞';
                    break;
                case '⊨':
                    result = '⫤';
                    break;
                case '⊩':
                    result = '⫣';
                    break;
                case '⊫':
                    result = '⫥';
                    break;
                case '⊰':
                    result = '⊱';
                    break;
                case '⊱':
                    result = '⊰';
                    break;
                case '⊲':
                    result = '⊳';
                    break;
                case '⊳':
                    result = '⊲';
                    break;
                case '⊴':
                    result = '⊵';
                    break;
                case '⊵':
                    result = '⊴';
                    break;
                case '⊶':
                    result = '⊷';
                    break;
                case '⊷':
                    result = '⊶';
                    break;
                // '⊸' and '⟜' form a cross-block pair; the reverse case is in the block that
                // starts with '⟃'.
                case '⊸':
                    result = '⟜';
                    break;
                case '⋉':
                    result = '⋊';
                    break;
                case '⋊':
                    result = '⋉';
                    break;
                case '⋋':
                    result = '⋌';
                    break;
                case '⋌':
                    result = '⋋';
                    break;
                case '⋍':
                    result = '≃';
                    break;
                case '⋐':
                    result = '⋑';
                    break;
                case '⋑':
                    result = '⋐';
                    break;
                case '⋖':
                    result = '⋗';
                    break;
                case '⋗':
                    result = '⋖';
                    break;
                case '⋘':
                    result = '⋙';
                    break;
                case '⋙':
                    result = '⋘';
                    break;
                case '⋚':
                    result = '⋛';
                    break;
                case '⋛':
                    result = '⋚';
                    break;
                case '⋜':
                    result = '⋝';
                    break;
                case '⋝':
                    result = '⋜';
                    break;
                case '⋞':
                    result = '⋟';
                    break;
                case '⋟':
                    result = '⋞';
                    break;
                case '⋠':
                    result = '⋡';
                    break;
                case '⋡':
                    result = '⋠';
                    break;
                case '⋢':
                    result = '⋣';
                    break;
                case '⋣':
                    result = '⋢';
                    break;
                case '⋤':
                    result = '⋥';
                    break;
                case '⋥':
                    result = '⋤';
                    break;
                case '⋦':
                    result = '⋧';
                    break;
                case '⋧':
                    result = '⋦';
                    break;
                case '⋨':
                    result = '⋩';
                    break;
                case '⋩':
                    result = '⋨';
                    break;
                case '⋪':
                    result = '⋫';
                    break;
                case '⋫':
                    result = '⋪';
                    break;
                case '⋬':
                    result = '⋭';
                    break;
                case '⋭':
                    result = '⋬';
                    break;
                case '⋰':
                    result = '⋱';
                    break;
                case '⋱':
                    result = '⋰';
                    break;
                // In this group the partners are not adjacent: '⋲' pairs with '⋺' and '⋶' with
                // '⋽'. Their reverse cases follow directly after this group.
                case '⋲':
                    result = '⋺';
                    break;
                case '⋳':
                    result = '⋻';
                    break;
                case '⋴':
                    result = '⋼';
                    break;
                case '⋶':
                    result = '⋽';
                    break;
                case '⋷':
                    result = '⋾';
                    break;
                case '⋺':
                    result = '⋲';
                    break;
                case '⋻':
                    result = '⋳';
                    break;
                case '⋼':
                    result = '⋴';
                    break;
                case '⋽':
                    result = '⋶';
                    break;
                case '⋾':
                    result = '⋷';
                    break;
                case '⌈':
                    result = '⌉';
                    break;
                case '⌉':
                    result = '⌈';
                    break;
                case '⌊':
                    result = '⌋';
                    break;
                case '⌋':
                    result = '⌊';
                    break;
                // This pair is also rated opener and closer by CreateMatch, so it is both matched
                // and mirrored.
                case '\u2329':
                    result = '\u232A';
                    break;
                case '\u232A':
                    result = '\u2329';
                    break;
                case '❨':
                    result = '❩';
                    break;
                case '❩':
                    result = '❨';
                    break;
                case '❪':
                    result = '❫';
                    break;
                case '❫':
                    result = '❪';
                    break;
                case '❬':
                    result = '❭';
                    break;
                case '❭':
                    result = '❬';
                    break;
                case '❮':
                    result = '❯';
                    break;
                case '❯':
                    result = '❮';
                    break;
                case '❰':
                    result = '❱';
                    break;
                case '❱':
                    result = '❰';
                    break;
                case '❲':
                    result = '❳';
                    break;
                case '❳':
                    result = '❲';
                    break;
                case '❴':
                    result = '❵';
                    break;
                case '❵':
                    result = '❴';
                    break;
                case '⟃':
                    result = '⟄';
                    break;
                case '⟄':
                    result = '⟃';
                    break;
                case '⟅':
                    result = '⟆';
                    break;
                case '⟆':
                    result = '⟅';
                    break;
                case '⟈':
                    result = '⟉';
                    break;
                case '⟉':
                    result = '⟈';
                    break;
                case '⟋':
                    result = '⟍';
                    break;
                case '⟍':
                    result = '⟋';
                    break;
                case '⟕':
                    result = '⟖';
                    break;
                case '⟖':
                    result = '⟕';
                    break;
                case '⟜':
                    result = '⊸';
                    break;
                case '⟝':
                    result = '⟞';
                    break;
                case '⟞':
                    result = '⟝';
                    break;
                case '⟢':
                    result = '⟣';
                    break;
                case '⟣':
                    result = '⟢';
                    break;
                case '⟤':
                    result = '⟥';
                    break;
                case '⟥':
                    result = '⟤';
                    break;
                case '⟦':
                    result = '⟧';
                    break;
                case '⟧':
                    result = '⟦';
                    break;
                case '⟨':
                    result = '⟩';
                    break;
                case '⟩':
                    result = '⟨';
                    break;
                case '⟪':
                    result = '⟫';
                    break;
                case '⟫':
                    result = '⟪';
                    break;
                case '⟬':
                    result = '⟭';
                    break;
                case '⟭':
                    result = '⟬';
                    break;
                case '⟮':
                    result = '⟯';
                    break;
                case '⟯':
                    result = '⟮';
                    break;
                case '⦃':
                    result = '⦄';
                    break;
                case '⦄':
                    result = '⦃';
                    break;
                case '⦅':
                    result = '⦆';
                    break;
                case '⦆':
                    result = '⦅';
                    break;
                case '⦇':
                    result = '⦈';
                    break;
                case '⦈':
                    result = '⦇';
                    break;
                case '⦉':
                    result = '⦊';
                    break;
                case '⦊':
                    result = '⦉';
                    break;
                case '⦋':
                    result = '⦌';
                    break;
                case '⦌':
                    result = '⦋';
                    break;
                // These are crossed pairs: '⦍' mirrors to '⦐' and '⦎' to '⦏', each with a matching
                // reverse case, so the partner is not the next code point.
                case '⦍':
                    result = '⦐';
                    break;
                case '⦎':
                    result = '⦏';
                    break;
                case '⦏':
                    result = '⦎';
                    break;
                case '⦐':
                    result = '⦍';
                    break;
                case '⦑':
                    result = '⦒';
                    break;
                case '⦒':
                    result = '⦑';
                    break;
                case '⦓':
                    result = '⦔';
                    break;
                case '⦔':
                    result = '⦓';
                    break;
                case '⦕':
                    result = '⦖';
                    break;
                case '⦖':
                    result = '⦕';
                    break;
                case '⦗':
                    result = '⦘';
                    break;
                case '⦘':
                    result = '⦗';
                    break;
                // These three are the reverse entries of the '∡', '∢' and '∠' cases near the top
                // of the table.
                case '⦛':
                    result = '∡';
                    break;
                case '⦠':
                    result = '∢';
                    break;
                case '⦣':
                    result = '∠';
                    break;
                case '⦤':
                    result = '⦥';
                    break;
                case '⦥':
                    result = '⦤';
                    break;
                case '⦨':
                    result = '⦩';
                    break;
                case '⦩':
                    result = '⦨';
                    break;
                case '⦪':
                    result = '⦫';
                    break;
                case '⦫':
                    result = '⦪';
                    break;
                case '⦬':
                    result = '⦭';
                    break;
                case '⦭':
                    result = '⦬';
                    break;
                case '⦮':
                    result = '⦯';
                    break;
                case '⦯':
                    result = '⦮';
                    break;
                // Reverse of the '⊘' entry earlier in the table.
                case '⦸':
                    result = '⊘';
                    break;
                case '⧀':
                    result = '⧁';
                    break;
                case '⧁':
                    result = '⧀';
                    break;
                case '⧄':
                    result = '⧅';
                    break;
                case '⧅':
                    result = '⧄';
                    break;
                case '⧏':
                    result = '⧐';
                    break;
                case '⧐':
                    result = '⧏';
                    break;
                case '⧑':
                    result = '⧒';
                    break;
                case '⧒':
                    result = '⧑';
                    break;
                case '⧔':
                    result = '⧕';
                    break;
                case '⧕':
                    result = '⧔';
                    break;
                case '⧘':
                    result = '⧙';
                    break;
                case '⧙':
                    result = '⧘';
                    break;
                case '⧚':
                    result = '⧛';
                    break;
                case '⧛':
                    result = '⧚';
                    break;
                case '⧨':
                    result = '⧩';
                    break;
                case '⧩':
                    result = '⧨';
                    break;
                // Reverse of the '∕' entry near the top of the table.
                case '⧵':
                    result = '∕';
                    break;
                case '⧸':
                    result = '⧹';
                    break;
                case '⧹':
                    result = '⧸';
                    break;
                case '⧼':
                    result = '⧽';
                    break;
                case '⧽':
                    result = '⧼';
                    break;
                case '⨫':
                    result = '⨬';
                    break;
                case '⨬':
                    result = '⨫';
                    break;
                case '⨭':
                    result = '⨮';
                    break;
                case '⨮':
                    result = '⨭';
                    break;
                case '⨴':
                    result = '⨵';
                    break;
                case '⨵':
                    result = '⨴';
                    break;
                case '⨼':
                    result = '⨽';
                    break;
                case '⨽':
                    result = '⨼';
                    break;
                case '⩤':
                    result = '⩥';
                    break;
                case '⩥':
                    result = '⩤';
                    break;
                case '⩹':
                    result = '⩺';
                    break;
                case '⩺':
                    result = '⩹';
                    break;
                case '⩻':
                    result = '⩼';
                    break;
                case '⩼':
                    result = '⩻';
                    break;
                case '⩽':
                    result = '⩾';
                    break;
                case '⩾':
                    result = '⩽';
                    break;
                case '⩿':
                    result = '⪀';
                    break;
                case '⪀':
                    result = '⩿';
                    break;
                case '⪁':
                    result = '⪂';
                    break;
                case '⪂':
                    result = '⪁';
                    break;
                case '⪃':
                    result = '⪄';
                    break;
                case '⪄':
                    result = '⪃';
                    break;
                case '⪅':
                    result = '⪆';
                    break;
                case '⪆':
                    result = '⪅';
                    break;
                case '⪇':
                    result = '⪈';
                    break;
                case '⪈':
                    result = '⪇';
                    break;
                case '⪉':
                    result = '⪊';
                    break;
                case '⪊':
                    result = '⪉';
                    break;
                case '⪋':
                    result = '⪌';
                    break;
                case '⪌':
                    result = '⪋';
                    break;
                case '⪍':
                    result = '⪎';
                    break;
                case '⪎':
                    result = '⪍';
                    break;
                case '⪏':
                    result = '⪐';
                    break;
                case '⪐':
                    result = '⪏';
                    break;
                case '⪑':
                    result = '⪒';
                    break;
                case '⪒':
                    result = '⪑';
                    break;
                case '⪓':
                    result = '⪔';
                    break;
                case '⪔':
                    result = '⪓';
                    break;
                case '⪕':
                    result = '⪖';
                    break;
                case '⪖':
                    result = '⪕';
                    break;
                case '⪗':
                    result = '⪘';
                    break;
                case '⪘':
                    result = '⪗';
                    break;
                case '⪙':
                    result = '⪚';
                    break;
                case '⪚':
                    result = '⪙';
                    break;
                case '⪛':
                    result = '⪜';
                    break;
                case '⪜':
                    result = '⪛';
                    break;
                case '⪝':
                    result = '⪞';
                    break;
                case '⪞':
                    result = '⪝';
                    break;
                case '⪟':
                    result = '⪠';
                    break;
                case '⪠':
                    result = '⪟';
                    break;
                case '⪡':
                    result = '⪢';
                    break;
                case '⪢':
                    result = '⪡';
                    break;
                case '⪦':
                    result = '⪧';
                    break;
                case '⪧':
                    result = '⪦';
                    break;
                case '⪨':
                    result = '⪩';
                    break;
                case '⪩':
                    result = '⪨';
                    break;
                case '⪪':
                    result = '⪫';
                    break;
                case '⪫':
                    result = '⪪';
                    break;
                case '⪬':
                    result = '⪭';
                    break;
                case '⪭':
                    result = '⪬';
                    break;
                case '⪯':
                    result = '⪰';
                    break;
                case '⪰':
                    result = '⪯';
                    break;
                case '⪱':
                    result = '⪲';
                    break;
                case '⪲':
                    result = '⪱';
                    break;
                case '⪳':
                    result = '⪴';
                    break;
                case '⪴':
                    result = '⪳';
                    break;
                case '⪵':
                    result = '⪶';
                    break;
                case '⪶':
                    result = '⪵';
                    break;
                case '⪷':
                    result = '⪸';
                    break;
                case '⪸':
                    result = '⪷';
                    break;
                case '⪹':
                    result = '⪺';
                    break;
                case '⪺':
                    result = '⪹';
                    break;
                case '⪻':
                    result = '⪼';
                    break;
                case '⪼':
                    result = '⪻';
                    break;
                case '⪽':
                    result = '⪾';
                    break;
                case '⪾':
                    result = '⪽';
                    break;
                case '⪿':
                    result = '⫀';
                    break;
                case '⫀':
                    result = '⪿';
                    break;
                case '⫁':
                    result = '⫂';
                    break;
                case '⫂':
                    result = '⫁';
                    break;
                case '⫃':
                    result = '⫄';
                    break;
                case '⫄':
                    result = '⫃';
                    break;
                case '⫅':
                    result = '⫆';
                    break;
                case '⫆':
                    result = '⫅';
                    break;
                case '⫇':
                    result = '⫈';
                    break;
                case '⫈':
                    result = '⫇';
                    break;
                case '⫉':
                    result = '⫊';
                    break;
                case '⫊':
                    result = '⫉';
                    break;
                case '⫋':
                    result = '⫌';
                    break;
                case '⫌':
                    result = '⫋';
                    break;
                case '⫍':
                    result = '⫎';
                    break;
                case '⫎':
                    result = '⫍';
                    break;
                case '⫏':
                    result = '⫐';
                    break;
                case '⫐':
                    result = '⫏';
                    break;
                case '⫑':
                    result = '⫒';
                    break;
                case '⫒':
                    result = '⫑';
                    break;
                case '⫓':
                    result = '⫔';
                    break;
                case '⫔':
                    result = '⫓';
                    break;
                case '⫕':
                    result = '⫖';
                    break;
                case '⫖':
                    result = '⫕';
                    break;
                // Reverse entries for '⊦', '⊩', '⊨' and '⊫' from the earlier block.
                case '⫞':
                    result = '⊦';
                    break;
                case '⫣':
                    result = '⊩';
                    break;
                case '⫤':
                    result = '⊨';
                    break;
                case '⫥':
                    result = '⊫';
                    break;
                case '⫬':
                    result = '⫭';
                    break;
                case '⫭':
                    result = '⫬';
                    break;
                // Reverse of the '∤' entry, which maps to '⫮'.
                case '⫮':
                    result = '∤';
                    break;
                case '⫷':
                    result = '⫸';
                    break;
                case '⫸':
                    result = '⫷';
                    break;
                case '⫹':
                    result = '⫺';
                    break;
                case '⫺':
                    result = '⫹';
                    break;
                // Reverse of the '∟' entry near the top of the table.
                case '⯾':
                    result = '∟';
                    break;
                case '⸂':
                    result = '⸃';
                    break;
                case '⸃':
                    result = '⸂';
                    break;
                case '⸄':
                    result = '⸅';
                    break;
                case '⸅':
                    result = '⸄';
                    break;
                case '⸉':
                    result = '⸊';
                    break;
                case '⸊':
                    result = '⸉';
                    break;
                case '⸌':
                    result = '⸍';
                    break;
                case '⸍':
                    result = '⸌';
                    break;
                case '⸜':
                    result = '⸝';
                    break;
                case '⸝':
                    result = '⸜';
                    break;
                case '⸠':
                    result = '⸡';
                    break;
                case '⸡':
                    result = '⸠';
                    break;
                case '⸢':
                    result = '⸣';
                    break;
                case '⸣':
                    result = '⸢';
                    break;
                case '⸤':
                    result = '⸥';
                    break;
                case '⸥':
                    result = '⸤';
                    break;
                case '⸦':
                    result = '⸧';
                    break;
                case '⸧':
                    result = '⸦';
                    break;
                case '⸨':
                    result = '⸩';
                    break;
                case '⸩':
                    result = '⸨';
                    break;
                case '\u3008':
                    result = '\u3009';
                    break;
                case '\u3009':
                    result = '\u3008';
                    break;
                case '《':
                    result = '》';
                    break;
                case '》':
                    result = '《';
                    break;
                case '「':
                    result = '」';
                    break;
                case '」':
                    result = '「';
                    break;
                case '『':
                    result = '』';
                    break;
                case '』':
                    result = '『';
                    break;
                case '【':
                    result = '】';
                    break;
                case '】':
                    result = '【';
                    break;
                case '〔':
                    result = '〕';
                    break;
                case '〕':
                    result = '〔';
                    break;
                case '〖':
                    result = '〗';
                    break;
                case '〗':
                    result = '〖';
                    break;
                case '〘':
                    result = '〙';
                    break;
                case '〙':
                    result = '〘';
                    break;
                case '〚':
                    result = '〛';
                    break;
                case '〛':
                    result = '〚';
                    break;
                case '﹙':
                    result = '﹚';
                    break;
                case '﹚':
                    result = '﹙';
                    break;
                case '﹛':
                    result = '﹜';
                    break;
                case '﹜':
                    result = '﹛';
                    break;
                case '﹝':
                    result = '﹞';
                    break;
                case '﹞':
                    result = '﹝';
                    break;
                case '﹤':
                    result = '﹥';
                    break;
                case '﹥':
                    result = '﹤';
                    break;
                // The fullwidth forms are listed separately from their ASCII look-alikes.
                // Mirroring never changes width: '（' only becomes '）'.
                case '（':
                    result = '）';
                    break;
                case '）':
                    result = '（';
                    break;
                case '＜':
                    result = '＞';
                    break;
                case '＞':
                    result = '＜';
                    break;
                case '［':
                    result = '］';
                    break;
                case '］':
                    result = '［';
                    break;
                case '｛':
                    result = '｝';
                    break;
                case '｝':
                    result = '｛';
                    break;
                case '｟':
                    result = '｠';
                    break;
                case '｠':
                    result = '｟';
                    break;
                case '｢':
                    result = '｣';
                    break;
                case '｣':
                    result = '｢';
                    break;
                // Any character without an entry, including letters, digits and '\0', comes back
                // unchanged.
                default:
                    result = Parent;
                    break;
            }
            return result;
        }
    }
 }
