/*
 * Forwards three kinds of font events to handlers, with ToAdd passed as the sender. Each instance
 * has its own EditActions, and one static EditActions is shared by all instances. The instance's
 * handlers are tried before the shared ones. The three bool methods report whether either set has
 * a handler of that kind.
 */
namespace FlexCel.Pdf
{
    internal class Wireup 
    {
		/// <summary>
		/// Shared by every Wireup and consulted only after the instance's own handlers in
		/// TheSimpleChain.
		/// </summary>
		internal static EditActions TestField1 = new EditActions();
        internal object ToAdd;
        internal EditActions TheSimpleChain;
        
		public Wireup(object RuleSet) 
		{
			ToAdd = RuleSet;
			TheSimpleChain = new EditActions();
		}


        internal bool Report2()
        {
            return TestField1.Metadata != null || TheSimpleChain.Metadata != null;
        }

        /// <summary>
        /// The shared handler runs only when the instance handler is missing or leaves Applied
        /// false. If neither handler is set, nothing happens.
        /// </summary>
        internal void AssignTest(GetFontDataEventArgs IsInDesignTime)
        {
            if (TheSimpleChain.Metadata != null)
            {
                TheSimpleChain.Metadata(ToAdd, IsInDesignTime);
                if (IsInDesignTime.Applied) return;
            }
			if (TestField1.Metadata != null) 
			{
				TestField1.Metadata(ToAdd, IsInDesignTime);
				if (IsInDesignTime.Applied) return;
			}
        }

        internal bool PseudoClass()
        {
            return TestField1.Attempt != null || TheSimpleChain.Attempt != null;
        }

	    /// <summary>
	    /// Follows the same order and Applied check as AssignTest.
	    /// </summary>
	    internal void ReadAllForward(GetFontFolderEventArgs LoggedInUser)
	    {
            if (TheSimpleChain.Attempt != null)
            {
                TheSimpleChain.Attempt(ToAdd, LoggedInUser);
                if (LoggedInUser.Applied) return;
            }
            if (TestField1.Attempt != null)
            {
                TestField1.Attempt(ToAdd, LoggedInUser);
                if (LoggedInUser.Applied) return;
            }
	    }

        internal bool TestDistinctD()
        {
            return TestField1.VariableRefB != null || TheSimpleChain.VariableRefB != null;
        }

        /// <summary>
        /// Applied is not checked here: the instance handler is called if present, otherwise the
        /// shared one, so at most one of them runs.
        /// </summary>
        internal void DefaultProfile(FontEmbedEventArgs SecretLength)
        {
            if (TheSimpleChain.VariableRefB != null)
            {
                TheSimpleChain.VariableRefB(ToAdd, SecretLength);
                return;
            }
		    if (TestField1.VariableRefB != null) 
		    {
			    TestField1.VariableRefB(ToAdd, SecretLength);
			    return;
		    }
        }
    }
}
