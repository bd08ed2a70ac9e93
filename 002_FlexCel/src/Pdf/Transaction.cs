/*
 * Writes an internal link annotation that jumps to a page. It adds a Link subtype, an XYZ
 * destination and a "Page N" label to the shared annotation entries.
 */
using System.Globalization;
using TPoint = System.Drawing.Point;
using TSize = System.Drawing.Size;
using TRect = System.Drawing.Rectangle;

namespace FlexCel.Pdf
{
	internal class Transaction: OidExtensions
	{
		/// <summary>
		/// TextProvider is the target page; BufferFactory and TypesGoHere are the left and top
		/// coordinates of the destination.
		/// </summary>
		private int TextProvider;
		private double BufferFactory;
		private double TypesGoHere;

		internal Transaction(double PolicyUrl, double DownloadedPath, double IsDecrement, double EncryptedKey,
			int Languages, double MatchCase, double TestContext)
			:base(PolicyUrl, DownloadedPath, IsDecrement, EncryptedKey)
		{
			this.TextProvider = Languages;
			this.BufferFactory = MatchCase;
			this.TypesGoHere = TestContext;
		}

		internal override void LookupVar(ExitKind ObjectName, Destructor BlobEndpoint, _COR_VERSION BindingContext)
		{
			this.GetMethod(ObjectName, BlobEndpoint);
			// When FreezeList returns true for the page, no link entries are written and the
			// annotation keeps only the shared ones.
			if (!BindingContext.FreezeList(TextProvider))
			{
				JsonTextWriter.EnableShutdown(ObjectName, TPdfToken.SubtypeName, TPdfToken.LinkName);
				JsonTextWriter.ReadLeb128(ObjectName, TPdfToken.DestName, WaitAsync(BindingContext));
				JsonTextWriter.SetLogFactory(ObjectName, TPdfToken.ContentsName, "Page " + TextProvider.ToString(CultureInfo.InvariantCulture));
			}
            this.Dereference(ObjectName, BlobEndpoint);
		}

		private string WaitAsync(_COR_VERSION ImExplicit)
		{
			string PageRef = RedFixture.ParsePaths(ImExplicit.GetFlashPolicy(TextProvider));
			// Builds the array [page reference, XYZ, left, top, null], where null leaves the
			// viewer's zoom unchanged; left 72 and top 700, for example, are written through
			// ConfigureProxy.
			return TPdfTokens.GetString(TPdfToken.OpenArray) + PageRef + TPdfTokens.GetString(TPdfToken.XYZName) + " " + TableJoin.ConfigureProxy(BufferFactory) + " " + TableJoin.ConfigureProxy(TypesGoHere) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
	}
}
