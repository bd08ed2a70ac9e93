#region NET6_0 || NET8_0
using System.Runtime.CompilerServices;
using FlexCel.Core;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core 
{
	///<summary>
	///This class contains static helper methods to read and write XML files.
	///</summary>
	internal static class XmlModule 
	{
		
		/// <summary>
		/// Location is empty under AOT, so callers can test for an empty string instead of failing.
		/// </summary>
		[UnconditionalSuppressMessage("SingleFile", "IL3000:Avoid accessing Assembly file path when publishing as a single file", Justification = "Location works, but returns an empty string if AOT. So we can use it anyway and use empty string to check if we are in AOT or not.")]
		public static string AddToArchive()
		{
			return AssemblyHelper.GetFlexCelAssembly().Location;
		}
	}

}

#endregion NET6_0 || NET8_0
