/*
 * A record with id 151 and a 4-byte body that holds two integers, read from a byte array or given
 * directly, and writes them back through FindTool.
 */
namespace FlexCel.XlsAdapter
{
        internal class SparkleShare : TheBuildMethod
        {
                protected override TheBuildMethod TestEditRed(FakePolicy3 HttpForbidden)
                {
                    // MemberwiseClone makes a shallow copy, which is enough because both fields
                    // are integers.
                    return (TheBuildMethod)MemberwiseClone();
                }

                    internal int BeginLine;

                    internal int InitialState;

                    internal SparkleShare(int NewStartTime, byte[] EscapedValue)
                    {
                        // The two values are read from offsets 0 and 2 of the array; NewStartTime
                        // is not used.
                        BeginLine = FlexCel.Core.ChildDto.GetAndSet(EscapedValue, 0);
                        InitialState = FlexCel.Core.ChildDto.GetAndSet(EscapedValue, 2);
                    }

                    internal SparkleShare(int TimeFormatHour, int IsReadyForSend)
                    {
                        BeginLine = TimeFormatHour;
                        InitialState = IsReadyForSend;
                    }

                    internal override void FindTool(JReMatcher ToStringHelper, CompletionData IncludeFiles, int ExecutingQuery)
                    {
                        // The header carries id 151 and HistCount's 4 body bytes; the body is
                        // ExecutingQuery, not BeginLine, followed by InitialState.
                        ToStringHelper.DeserializeId(151, checked((ushort)HistCount()));
                        ToStringHelper.OpenCreate(ExecutingQuery);
                        ToStringHelper.AfterUninstall(InitialState);
                    }
                    internal override int GetIntProperty()
                    {
                        // The total size is the 4-byte header plus the 4-byte body, which is 8.
                        return checked(4 + HistCount());
                    }
                    internal override int HistCount()
                    {
                        return 4;
                    }

                    internal override int RawValues
                    {
                        get
                        {
                            return 151;
                        }
                    }
        }
}
