/*
 * Keeps a set of integer keys for a test-and-claim check, and defines plain data records with list
 * types that hold them.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class CopyDataStruct
	{
		private Dictionary<int, bool> ValuesOnlyMask = new Dictionary<int, bool>();
		
		/// <summary>
		/// True only when all IndentXml keys from OpenDocuments upward exist; a zero or negative
		/// count gives true. A miss with count 1 claims that key, so (5, 1) twice gives false, then
		/// true; longer spans never add keys.
		/// </summary>
		internal bool IndexOfAny(int OpenDocuments, int IndentXml)
		{
			for (int i = 0; i < IndentXml; i++) 
			{
				if (!ValuesOnlyMask.ContainsKey(OpenDocuments + i))
				{
					if (IndentXml == 1)
					{
						ValuesOnlyMask.Add(OpenDocuments, true);
					}
					return false;
				}
			}

			return true;
		}
	}

	internal class UIntLiteral
	{
		#region Variables
		internal int SignOutFunc;
		internal int Localhost;
		internal string NFileIndexLow;
		internal string LogicalTime;
		internal bool StaticField;
		internal THtmlImageFormat InternalIpCmd;
		#endregion

		#region Constructors
		
		/// <summary>
		/// The last parameter, KeepRule, fills LogicalTime, so argument order differs from field
		/// order.
		/// </summary>
		internal UIntLiteral(int ExpectedUser, int IsCacheValid, string TestServer, bool Mapped1, THtmlImageFormat JobName, string KeepRule)
		{
			SignOutFunc = ExpectedUser;
			Localhost = IsCacheValid;
			NFileIndexLow = TestServer;
			StaticField = Mapped1;
			InternalIpCmd = JobName;
			LogicalTime = KeepRule;
		}
		#endregion
	}

	internal class XTextWrapper: List<UIntLiteral>
	{
	}

	internal class VarExpr
	{
		#region Variables
		internal FlexCel.Core.THeaderAndFooterPos IMUsed;
		internal string ComparisonMask;
		internal string Compatibles;
		internal bool ParsedFile;
		internal THtmlImageFormat CurrentSize;
		#endregion

		#region Constructors
		
		/// <summary>
		/// The last parameter, IsFamily, fills Compatibles.
		/// </summary>
		internal VarExpr(FlexCel.Core.THeaderAndFooterPos KeepFileOpen, string SnapshotTime, bool StatusBarText, THtmlImageFormat Descendents, string IsFamily)
		{
			IMUsed = KeepFileOpen;
			ComparisonMask = SnapshotTime;
			ParsedFile = StatusBarText;
			CurrentSize = Descendents;
			Compatibles = IsFamily;
		}
		#endregion
	}

	internal class ConsumerInfo: List<VarExpr>
	{
	}
}
