// ReSharper disable InconsistentNaming


#nullable disable


namespace FlexCel.Core
{
    /// <summary>
    /// Holds static Unicode bracket tables that are used two ways. EnterWriteLock classifies each
    /// character of a string as opener, closer or neither and gives it a value that an opener
    /// shares with its closer. IAmSomeMethod swaps a character for its mirror-image glyph. The
    /// class has only constants and stateless methods, so calls share no mutable state and need no
    /// particular order.
    /// </summary>
    internal static class BsonHelper
    {
        /// <summary>
        /// Codes stored per character in the type array handed to WriteConcern. Anything outside
        /// GetBracketType's two lists gets BracketNone.
        /// </summary>
        private const sbyte BracketNone = 0;
        private const sbyte BracketOpen = 1;
        private const sbyte BracketClose = 2;

        /// <summary>
        /// Builds two arrays parallel to text, with one entry per UTF-16 unit. An opener is stored
        /// with the canonical value of its closer, so a matching pair ends up with equal values.
        /// For "(a)" the types are [1,0,2] and the values are [41,97,41], since ')' is 41 and 'a'
        /// is 97. A null text fails at text.Length, and an empty string yields two empty arrays.
        /// </summary>
        public static WriteConcern EnterWriteLock(string text) 
        {
            // Both arrays are sized to text.Length and indexed by the same i, so slot i in each
            // describes text[i].
            sbyte[] bracketTypes = new sbyte[text.Length];
            int[] bracketValues = new int[text.Length];
            // The checked increment would throw OverflowException on overflow, which cannot happen
            // while i stays below text.Length.
            for (int i = 0; i < text.Length; i = checked(i + 1))
            {
                // Classification is per char, so each half of a surrogate pair falls to
                // BracketNone. Only characters in the Basic Multilingual Plane can be brackets
                // here.
                sbyte bracketType = GetBracketType(text[i]);
                bracketTypes[i] = bracketType;
                // Only openers go through GetClosingBracket, which reaches its error path for any
                // opener it lacks. Every character that GetBracketType marks BracketOpen therefore
                // needs a case there too.
                if (bracketType == BracketOpen)
                {
                    bracketValues[i] = GetCanonicalValue(GetClosingBracket(text[i]));
                }
                else
                {
                    // Closers and plain characters keep their own canonical value. For anything
                    // but the two CJK angle brackets this is the char's code point, e.g. ']' gives
                    // 93.
                    bracketValues[i] = GetCanonicalValue(text[i]);
                }
            }
            // Returns the type and value arrays together in one WriteConcern, each with
            // text.Length entries.
            return new WriteConcern(bracketTypes, bracketValues);
        }

        private static int GetCanonicalValue(char ch)
        {
            switch (ch)
            {
                case '〈': return 9001;
                case '〉': return 9002;
                // Every other char is returned as its code point through the implicit char-to-int
                // conversion.
                default: return ch;
            }
        }

