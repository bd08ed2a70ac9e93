/*
 * Sends a record kind to a handler that receives only the record's length. The same namespace also
 * defines a small class that pairs a text layer with a text writer.
 */
using System.IO;
using System;
using System.Drawing.Imaging;
using System.Resources;

namespace FlexCel.Render
{
    internal class XmlFormatter
    {
        public void TestAndInNotIn(byte[] data, FlexCel.Core.ScaleFactor scale)
        {
        }
        /// <summary>
        /// Only KeyFilter, ParentModels and RegexCache reach a helper, and each of them is given
        /// the length alone.
        /// </summary>
        private static void FillDefaults(MARGINS kind, Int64 offset, int length)
        {
            switch (kind)
            {
                case MARGINS.KeyFilter:
                    BoxIfNeeded(length);
                    return;
                case MARGINS.ParentModels:
                    UnsetPrelight(length);
                    return;
                case MARGINS.RegexCache:
                    UpdateContents(length);
                    return;

                // These stacked empty labels share the single return at the end, so each kind
                // listed from here to GenderRow leaves without any work. A kind that is not named
                // anywhere in the switch also drops out of it, and the method returns the same
                // way.
                case MARGINS.LineStrings:

                case MARGINS.SslStream:

                case MARGINS.AChain:

                case MARGINS.NoBuffering:

                case MARGINS.SocketError:

                case MARGINS.TimerThread:

                case MARGINS.RedLevels:

                case MARGINS.InsertLock:

                case MARGINS.Allocations:

                case MARGINS.ClientProcess:

                case MARGINS.VisibleObjects:

                case MARGINS.IfNoneMatch:

                case MARGINS.AclWrite:

                case MARGINS.SearchForNode:

                case MARGINS.NegativeOne:

                case MARGINS.RandomPart:

                case MARGINS.DwLowDateTime:

                case MARGINS.Geolocator:

                case MARGINS.NonPublic:

                case MARGINS.ExtraEmpty:

                case MARGINS.HandledEof:

                case MARGINS.RequestResults:

                case MARGINS.AllUpper:

                case MARGINS.WrittenBytes:

                case MARGINS.STATIC:

                case MARGINS.CbLines:

                case MARGINS.Event7prepare:

                case MARGINS.TypeKW:

                case MARGINS.Deserializer:

                case MARGINS.SendSignal:

                case MARGINS.ResultSet:

                case MARGINS.Dropdown:

                case MARGINS.SetMemberCall:

                case MARGINS.FNoDbgInfo:

                case MARGINS.NonceElement:

                case MARGINS.OverlayStatic:

                case MARGINS.CompileLock:

                case MARGINS.EditorOptions:

                case MARGINS.TheInvoker:

                case MARGINS.HmacSha384:

                case MARGINS.HasErrors:

                case MARGINS.TheRelativeUrl:

                case MARGINS.NoResponse:

                case MARGINS.IsIndexer:

                case MARGINS.FakeDnsCmd:

                case MARGINS.ModelChildren:

                case MARGINS.AngleValue:

                case MARGINS.ReadInt:

                case MARGINS.SizeArguments:

                case MARGINS.ThisParam:

                case MARGINS.RunUpgrade:

                case MARGINS.TestMethod:

                case MARGINS.DockBarTop:

                case MARGINS.InSingleQuote:

                case MARGINS.ReadQuery:

                case MARGINS.Creator:

                case MARGINS.ValuesSet:

                case MARGINS.NoRepeat:

                case MARGINS.CenterOffset:

                case MARGINS.StateVariables:

                case MARGINS.NameEscaped:

                case MARGINS.PositionStack:

                case MARGINS.ActionQueue:

                case MARGINS.LastWritten:

                case MARGINS.RecurSym:

                case MARGINS.Label7:

                case MARGINS.RedirectMethod:

                case MARGINS.CcRecipient:

                case MARGINS.Relaxed:

                case MARGINS.WebmasterTools:

                case MARGINS.SetKW:

                case MARGINS.BodyExpression:

                case MARGINS.Breakpoints:

                case MARGINS.RenderControl:

                case MARGINS.JoinSelector:

                case MARGINS.ForkedReader:

                case MARGINS.Partition:

                case MARGINS.CharRight:

                case MARGINS.SnOmapFromSrc:

                case MARGINS.CurrentMethod:

                case MARGINS.Label6:

                case MARGINS.ProxyFactory:

                case MARGINS.VimRaw:

                case MARGINS.ImagePath:

                case MARGINS.PUBLIC:

                case MARGINS.Nanosecond:

                case MARGINS.TcpEndpoint:

                case MARGINS.Completion:

                case MARGINS.SetOnly:

                case MARGINS.XmlOpenEndTag:

                case MARGINS.SessionCount:

                case MARGINS.StatsPeriod:

                case MARGINS.HandlePadding:

                case MARGINS.HorzPadding:

                case MARGINS.HiddenProperty:

                case MARGINS.PreviousCount:

                case MARGINS.Payment:

                case MARGINS.STACKALLOC:

                case MARGINS.FakeDnsIpsCmd:

                case MARGINS.FSignaler:

                case MARGINS.LastPunct:

                case MARGINS.Modulo:

                case MARGINS.InvalidHubMode:

                case MARGINS.Label8:

                case MARGINS.StdLib:

                case MARGINS.Nextpage:

                case MARGINS.Percentile:

                case MARGINS.ParamTypes:

                case MARGINS.AddToCatalog:

                case MARGINS.PromptTags:

                case MARGINS.LazyGrid:

                case MARGINS.CurrentCall:

                case MARGINS.TypeSystem:

                case MARGINS.Label9:

                case MARGINS.ThePattern:

                case MARGINS.QueryString:

                case MARGINS.HTLEFT:

                case MARGINS.VersionStacks:

                case MARGINS.GenderRow:
                    return;
            }
        }

        private static void BoxIfNeeded(int alignment)
        {
        }

        private static void UnsetPrelight(int uSize)
        {
        }

        private static void UpdateContents(int iEvent)
        {
        }
    }

    /// <summary>
    /// Stores a text layer and a writer exactly as they are passed to the constructor; it neither
    /// checks nor disposes either one.
    /// </summary>
    internal class FakeResolver
    {
        internal TextLayer AliasKeyword;
        internal TextWriter CurrentHandler;
        internal FakeResolver(TextLayer layer, TextWriter writer)
        {
            AliasKeyword = layer;
            CurrentHandler = writer;
        }
    }
}
