using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds a range together with the conditions that apply to it.
	/// </summary>
    internal class GradientTool: ProcessOutput
	{
		#region Properties
		/// <summary>
		/// These are the conditions of the format this range belongs to, shared rather than copied.
		/// </summary>
		public MouseHover[] TextTop;
		#endregion

        public GradientTool(int HttpForbidden, int Stylizer, int IsAbsoluteUri, int OrderItem, MouseHover[] FilterStart) : base(HttpForbidden, Stylizer, IsAbsoluteUri, OrderItem)
		{
		    TextTop = FilterStart;
		}


		

	}
}
#pragma warning restore 1591