        /// <summary>
        /// Maps an opening bracket to its closing partner. EnterWriteLock calls it only for chars
        /// that GetBracketType marks BracketOpen, so its cases must cover that opener list.
        /// </summary>
        private static char GetClosingBracket(char opener)
        {
            switch (opener)
            {
                // Plain ASCII pairs come first. The rest of the switch follows Unicode block
                // order, and each case returns the closer for its opener.
                case '(': return ')'; // U+0029 RIGHT PARENTHESIS
                case '[': return ']'; // U+005D RIGHT SQUARE BRACKET
                case '{': return '}'; // U+007D RIGHT CURLY BRACKET

                // General punctuation area

                case '༺': return '༻'; // U+0F3B TIBETAN MARK GUG RTAGS GYON
                case '༼': return '༽'; // U+0F3D TIBETAN MARK ANG KHANG GYON
                case '᚛': return '᚜'; // U+169C OGHAM REVERSED FEATHER MARK
                case '⁅': return '⁆'; // U+2046 RIGHT SQUARE BRACKET WITH QUILL
                case '⁽': return '⁾'; // U+207E SUPERSCRIPT RIGHT PARENTHESIS
                case '₍': return '₎'; // U+208E SUBSCRIPT RIGHT PARENTHESIS
                // Ceiling and floor signs count as brackets here, so ⌈x⌉ is matched like a
                // parenthesised group.
                case '⌈': return '⌉'; // U+2309 RIGHT CEILING
                case '⌊': return '⌋'; // U+230B RIGHT FLOOR
                // U+2329 pairs with U+232A. GetCanonicalValue leaves both as their code points,
                // which are the same 9001 and 9002 it assigns to the CJK angle brackets.
                case '\u2329': return '\u232A'; // U+232A RIGHT-POINTING ANGLE BRACKET

                // Dingbats area

                case '❨': return '❩'; // U+2769 MEDIUM RIGHT PARENTHESIS ORNAMENT
                case '❪': return '❫'; // U+276B MEDIUM FLATTENED RIGHT PARENTHESIS ORNAMENT
                case '❬': return '❭'; // U+276D MEDIUM RIGHT-POINTING ANGLE BRACKET ORNAMENT
                case '❮': return '❯'; // U+276F HEAVY RIGHT-POINTING ANGLE QUOTATION MARK ORNAMENT
                case '❰': return '❱'; // U+2771 HEAVY RIGHT-POINTING ANGLE BRACKET ORNAMENT
                case '❲': return '❳'; // U+2773 LIGHT RIGHT TORTOISE SHELL BRACKET ORNAMENT
                case '❴': return '❵'; // U+2775 MEDIUM RIGHT CURLY BRACKET ORNAMENT

                // Mathematical Symbols area

                case '⟅': return '⟆'; // U+27C6 RIGHT S-SHAPED BAG DELIMITER
                // Mathematical white, angle, tortoise-shell and flattened brackets each close with
                // the character right after them.
                case '⟦': return '⟧'; // U+27E7 MATHEMATICAL RIGHT WHITE SQUARE BRACKET
                case '⟨': return '⟩'; // U+27E9 MATHEMATICAL RIGHT ANGLE BRACKET
                case '⟪': return '⟫'; // U+27EB MATHEMATICAL RIGHT DOUBLE ANGLE BRACKET
                case '⟬': return '⟭'; // U+27ED MATHEMATICAL RIGHT WHITE TORTOISE SHELL BRACKET
                case '⟮': return '⟯'; // U+27EF MATHEMATICAL RIGHT FLATTENED PARENTHESIS
                case '⦃': return '⦄'; // U+2984 RIGHT WHITE CURLY BRACKET
                case '⦅': return '⦆'; // U+2986 RIGHT WHITE PARENTHESIS
                case '⦇': return '⦈'; // U+2988 Z NOTATION RIGHT IMAGE BRACKET
                case '⦉': return '⦊'; // U+298A Z NOTATION RIGHT BINDING BRACKET
                case '⦋': return '⦌'; // U+298C RIGHT SQUARE BRACKET WITH UNDERBAR
                // This pair and the next are crossed: '⦍' closes with '⦐' and '⦏' with '⦎', not
                // with the neighbouring character. The mirror table in IAmSomeMethod uses the same
                // pairing.
                case '⦍': return '⦐'; // U+298E RIGHT SQUARE BRACKET WITH TICK IN TOP CORNER
                case '⦏': return '⦎'; // U+2990 RIGHT SQUARE BRACKET WITH TICK IN BOTTOM CORNER
                case '⦑': return '⦒'; // U+2992 RIGHT ANGLE BRACKET WITH DOT
                case '⦓': return '⦔'; // U+2994 RIGHT ARC GREATER-THAN BRACKET
                case '⦕': return '⦖'; // U+2996 DOUBLE RIGHT ARC LESS-THAN BRACKET
                case '⦗': return '⦘'; // U+2998 RIGHT BLACK TORTOISE SHELL BRACKET
                case '⧘': return '⧙'; // U+29D9 RIGHT WIGGLY FENCE
                case '⧚': return '⧛'; // U+29DB RIGHT DOUBLE WIGGLY FENCE
                case '⧼': return '⧽'; // U+29FD RIGHT-POINTING CURVED ANGLE BRACKET

                // Supplemental Punctuation area

                case '⸢': return '⸣'; // U+2E23 BOTTOM RIGHT HALF BRACKET
                case '⸤': return '⸥'; // U+2E25 BOTTOM RIGHT SIDEWAYS U BRACKET
                case '⸦': return '⸧'; // U+2E27 BOTTOM RIGHT DOTTED SIDEWAYS U BRACKET
                case '⸨': return '⸩'; // U+2E29 RIGHT DOUBLE PARENTHESIS

                // CJK Symbols and Punctuation area

                case '〈': return '〉'; // U+3009 RIGHT ANGLE BRACKET
                case '《': return '》'; // U+300B RIGHT DOUBLE ANGLE BRACKET
                case '「': return '」'; // U+300D RIGHT CORNER BRACKET
                case '『': return '』'; // U+300F RIGHT WHITE CORNER BRACKET
                case '【': return '】'; // U+3011 RIGHT BLACK LENTICULAR BRACKET
                case '〔': return '〕'; // U+3015 RIGHT TORTOISE SHELL BRACKET
                case '〖': return '〗'; // U+3017 RIGHT WHITE LENTICULAR BRACKET
                case '〘': return '〙'; // U+3019 RIGHT WHITE TORTOISE SHELL BRACKET
                case '〚': return '〛'; // U+301B RIGHT WHITE SQUARE BRACKET

                // Small Form Variants area

                case '﹙': return '﹚'; // U+FE5A SMALL RIGHT PARENTHESIS
                case '﹛': return '﹜'; // U+FE5C SMALL RIGHT CURLY BRACKET
                case '﹝': return '﹞'; // U+FE5E SMALL RIGHT TORTOISE SHELL BRACKET

                // Halfwidth and Fullwidth Forms area

                case '（': return '）'; // U+FF09 FULLWIDTH RIGHT PARENTHESIS
                case '［': return '］'; // U+FF3D FULLWIDTH RIGHT SQUARE BRACKET
                case '｛': return '｝'; // U+FF5D FULLWIDTH RIGHT CURLY BRACKET
                case '｟': return '｠'; // U+FF60 FULLWIDTH RIGHT WHITE PARENTHESIS
                case '｢': return '｣'; // U+FF63 HALFWIDTH RIGHT CORNER BRACKET
            }

            // Reached only for a char outside the table above. An unlisted opener is an internal
            // inconsistency and is reported as FlxErr.ErrInternal.
            FlxMessages.ThrowException(FlxErr.ErrInternal);

            // The '\0' return satisfies the signature and is reached only if ThrowException comes
            // back.
            return '\0'; // couldn't find a match
        }

