/*
 * Abstract Shortie base whose WhenLoop is InvokeCompiler plus 4, giving 8 unless a subclass
 * overrides InvokeCompiler; MovePrevious returns a shallow MemberwiseClone.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class CallsiteInfo : Shortie
	{
		internal virtual void NullCoalescing()
		{
		}
		
		internal abstract byte ProcessEndRead();
		
		internal static void EvaluateAll(ref int PathResolver, int RawString, int Guilty, XlsErr KeepFileOpen)
		{
			// Adds RawString to PathResolver with overflow checking, then throws KeepFileOpen with
			// the 1-based position and limit if the result leaves 0 to Guilty; for example, 5 + 7
			// with Guilty 10 reports 13 and 11.
			PathResolver = checked(PathResolver + RawString);
			if (PathResolver < 0 || PathResolver > Guilty)
			{
                XlsMessages.ThrowException(KeepFileOpen, checked(new object[]{1 + PathResolver, 1 + Guilty}));
			}
		}
		
		internal virtual bool VerifiedEmail
		{
			get
			{
				return false;
			}
		}
		
		internal virtual void SkipIf(TXlsCellRange LocalIndex, int Street1, int SpaMassage, int TypeArguments, MvxImageCache CommentUri)
		{
		}
		
		protected override Shortie MovePrevious(MvxImageCache ToolName)
		{
			return (CallsiteInfo)MemberwiseClone();
		}
		
		internal override int WhenLoop()
		{
			return checked(InvokeCompiler() + 4);
		}

		internal override int InvokeCompiler()
		{
			return 4;
		}
	}
}
