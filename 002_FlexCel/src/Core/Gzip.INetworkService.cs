/*
 * A named value backed by a ProviderTypes, with a one-entry cache keyed by Guid. ShouldCheckMap
 * recomputes through StringFromYaml only when a different Guid is passed. Backslashes,
 * GetRawPosition and CreateTextView scale the value against a rectangle and divide by 12700.
 * GetTrigger rebuilds the model for another SimpleRecord, and SerializeEnum presets the cache.
 */
using System;
namespace FlexCel.Core 
{
	internal class ErrorModel
	{
		internal string StartPosition;
		internal ProviderTypes Namespaces;
		internal double TheWriterDef;
		internal Guid FlipVertical;

		internal ErrorModel(string Translations, ProviderTypes PathAndQuery)
		{
			StartPosition = Translations;
			Namespaces = PathAndQuery;
		}

		internal double ShouldCheckMap(int SASToken, TDrawingRelativeRect ClrType, Guid ServerUrl)
		{
			// Before the first computation, FlipVertical is Guid.Empty. A call with Guid.Empty
			// therefore returns the initial 0 without computing.
			if (FlipVertical == ServerUrl)
			{
				return TheWriterDef;
			}
			TheWriterDef = Namespaces.StringFromYaml(SASToken, ClrType, ServerUrl);
			FlipVertical = ServerUrl;

			return TheWriterDef;
		}

		internal double Backslashes(TDrawingRelativeRect ShowModuleName, Guid YadisLocation, double ItemsRemoved, double PageBytes)
		{
			double Res = ShouldCheckMap(0, ShowModuleName, YadisLocation);
			// A zero ItemsRemoved skips scaling. Otherwise, Res 100 with PageBytes 50 and
			// ItemsRemoved 200 gives 25, then 25/12700.
			if (ItemsRemoved != 0)
			{
				Res = PageBytes * Res / ItemsRemoved;
			}
			return Res / 12700.0;
		}

		internal double GetRawPosition(TDrawingRelativeRect IsProtected, Guid SubMissing, double BtmRightPoint)
		{
			double Res = ShouldCheckMap(0, IsProtected, SubMissing);
			if (BtmRightPoint != 0)
			{
				// With Left 1000, Width 2000, Res 500 and BtmRightPoint 1000, this gives 1000 +
				// 1000 = 2000, then 2000/12700.
				Res = IsProtected.Width * Res / BtmRightPoint;
			}
			return (IsProtected.Left + Res) / 12700.0;
		}

		internal double CreateTextView(TDrawingRelativeRect InitialCatalog, Guid NewInfoPrompt, double DocumentHeight)
		{
			double Res = ShouldCheckMap(0, InitialCatalog, NewInfoPrompt);
			if (DocumentHeight != 0)
			{
				// Same as the horizontal case, using Top and Height.
				Res = InitialCatalog.Height * Res / DocumentHeight;
			}
			return (InitialCatalog.Top + Res) / 12700.0;
		}

		internal string GetNonce()
		{
			// The name is preferred. Otherwise a value is computed with an empty rect and a new
			// Guid, which forces a cache miss and overwrites the cache.
			if (StartPosition != null) return StartPosition;

			return System.Convert.ToString(Namespaces.StringFromYaml(0, new TDrawingRelativeRect(0, 0, 0, 0), Guid.NewGuid()), 
				System.Globalization.CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return "[" + StartPosition + ": (" + Namespaces.ToString() + ")] ";
		}

		public override bool Equals(object LowerBound)
		{
			ErrorModel crr = LowerBound as ErrorModel;
			if (crr == null) return false;

			// Only the name and provider are compared. The cached value and Guid are ignored.
			if (!object.Equals(this.StartPosition, crr.StartPosition)) return false;
			if (!object.Equals(this.Namespaces, crr.Namespaces)) return false;

			return true;
		}
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		public ErrorModel GetTrigger(SimpleRecord IsNestedPublic)
		{
			ErrorModel ret;
			// A named model is first looked up in the record. Only on a miss is a new one built,
			// with the provider rebuilt through UseAlias.
			if (StartPosition != null && IsNestedPublic.ScavengeChunks(StartPosition, false, out ret)) return ret;
			return new ErrorModel(StartPosition, Namespaces == null ? null : Namespaces.UseAlias(IsNestedPublic));
		}

		public void SerializeEnum(Guid ShowTitleBar, double MappingStore)
		{
			// Presets the cache, so the next ShouldCheckMap call with this Guid returns
			// MappingStore without computing.
			FlipVertical = ShowTitleBar;
			TheWriterDef = MappingStore;
		}
	}
}