        /// <summary>
        /// Classifies a char as BracketOpen, BracketClose or BracketNone by exact match. No culture
        /// or normalization is applied, so a look-alike such as '&lt;' or '«' is BracketNone.
        /// </summary>
        private static sbyte GetBracketType(char ch) 
        {
            switch (ch)
            {
                // Origin: BidiBrackets, 1
                case '(':
                case '[':
                case '{': // Ps
                case '༺':
                case '༼': // Ps
                case '᚛': // Ps
                case '⁅': // Ps
                case '⁽': // Ps
                case '₍': // Ps
                case '⌈':
                case '⌊': // Ps
                case '\u2329': // Ps
                case '❨':
                case '❪':
                case '❬':
                case '❮':
                case '❰': // Ps
                case '❲':
                case '❴': // Ps
                case '⟅': // Ps
                case '⟦':
                case '⟨':
                case '⟪':
                case '⟬':
                case '⟮': // Ps
                case '⦃':
                case '⦅':
                case '⦇':
                case '⦉':
                case '⦋':
                case '⦍':
                case '⦏':
                case '⦑':
                case '⦓':
                case '⦕':
                case '⦗': // Ps
                case '⧘':
                case '⧚':
                case '⧼': // Ps
                case '⸢':
                case '⸤':
                case '⸦':
                case '⸨': // Ps
                case '〈':
                case '《':
                case '「':
                case '『':
                case '【':
                case '〔':
                case '〖':
                case '〘':
                case '〚': // Ps
                case '﹙':
                case '﹛':
                case '﹝': // Ps
                case '（':
                case '［':
                case '｛':
                case '｟':
                // This is the shared return for the whole opener group above. Adding an opener
                // here without a matching case in GetClosingBracket sends EnterWriteLock to the
                // error path.
                case '｢': return BracketOpen; // Ps
                // Origin: BidiBrackets, 2
                case ')':
                case ']':
                case '}': // Pe
                case '༻':
                case '༽': // Pe
                case '᚜': // Pe
                case '⁆': // Pe
                case '⁾': // Pe
                case '₎': // Pe
                case '⌉':
                case '⌋': // Pe
                case '\u232A': // Pe
                case '❩':
                case '❫':
                case '❭':
                case '❯':
                case '❱': // Pe
                case '❳':
                case '❵': // Pe
                case '⟆': // Pe
                case '⟧':
                case '⟩':
                case '⟫':
                case '⟭':
                case '⟯': // Pe
                case '⦄':
                case '⦆':
                case '⦈':
                case '⦊':
                case '⦌':
                case '⦎':
                case '⦐':
                case '⦒':
                case '⦔':
                case '⦖':
                case '⦘': // Pe
                case '⧙':
                case '⧛':
                case '⧽': // Pe
                case '⸣':
                case '⸥':
                case '⸧':
                case '⸩': // Pe
                case '〉':
                case '》':
                case '」':
                case '』':
                case '】':
                case '〕':
                case '〗':
                case '〙':
                case '〛': // Pe
                case '﹚':
                case '﹜':
                case '﹞': // Pe
                case '）':
                case '］':
                case '｝':
                case '｠':
                // Closers need no lookup in EnterWriteLock. They are stored with their own
                // canonical value, which equals the value recorded for their opener.
                case '｣': return BracketClose; // Pe
            }
            // Any other char is treated as plain text, including surrogate halves and symbols that
            // are only mirrored, such as '∈'.
            return BracketNone;
        }

