/*
 * Small named dictionaries. Tokens maps strings to ints, ignoring case under ordinal rules.
 * ModuleMetadata and EmailLU compare keys exactly, and HomeEndpoint maps ints back to strings.
 */
#nullable enable

using System.Collections.Generic;

namespace FlexCel.Core
{
	//This dictionary is not really needed, but code analysis complains about having
	//an StringComparer with a Dictionary<String,Int32>
	sealed class Tokens: Dictionary<string, int>
	{
        public Tokens() : base(System.StringComparer.OrdinalIgnoreCase)
		{
		}


		/// <summary>
		/// Looks the name up without regard to case. An unknown name is passed with
		/// FlxErr.ErrInvalidFormat to FlxMessages.ThrowException.
		/// </summary>
		public int AddMemberMap(string NoDefaultValue)
		{
			int Val = 0;
            if(!TryGetValue(NoDefaultValue, out Val))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, NoDefaultValue);
			}

			return Val; 
		}
	}

    sealed class ModuleMetadata: Dictionary<string, int>
    {
        public ModuleMetadata() : base(System.StringComparer.Ordinal)
        {
        }
    }

    sealed class HomeEndpoint : Dictionary<int, string>
    {
        public HomeEndpoint()
        {
        }
    }

    sealed class EmailLU: Dictionary<string, string>
    {
        public EmailLU(): base(System.StringComparer.Ordinal)
        {
        }
    }
}
