/*
 * Holds a fixed set of brace-wrapped GUID-format strings as named compile-time constants that the
 * adapter code refers to by name. Being const, each value is copied into the code that uses it at
 * compile time, and the static class cannot be instantiated.
 */
namespace FlexCel.XlsAdapter
{
#pragma warning disable
    internal static class PageType
    {
#region Tokens

		public const string BytesPerRead="{876F7934-8845-4945-9796-88D515C7AA90}";
		/// <summary>
		/// The hex letters are lowercase in some entries (448e here) and uppercase in others, so
		/// any case-sensitive comparison depends on the exact text.
		/// </summary>
		public const string IsPersistent="{BBE1A952-AA13-448e-AADC-164F8A28A991}"; 
		public const string ModelParent="{79F54976-1DA5-4618-B147-ACDE4B953A38}"; 
		/// <summary>
		/// Differs from ModelParent in only one hex digit of the fourth group, so an edit to either
		/// should be checked against the other.
		/// </summary>
		public const string TextBufferImpl="{79F54976-1DA5-4618-B147-4CDE4B953A38}"; 
		public const string MapDefined="{841E416B-1EF1-43b6-AB56-02D37102CBD5}";
		public const string IsNull="{983426D0-5260-488c-9760-48F4B6AC55F4}";
		public const string TYPEOF="{A2CB5862-8E78-49c6-8D9D-AF26E26ADB89}";

		public const string CustomId="{D0CA8CA8-9F24-4464-BF8E-62219DCF47F9}";
		public const string MessageBus="{46BE6895-7355-4a93-B00E-2C351335B9C9}";
		public const string ETagKey="{CCE6A557-97BC-4b89-ADB6-D9C93CAAB3DF}";
		public const string GlobalAlias="{A8765BA9-456A-4dab-B4F3-ACF838C121DE}";
		public const string InlineI8="{3A4CF648-6AED-40f4-86FF-DC5316D8AED3}";
		public const string DateFormats="{7E03D99C-DC04-49d9-9315-930204A7B6E9}";
		public const string IsSingleLine="{78C0D931-6437-407d-A8EE-F0AAD7539E65}";

		public const string VERSION="{B025F937-C7B1-47D3-B67F-A62EFF666E3E}";
		public const string UncheckedFunc="{05C60535-1F16-4FD2-B633-F4F36F0B64E0}";
		public const string Details="{53640926-AAD7-44D8-BBD7-CCE9431645EC}";
		public const string LastStatus="{84589F7E-364E-4C9E-8A38-B11213B215E9}";
		public const string CustomPath="{909E8E84-426E-40DD-AFC4-6F175D3DCCD1}";
		public const string UiDispatcher="{91240B29-F687-4F45-9708-019B960494DF}";
		public const string SubmitButton="{CE6537A1-D6FC-4f65-9D91-7224C49458BB}";
		public const string TokenDuration="{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}";
        public const string MimeType="{02D57815-91ED-43cb-92C2-25804820EDAC}";
		public const string StdOut="{C3380CC4-5D6E-409C-BE32-E72D297353CC}";
		public const string RpAssociations="{FF2B5EF4-FFF2-40B4-BE49-F238E27FC236}";
		
#endregion
    }
}