        /// <summary>
        /// Returns the mirror-image glyph of ch when mirrored is true, and ch unchanged otherwise.
        /// Unlike the bracket tables, it also covers angle quotes, comparison and set-relation
        /// operators. For example, '(' gives ')', '≤' gives '≥', '⊂' gives '⊃', and a letter such
        /// as 'a' comes back as 'a'.
        /// </summary>
        public static char IAmSomeMethod(char ch, bool mirrored)
        {
            // With mirrored false the switch is skipped entirely, so the flag alone decides
            // whether any mapping happens.
            if (!mirrored)
            {
                return ch;
            }

            // Cases are written as reverse pairs, so mirroring '[' gives ']' and mirroring ']'
            // gives '[' back. Applying the method twice to such a char returns the original.
            switch (ch)
            {
                #region Auto generated code
                case '(':   return ')';
                case ')':   return '(';
                case '<':   return '>';
                case '>':   return '<';
                case '[': return ']';
                case ']': return '[';
                case '{':   return '}';
                case '}':   return '{';
                // '«' and '»' are mirrored here but are not brackets for EnterWriteLock, so they
                // take part in mirroring without being paired.
                case '«':   return '»';
                case '»':   return '«';
                case '༺':   return '༻';
                case '༻':   return '༺';
                case '༼':   return '༽';
                case '༽':   return '༼';
                case '᚛':   return '᚜';
                case '᚜':   return '᚛';
                case '‹':   return '›';
                case '›':   return '‹';
                case '⁅':   return '⁆';
                case '⁆':   return '⁅';
                case '⁽':   return '⁾';
                case '⁾':   return '⁽';
                case '₍':   return '₎';
                case '₎':   return '₍';
                // Set-membership symbols swap with their reversed forms, e.g. '∈' with '∋' and '∉'
                // with '∌'.
                case '∈':   return '∋';
                case '∉':   return '∌';
                case '∊':   return '∍';
                case '∋':   return '∈';
                case '∌':   return '∉';
                case '∍':   return '∊';
                case '∕':   return '⧵';
                // Some partners lie in other blocks: '∟' mirrors to '⯾' and '∠' to '⦣', each with
                // a reverse case further down the table.
                case '∟':   return '⯾';
                case '∠':   return '⦣';
                case '∡':   return '⦛';
                case '∢':   return '⦠';
                case '∤':   return '⫮';
                case '∼':   return '∽';
                case '∽':   return '∼';
                case '≃':   return '⋍';
                case '≅':   return '≌';
                case '≌':   return '≅';
                case '≒':   return '≓';
                case '≓':   return '≒';
                case '≔':   return '≕';
                case '≕':   return '≔';
                case '≤':   return '≥';
                case '≥':   return '≤';
                case '≦':   return '≧';
                case '≧':   return '≦';
                case '≨':   return '≩';
                case '≩':   return '≨';
                case '≪':   return '≫';
                case '≫':   return '≪';
                case '≮':   return '≯';
                case '≯':   return '≮';
                case '≰':   return '≱';
                case '≱':   return '≰';
                case '≲':   return '≳';
                case '≳':   return '≲';
                case '≴':   return '≵';
                case '≵':   return '≴';
                case '≶':   return '≷';
                case '≷':   return '≶';
                case '≸':   return '≹';
                case '≹':   return '≸';
                case '≺':   return '≻';
                case '≻':   return '≺';
                case '≼':   return '≽';
                case '≽':   return '≼';
                case '≾':   return '≿';
                case '≿':   return '≾';
                case '⊀':   return '⊁';
                case '⊁':   return '⊀';
                case '⊂':   return '⊃';
                case '⊃':   return '⊂';
                case '⊄':   return '⊅';
                case '⊅':   return '⊄';
                case '⊆':   return '⊇';
                case '⊇':   return '⊆';
                case '⊈':   return '⊉';
                case '⊉':   return '⊈';
                case '⊊':   return '⊋';
                case '⊋':   return '⊊';
                case '⊏':   return '⊐';
                case '⊐':   return '⊏';
                case '⊑':   return '⊒';
                case '⊒':   return '⊑';
                case '⊘':   return '⦸';
                case '⊢':   return '⊣';
                case '⊣':   return '⊢';
                case '⊦':   return '⫞';
                case '⊨':   return '⫤';
                case '⊩':   return '⫣';
                case '⊫':   return '⫥';
                case '⊰':   return '⊱';
                case '⊱':   return '⊰';
                case '⊲':   return '⊳';
                case '⊳':   return '⊲';
                case '⊴':   return '⊵';
                case '⊵':   return '⊴';
                case '⊶':   return '⊷';
                case '⊷':   return '⊶';
                // '⊸' pairs with '⟜', whose reverse case sits further down among the mathematical
                // brackets.
                case '⊸':   return '⟜';
                case '⋉':   return '⋊';
                case '⋊':   return '⋉';
                case '⋋':   return '⋌';
                case '⋌':   return '⋋';
                case '⋍':   return '≃';
                case '⋐':   return '⋑';
                case '⋑':   return '⋐';
                case '⋖':   return '⋗';
                case '⋗':   return '⋖';
                case '⋘':   return '⋙';
                case '⋙':   return '⋘';
                case '⋚':   return '⋛';
                case '⋛':   return '⋚';
                case '⋜':   return '⋝';
                case '⋝':   return '⋜';
                case '⋞':   return '⋟';
                case '⋟':   return '⋞';
                case '⋠':   return '⋡';
                case '⋡':   return '⋠';
                case '⋢':   return '⋣';
                case '⋣':   return '⋢';
                case '⋤':   return '⋥';
                case '⋥':   return '⋤';
                case '⋦':   return '⋧';
                case '⋧':   return '⋦';
                case '⋨':   return '⋩';
                case '⋩':   return '⋨';
                case '⋪':   return '⋫';
                case '⋫':   return '⋪';
                case '⋬':   return '⋭';
                case '⋭':   return '⋬';
                case '⋰':   return '⋱';
                case '⋱':   return '⋰';
                case '⋲':   return '⋺';
                case '⋳':   return '⋻';
                case '⋴':   return '⋼';
                case '⋶':   return '⋽';
                case '⋷':   return '⋾';
                case '⋺':   return '⋲';
                case '⋻':   return '⋳';
                case '⋼':   return '⋴';
                case '⋽':   return '⋶';
                case '⋾':   return '⋷';
                case '⌈':   return '⌉';
                case '⌉':   return '⌈';
                case '⌊':   return '⌋';
                case '⌋':   return '⌊';
                // U+2329 and U+232A are written as escapes. They mirror to each other and are
                // separate from the CJK angle brackets mirrored near the end.
                case '\u2329':   return '\u232A';
                case '\u232A':   return '\u2329';
                case '❨':   return '❩';
                case '❩':   return '❨';
                case '❪':   return '❫';
                case '❫':   return '❪';
                case '❬':   return '❭';
                case '❭':   return '❬';
                case '❮':   return '❯';
                case '❯':   return '❮';
                case '❰':   return '❱';
                case '❱':   return '❰';
                case '❲':   return '❳';
                case '❳':   return '❲';
                case '❴':   return '❵';
                case '❵':   return '❴';
                case '⟃':   return '⟄';
                case '⟄':   return '⟃';
                case '⟅':   return '⟆';
                case '⟆':   return '⟅';
                case '⟈':   return '⟉';
                case '⟉':   return '⟈';
                case '⟋':   return '⟍';
                case '⟍':   return '⟋';
                case '⟕':   return '⟖';
                case '⟖':   return '⟕';
                case '⟜':   return '⊸';
                case '⟝':   return '⟞';
                case '⟞':   return '⟝';
                case '⟢':   return '⟣';
                case '⟣':   return '⟢';
                case '⟤':   return '⟥';
                case '⟥':   return '⟤';
                case '⟦':   return '⟧';
                case '⟧':   return '⟦';
                case '⟨':   return '⟩';
                case '⟩':   return '⟨';
                case '⟪':   return '⟫';
                case '⟫':   return '⟪';
                case '⟬':   return '⟭';
                case '⟭':   return '⟬';
                case '⟮':   return '⟯';
                case '⟯':   return '⟮';
                case '⦃':   return '⦄';
                case '⦄':   return '⦃';
                case '⦅':   return '⦆';
                case '⦆':   return '⦅';
                case '⦇':   return '⦈';
                case '⦈':   return '⦇';
                case '⦉':   return '⦊';
                case '⦊':   return '⦉';
                case '⦋':   return '⦌';
                case '⦌':   return '⦋';
                // Crossed pairs: '⦍' mirrors to '⦐' and '⦎' to '⦏', the same pairing that
                // GetClosingBracket uses.
                case '⦍':   return '⦐';
                case '⦎':   return '⦏';
                case '⦏':   return '⦎';
                case '⦐':   return '⦍';
                case '⦑':   return '⦒';
                case '⦒':   return '⦑';
                case '⦓':   return '⦔';
                case '⦔':   return '⦓';
                case '⦕':   return '⦖';
                case '⦖':   return '⦕';
                case '⦗':   return '⦘';
                case '⦘':   return '⦗';
                case '⦛':   return '∡';
                case '⦠':   return '∢';
                case '⦣':   return '∠';
                case '⦤':   return '⦥';
                case '⦥':   return '⦤';
                case '⦨':   return '⦩';
                case '⦩':   return '⦨';
                case '⦪':   return '⦫';
                case '⦫':   return '⦪';
                case '⦬':   return '⦭';
                case '⦭':   return '⦬';
                case '⦮':   return '⦯';
                case '⦯':   return '⦮';
                case '⦸':   return '⊘';
                case '⧀':   return '⧁';
                case '⧁':   return '⧀';
                case '⧄':   return '⧅';
                case '⧅':   return '⧄';
                case '⧏':   return '⧐';
                case '⧐':   return '⧏';
                case '⧑':   return '⧒';
                case '⧒':   return '⧑';
                case '⧔':   return '⧕';
                case '⧕':   return '⧔';
                case '⧘':   return '⧙';
                case '⧙':   return '⧘';
                case '⧚':   return '⧛';
                case '⧛':   return '⧚';
                case '⧨':   return '⧩';
                case '⧩':   return '⧨';
                case '⧵':   return '∕';
                case '⧸':   return '⧹';
                case '⧹':   return '⧸';
                case '⧼':   return '⧽';
                case '⧽':   return '⧼';
                case '⨫':   return '⨬';
                case '⨬':   return '⨫';
                case '⨭':   return '⨮';
                case '⨮':   return '⨭';
                case '⨴':   return '⨵';
                case '⨵':   return '⨴';
                case '⨼':   return '⨽';
                case '⨽':   return '⨼';
                case '⩤':   return '⩥';
                case '⩥':   return '⩤';
                case '⩹':   return '⩺';
                case '⩺':   return '⩹';
                case '⩻':   return '⩼';
                case '⩼':   return '⩻';
                case '⩽':   return '⩾';
                case '⩾':   return '⩽';
                case '⩿':   return '⪀';
                case '⪀':   return '⩿';
                case '⪁':   return '⪂';
                case '⪂':   return '⪁';
                case '⪃':   return '⪄';
                case '⪄':   return '⪃';
                case '⪅':   return '⪆';
                case '⪆':   return '⪅';
                case '⪇':   return '⪈';
                case '⪈':   return '⪇';
                case '⪉':   return '⪊';
                case '⪊':   return '⪉';
                case '⪋':   return '⪌';
                case '⪌':   return '⪋';
                case '⪍':   return '⪎';
                case '⪎':   return '⪍';
                case '⪏':   return '⪐';
                case '⪐':   return '⪏';
                case '⪑':   return '⪒';
                case '⪒':   return '⪑';
                case '⪓':   return '⪔';
                case '⪔':   return '⪓';
                case '⪕':   return '⪖';
                case '⪖':   return '⪕';
                case '⪗':   return '⪘';
                case '⪘':   return '⪗';
                case '⪙':   return '⪚';
                case '⪚':   return '⪙';
                case '⪛':   return '⪜';
                case '⪜':   return '⪛';
                case '⪝':   return '⪞';
                case '⪞':   return '⪝';
                case '⪟':   return '⪠';
                case '⪠':   return '⪟';
                case '⪡':   return '⪢';
                case '⪢':   return '⪡';
                case '⪦':   return '⪧';
                case '⪧':   return '⪦';
                case '⪨':   return '⪩';
                case '⪩':   return '⪨';
                case '⪪':   return '⪫';
                case '⪫':   return '⪪';
                case '⪬':   return '⪭';
                case '⪭':   return '⪬';
                case '⪯':   return '⪰';
                case '⪰':   return '⪯';
                case '⪱':   return '⪲';
                case '⪲':   return '⪱';
                case '⪳':   return '⪴';
                case '⪴':   return '⪳';
                case '⪵':   return '⪶';
                case '⪶':   return '⪵';
                case '⪷':   return '⪸';
                case '⪸':   return '⪷';
                case '⪹':   return '⪺';
                case '⪺':   return '⪹';
                case '⪻':   return '⪼';
                case '⪼':   return '⪻';
                case '⪽':   return '⪾';
                case '⪾':   return '⪽';
                case '⪿':   return '⫀';
                case '⫀':   return '⪿';
                case '⫁':   return '⫂';
                case '⫂':   return '⫁';
                case '⫃':   return '⫄';
                case '⫄':   return '⫃';
                case '⫅':   return '⫆';
                case '⫆':   return '⫅';
                case '⫇':   return '⫈';
                case '⫈':   return '⫇';
                case '⫉':   return '⫊';
                case '⫊':   return '⫉';
                case '⫋':   return '⫌';
                case '⫌':   return '⫋';
                case '⫍':   return '⫎';
                case '⫎':   return '⫍';
                case '⫏':   return '⫐';
                case '⫐':   return '⫏';
                case '⫑':   return '⫒';
                case '⫒':   return '⫑';
                case '⫓':   return '⫔';
                case '⫔':   return '⫓';
                case '⫕':   return '⫖';
                case '⫖':   return '⫕';
                case '⫞':   return '⊦';
                case '⫣':   return '⊩';
                case '⫤':   return '⊨';
                case '⫥':   return '⊫';
                case '⫬':   return '⫭';
                case '⫭':   return '⫬';
                case '⫮':   return '∤';
                case '⫷':   return '⫸';
                case '⫸':   return '⫷';
                case '⫹':   return '⫺';
                case '⫺':   return '⫹';
                case '⯾':   return '∟';
                case '⸂':   return '⸃';
                case '⸃':   return '⸂';
                case '⸄':   return '⸅';
                case '⸅':   return '⸄';
                case '⸉':   return '⸊';
                case '⸊':   return '⸉';
                case '⸌':   return '⸍';
                case '⸍':   return '⸌';
                case '⸜':   return '⸝';
                case '⸝':   return '⸜';
                case '⸠':   return '⸡';
                case '⸡':   return '⸠';
                case '⸢':   return '⸣';
                case '⸣':   return '⸢';
                case '⸤':   return '⸥';
                case '⸥':   return '⸤';
                case '⸦':   return '⸧';
                case '⸧':   return '⸦';
                case '⸨':   return '⸩';
                case '⸩':   return '⸨';
                // The CJK angle brackets mirror within their own block. Unlike GetCanonicalValue,
                // mirroring never maps them to U+2329 or U+232A.
                case '〈':   return '〉';
                case '〉':   return '〈';
                case '《':   return '》';
                case '》':   return '《';
                case '「':   return '」';
                case '」':   return '「';
                case '『':   return '』';
                case '』':   return '『';
                case '【':   return '】';
                case '】':   return '【';
                case '〔':   return '〕';
                case '〕':   return '〔';
                case '〖':   return '〗';
                case '〗':   return '〖';
                case '〘':   return '〙';
                case '〙':   return '〘';
                case '〚':   return '〛';
                case '〛':   return '〚';
                case '﹙':   return '﹚';
                case '﹚':   return '﹙';
                case '﹛':   return '﹜';
                case '﹜':   return '﹛';
                case '﹝':   return '﹞';
                case '﹞':   return '﹝';
                case '﹤':   return '﹥';
                case '﹥':   return '﹤';
                // Fullwidth forms mirror to fullwidth partners, so '（' gives '）' and never the
                // ASCII ')'.
                case '（':   return '）';
                case '）':   return '（';
                case '＜':   return '＞';
                case '＞':   return '＜';
                case '［':   return '］';
                case '］':   return '［';
                case '｛':   return '｝';
                case '｝':   return '｛';
                case '｟':   return '｠';
                case '｠':   return '｟';
                case '｢':   return '｣';
                case '｣':   return '｢';
                // Any char not listed, such as letters, digits or surrogate halves, is returned
                // unchanged even when mirrored is true.
                default: return ch;
                    #endregion
            }
        }
    }
}
#nullable restore
