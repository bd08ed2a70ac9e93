#if(CLR35 || DOTNETCORE)
using System.Dynamic;
using System.Runtime.CompilerServices;
#endif
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	internal struct ThreadScope
	{
		internal OperationType NamedArguments;
		internal OPWrapper2 Assignment;

		internal ThreadScope(OPWrapper2 IndentChars, OperationType IsLifted)
		{
			Assignment = IndentChars;
			NamedArguments = IsLifted;
		}
	}
}
