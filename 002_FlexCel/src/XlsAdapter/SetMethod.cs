namespace FlexCel.XlsAdapter
{
    internal struct SetMethod
    {
        internal TypeClass RequestBody;
        /// <summary>
        /// The number of rules that were added at parsing, without resolving to lambdas.
        /// </summary>
        internal int RuleBuilder;
        private WrappingReader TheEtagRequest;            
        internal WrappingReader NumberUpdated
        {
            get
            {
                // Created on first use. This is a struct, so a copy made before that call does not
                // share the reader created afterwards.
                if (TheEtagRequest == null) TheEtagRequest = new WrappingReader();
                return TheEtagRequest;
            }
        }

        internal SpecificReader StateLock;

        public IsTypeFunction SkipCheck;
        public int MaxToken;
        public bool Bottom;

        internal ScriptState ModuleLoader;

    }
}
