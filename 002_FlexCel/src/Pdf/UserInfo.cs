/*
 * Pairs NodeEvent's mask text with an optional callback whose returned string NodeEvent writes as
 * the mask's resources.
 */
using System;
namespace FlexCel.Pdf
{
	internal struct UserInfo
	{
		public readonly string ShowModuleName;
		public readonly Func<SimpleSource, LineCurveTool, string> NewNode;

		public UserInfo(string ExpectedUser, Func<SimpleSource, LineCurveTool, string> Warning)
		{
			ShowModuleName = ExpectedUser;
			NewNode = Warning;
		}
	}
}
