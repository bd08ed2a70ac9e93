/*
 * Routes an int to one of three private helpers according to a Service1 value. The class also
 * exposes a public method that takes a byte array and a LeafCmplx128. ResetDatabase is the only
 * place the helpers are reached.
 */
using FlexCel.Core;

namespace FlexCel.Render 
{
	internal class BlueFoo
	{
		public void SetJMCStatus(byte[] MethodTable, LeafCmplx128 IsActive)
		{
		}

		/// <summary>
		/// Only Implementation, UselessOption1 and SchemaChngd reach a helper, and each passes
		/// Int32Null on unchanged. For example, SchemaChngd with 7 calls FeatureSetup(7).
		/// </summary>
		private static void ResetDatabase(Service1 ClientCorrId, long Selectors, int Int32Null)
		{
			switch (ClientCorrId)
			{
				case Service1.Implementation:
					TestMethod(Int32Null);
					break;
				case Service1.UselessOption1:
					FileDelete(Int32Null);
					break;
				case Service1.SchemaChngd:
					FeatureSetup(Int32Null);
					break;
                // These labels are stacked onto default, so each one behaves exactly like a value
                // missing from the list. To give one of them its own handling, move it out of this
                // group, or it will still fall through to the break.
                case Service1.Override:
                case Service1.Contrast:
                case Service1.PerfCounter:
                case Service1.DarkGreen:
                case Service1.Mutator:
                case Service1.Sections:
				case Service1.Halted:
				case Service1.Automatic:
				case Service1.Polygon:
				case Service1.PublicField:
				case Service1.REFTYPE: 
				case Service1.Probing:
				case Service1.PageUp:
				case Service1.SpecialOpCode:
				case Service1.Bracket:
				case Service1.SutProvider:
				case Service1.ObjectToID:
				case Service1.Authenticated:
                case Service1.Localhost:
                case Service1.VimBufferRaw:
                case Service1.EmptyRuleSet:
                case Service1.Vector:
                case Service1.ExpandPos:
                case Service1.ResultFoo:
                case Service1.DataSource:
                case Service1.Redirect302:
                case Service1.ViewEngine:
                case Service1.IsSingleLine:
                case Service1.EventId:
                case Service1.FreeText:
                case Service1.FirstOrder:
                case Service1.NotReady:
                case Service1.HeightPattern:
                case Service1.TargetHost:
                case Service1.Creator:
                case Service1.InMeasure:
                case Service1.Identifiers:
                case Service1.TheCookies:
                case Service1.InvalidCursor:
                case Service1.InitIntegrity:
                case Service1.SegmentSize:
                case Service1.RxNull:
                case Service1.NextInAEL:
                case Service1.CActions:
                case Service1.ParamId:
                case Service1.DesiredSize:
                case Service1.ConditionFalse:
                case Service1.TestPass:
                case Service1.Property2:
                case Service1.ViewBindings:
                case Service1.TimeoutOffset:
                case Service1.AsymmetricKey:
                case Service1.DirectorySize:
                case Service1.SYMBOLS:
                case Service1.Limit:
                case Service1.StreamRevision:
                case Service1.RecoverField:
                case Service1.FirstString:
                case Service1.StartPosition: 
                case Service1.DelayInMs:
                case Service1.VnodeState:
                case Service1.Unauthorized:
                case Service1.DeclaredOnly:
                case Service1.EmptyDefaults:
                case Service1.IsThis:
                case Service1.Name69: 
                case Service1.OriginalSize: 
                case Service1.HasPaddingLeft:
                case Service1.TheRouteValues:
                case Service1.EndOffset:
                case Service1.LocalConstant: 
                case Service1.STRINGTABLE:
                case Service1.ResolveAll:
                case Service1.HintedFields:
                case Service1.PackagesFile:
                case Service1.ImageHelper:
                case Service1.TicksPerMs:
                case Service1.ToTest:
                case Service1.TypeInference:
                case Service1.FailureMode:
                case Service1.Oldest2:
                case Service1.NodeType:
                case Service1.TypeUri:
                case Service1.DomainLength:
                case Service1.AttributeRole:
                case Service1.LeafFlag:
                case Service1.SizeOfData:
                case Service1.LockedValue:
                case Service1.LoginButton:
                case Service1.ByNavigation:
                case Service1.RowSize:
                case Service1.FJobDetail:
                case Service1.WriteEvents:
                case Service1.AliasManager:
                case Service1.OffsetComparer:
                case Service1.ClusterDnsJson:
                case Service1.SeqRange1:
                case Service1.NewBody:
                case Service1.ParentModels:
                case Service1.WhereClause:
                case Service1.OpBytes:
                case Service1.ReadBatchSize:
                case Service1.Coordinates:
                case Service1.Name107: 
                case Service1.Resolvers:
                case Service1.Installers:
                case Service1.FlagFrozen:
                case Service1.Transform:
                case Service1.AnyOperand:
                case Service1.PlatformTags:
                case Service1.Annotation:
                case Service1.FInlSpec:
                case Service1.BasicName: 
                case Service1.Name117: 
                case Service1.BodyResult:
                case Service1.PercentSign: 
                case Service1.WritesQueue:
                case Service1.BarWaiter:
                case Service1.NoChange:
                // This also catches any Service1 value not named here, so such values end without
                // calling a helper.
                default:
					break;
			}
		}

        /// <summary>
        /// Reached only when ResetDatabase gets Service1.Implementation.
        /// </summary>
        private static void TestMethod(int ViewModelType)
        {
        }

        /// <summary>
        /// Reached only when ResetDatabase gets Service1.UselessOption1.
        /// </summary>
        private static void FileDelete(int OrderDate)
        {
        }

        /// <summary>
        /// Reached only when ResetDatabase gets Service1.SchemaChngd.
        /// </summary>
        private static void FeatureSetup(int ParentTreeView)
        {
        }
    }
}
