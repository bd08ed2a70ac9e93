/*
 * An annotation holding a 1-based target page number and two coordinates, built by
 * GROUP_AFFINITY.ReadLeb128; it does not override the SessionTypes writing steps.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Drawing;using FlexCel.Render;using FlexCel.Drawing;
namespace FlexCel.Pdf
{
	internal class StatementList : SessionTypes
	{
		private readonly int PluginPostfix;
		private readonly double Delicious;
		private readonly double Opened;

		internal StatementList(double StreamsToSend, double TheInt1, double MethodTable, double LastSendTime, int EndOffset, double IsMainAssembly, double CallbackPath) : base(StreamsToSend, TheInt1, MethodTable, LastSendTime)  
		{
			PluginPostfix = EndOffset;
			Delicious = IsMainAssembly;
			Opened = CallbackPath;
		}

		/// <summary>
		/// Builds an XYZ destination array from the page reference, both coordinates and a final
		/// null. An out-of-range page number throws inside ReadMapping.
		/// </summary>
		private string Execute(GROUP_AFFINITY WordWrap)
		{
			string ref_ = CV_fldattr.GetNextBatch(WordWrap.ReadMapping(PluginPostfix));
			return TPdfTokens.GetString(TPdfToken.OpenArray) + ref_ + TPdfTokens.GetString(TPdfToken.XYZName) + " " + OAuthProvider.FindBundle(Delicious) + " " + OAuthProvider.FindBundle(Opened) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
	}
}
