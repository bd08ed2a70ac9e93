/*
 * UrlFixture holds nullable enum and double settings plus a TypeDefProps. ArrayByte copies the
 * settings and passes TabPage2 through ApplyCondition, and ReadVersion lets GetViewFolder change
 * TabPage2 by ref.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	








	#endregion
	internal class UrlFixture
	{
		internal System.Nullable<ElementRule> FloatingWindow = null;
		internal System.Nullable<FirstEnum> KnownTypeCode = null;
		internal System.Nullable<FirstEnum> DefaultEndTime = null;
		internal System.Nullable<FirstEnum> Nanoseconds = null;
		internal System.Nullable<FirstEnum> OriginalColor = null;
		internal System.Nullable<double> KnownTypeTable = null;
		internal System.Nullable<double> PluginName = null;
		internal System.Nullable<double> Misuse = null;
		internal System.Nullable<double> Renderer = null;
		public TypeDefProps TabPage2 = null;
		/// <summary>
		/// The constructor is empty, so a new instance has every setting with no value and TabPage2
		/// null.
		/// </summary>
		internal UrlFixture()
		{
		}
		internal UrlFixture ArrayByte()
		{
			// Nullable values copy as values, including the no-value state, and only TabPage2 is
			// processed on the way.
			return new UrlFixture()
			{
				FloatingWindow = this.FloatingWindow, 
				KnownTypeCode = this.KnownTypeCode, 
				DefaultEndTime = this.DefaultEndTime, 
				Nanoseconds = this.Nanoseconds, 
				OriginalColor = this.OriginalColor, 
				KnownTypeTable = this.KnownTypeTable, 
				PluginName = this.PluginName, 
				Misuse = this.Misuse, 
				Renderer = this.Renderer, 
				TabPage2 = TypeDefProps.ApplyCondition(this.TabPage2), 
			};
		}
		/// <summary>
		/// TabPage2 is passed by ref, so GetViewFolder may replace it with another object.
		/// </summary>
		internal void ReadVersion(SparkleFetcher ModelResult)
		{
			TypeDefProps.GetViewFolder(ref this.TabPage2, ModelResult);
		}
	}
}
