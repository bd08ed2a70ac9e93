/*
 * Carries a reference style; JobRunTime is true only for R1C1, and FieldDef is a default instance.
 */
namespace FlexCel.Core
{
	internal struct Accessibility
	{
		internal static Accessibility FieldDef = new Accessibility();


		public TReferenceStyle ReadBytes;


		public bool Commands;
		public bool JobRunTime
		{
			get
			{
				return ReadBytes == TReferenceStyle.R1C1;
			}
		}
	}
}
