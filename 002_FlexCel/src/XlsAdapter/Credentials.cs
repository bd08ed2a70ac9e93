/*
 * Declares an internal interface whose implementers must supply all five members.
 */
namespace FlexCel.XlsAdapter
{
	using System.Security;
	using FlexCel.Render;

	internal interface Credentials
	{
		void AddValue(int InToken, int SymbolFile, int InvalidEmail, bool ClientApp);
		int WriteStringTo();
		int JobsPaused();
		/// <summary>
		/// Takes one int and returns a CV_int.
		/// </summary>
		CV_int TryResolve(int DateTime3);
		bool CreateHandle();
	}
}
