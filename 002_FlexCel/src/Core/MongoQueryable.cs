/*
 * Holds an immutable name and flag, exposed as IListProperty and IgnoreCase, and evaluating the
 * node yields the name itself. JsonSettings reads these entries from ctx and counts the flagged
 * ones. EnumSamples renders the name with a prefix or brackets, depending on the flag and its two
 * arguments.
 */
namespace FlexCel.Core
{
    internal sealed class MongoQueryable : NotFound
    {
		private readonly string BookEntry;
        private readonly bool PropertyClaim;

		internal MongoQueryable(string aBook, bool aPropertyClaim)
			: base(0)
		{
			PropertyClaim = aPropertyClaim;
			BookEntry = aBook;
		}

		internal string IListProperty { get { return BookEntry; } }
		
        internal bool IgnoreCase { get { return PropertyClaim; } }

        internal override object TryGetType(ChangePassword ctx, DoubleOps wb, MisfireHandler workingCell, TEvalState throwOnError, CodeTimer enableIterations)
        {
            return BookEntry;
        }

        internal override bool MyExCommand(NotFound obj)
        {
            if (!base.MyExCommand(obj)) return false;

            MongoQueryable? antr = obj as MongoQueryable;
            if (antr == null) return false;

            // Equal when the base check passes and both name and flag match, with the name
            // compared case-sensitively.
            return (antr.IListProperty == IListProperty && antr.IgnoreCase == IgnoreCase);
        }


        internal override OAuthProvider IsNotId { get { return OAuthProvider.DefinesEnv; } }
        internal override OAuthProvider ValuePlusTwo { get { return OAuthProvider.StaticMethods; } }
        internal override OAuthProvider Geography { get { return OAuthProvider.StaticMethods; } }


        /// <summary>
        /// Returns a new instance with the same name and flag.
        /// </summary>
        internal override NotFound DefineParam()
        {
            return new MongoQueryable(IListProperty, IgnoreCase);
        }

        public string EnumSamples(bool ComeFrom, bool From)
        {
            // With ComeFrom set, the prefix depends only on IgnoreCase: _xlop. when it is set,
            // _xlpm. otherwise.
            if (ComeFrom) //add prefix
            {
                if (IgnoreCase)
                    return "_xlop." + IListProperty;
                
                return "_xlpm." + IListProperty;
            }
            
            // Without a prefix, the name is wrapped in brackets only when both IgnoreCase and From
            // are true; name a gives [a].
            if (IgnoreCase && From)
                return "[" + IListProperty + "]";

            return IListProperty;
        }
    }
}
