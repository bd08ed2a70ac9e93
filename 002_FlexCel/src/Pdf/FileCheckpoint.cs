/*
 * Immutable record of an int, a string and a ConstSym that GetEventArgs queues and later turns
 * into content tags. PocoProperty gives the tag name: "Chart" for PluginType and "Figure" for any
 * other ConstSym, including unlisted ones through the default branch.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal class FileCheckpoint
		{
		public readonly int ImportRole;
		public readonly string InsideGrip;
		public readonly ConstSym Return;

		public FileCheckpoint(int AtLineStart, string Checkout, ConstSym IsFromFile)
		{
			ImportRole = AtLineStart;
			InsideGrip = Checkout;
			Return = IsFromFile;
		}

		public string PocoProperty
		{
			get
			{
				return PatchAsync(Return);
			}
		}

		public static string PatchAsync(ConstSym CodeString)
		{
			switch (CodeString)
			{
					case ConstSym.PluginType:
					return "Chart";
					default:
					case ConstSym.PhoneNumbers:
					case ConstSym.CodeRVA:
					case ConstSym.PageBlob:
					case ConstSym.MockModule1:
					case ConstSym.ConfirmEmail:
					return "Figure";
			}
		}
		}
	}
