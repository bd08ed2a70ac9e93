/*
 * Plain mutable record of two ints, two strings, a flag and a THtmlImageFormat, filled by the
 * constructor and then read or changed directly through its internal fields.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BsonInt64
	{
		internal BsonInt64(int AvatarUrl, int IsSilhouette, string AtTime, bool DigitsValue, THtmlImageFormat Discriminator, string DummyParameter)
		{
			this.Fileid = AvatarUrl;
			this.RequireMaster = IsSilhouette;
			this.MachineName = AtTime;
			this.NotSerialized = DigitsValue;
			this.TrsutedAuth = Discriminator;
			this.IdentifierPart = DummyParameter;
		}

		internal int Fileid;

		internal int RequireMaster;

		internal string MachineName;

		internal string IdentifierPart;

		internal bool NotSerialized;

		internal THtmlImageFormat TrsutedAuth;
	}
}
