/*
 * Tracks lambda parameter names as a stack of nested scopes and checks each new name. IsDuplicate
 * opens a scope, RemoveAllLinks adds a name to the innermost scope, UrlDecode closes it, and
 * MixedGeneric reports whether a name is visible in any open scope. Adding a name or closing a
 * scope when none is open throws an internal error.
 */
namespace FlexCel.Core
{
    internal class MvxGeoLocation
    {
        /// <summary>
        /// Stack of scopes where the last list is the innermost one.
        /// </summary>
        readonly System.Collections.Generic.List<System.Collections.Generic.List<string>> Runtime = [];

        public void IsDuplicate()
        {
            Runtime.Add(new System.Collections.Generic.List<string>());
        }

        public void RemoveAllLinks(string ThreadId, string CleanShutdown, bool Acknowledged, bool InternalName)
        {
            if (Runtime.Count == 0)
                FlxMessages.ThrowException(FlxErr.ErrInternal);

            System.Collections.Generic.List<string> Liste = Runtime[^1];

            // Setting Acknowledged skips the syntax checks, but the duplicate check below still
            // runs.
            if (!Acknowledged && !RestoreAsync(ThreadId, InternalName))
                FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, ThreadId, CleanShutdown);

            // Only the innermost scope is searched, so a name already used in an outer scope can
            // be added again. Adding "x" and then "X" to the same scope throws.
            for (int i = 0; i < Liste.Count; i++)
                if (string.Equals(ThreadId, Liste[i], System.StringComparison.OrdinalIgnoreCase))
                    FlxMessages.ThrowException(FlxErr.ErrRepeatedLambdaParameter, ThreadId, CleanShutdown);

            Liste.Add(ThreadId);
        }

        private static bool RestoreAsync(string IsAccepted, bool Something)
        {
            // Names must be 1 to 254 chars long, and the first char has stricter rules than the
            // rest.
            if (IsAccepted is null || IsAccepted.Length < 1 || IsAccepted.Length > 254)
                return false;

            if (!MakeBlack(IsAccepted[0])) return false;
            for (int i = 1; i < IsAccepted.Length; i++)
            {
                if (!Reshow(IsAccepted[i])) return false;
            }

            TReferenceStyle refStyle = Something ? TReferenceStyle.R1C1 : TReferenceStyle.A1;
            if (TCellAddress.OnClick(IsAccepted, true, refStyle)) return false; //check for reserved names.

            return true;
        }

        /// <summary>
        /// Returns true if a char is valid to use inside a name. Valid chars are A..Z, a..z, 0..9, _, \, ? and non-ASCII chars.
        /// </summary>
        public static bool Reshow(char Checklist)
        {
            if (Checklist == '?') return true;
            if (Checklist < '0') return false;
            // Rejects ':' through '@' apart from the '?' accepted above, so "a:b" fails.
            if (Checklist > '9' && Checklist < 'A') return false;
            switch (Checklist)
            {
                case '[':
                case ']':
                case '^':
                case '`':
                    return false;
            }
            // Rejects '{', '|', '}', '~' and DEL, while every char from 128 upward passes.
            if (Checklist > 'z' && Checklist < 128) return false;
            return true;
        }

        public static bool MakeBlack(char Subtype)
        {
            // A first char can't be a digit, '?' or anything below 'A', and non-ASCII numeric
            // chars are rejected as well.
            if (Subtype < 'A') return false;
            if (Subtype == '\u061F' || char.IsNumber(Subtype) || Subtype == '?') return false;
            return Reshow(Subtype);
        }

        public void UrlDecode()
        {
            if (Runtime.Count == 0)
                FlxMessages.ThrowException(FlxErr.ErrInternal);

            Runtime.RemoveAt(Runtime.Count - 1);
        }

        public bool MixedGeneric(string DefaultKey)
        {
            // Searches from the innermost scope outward and returns true on the first
            // case-insensitive match.
            for (int i = Runtime.Count - 1; i >= 0; i--)
            {
                System.Collections.Generic.List<string> Context = Runtime[i];
                for (int j = Context.Count - 1; j >= 0; j--)
                {
                    if (string.Equals(DefaultKey, Context[j], System.StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }
    }
}
