/*
 * Forwards its constructor arguments to HexFixture and adds HexToBytes, a membership test over
 * DockingManager values.
 */
namespace FlexCel.XlsAdapter
{
        internal class Interval : HexFixture
        {
            internal Interval(int JsonEncode, byte[] ExampleUrl, BindingInit AddressExample)
                : base(JsonEncode, ExampleUrl, AddressExample)
            {
            }

            internal static bool HexToBytes(int HasParams)
            {
                // The int is cast to DockingManager and checked against twelve members, each
                // returning true.
                switch ((DockingManager)HasParams)
                {
                    case DockingManager.VerFEMajor:
                        return true;

                    case DockingManager.SnTokenRidMap:
                        return true;

                    case DockingManager.Offsets:
                        return true;

                    case DockingManager.KEYWORD:
                        return true;

                    case DockingManager.SnXdata:
                        return true;

                    case DockingManager.CreditedAmount:
                        return true;

                    case DockingManager.FullMutex:
                        return true;

                    case DockingManager.MidpointsDepth:
                        return true;

                    case DockingManager.LockObj:
                        return true;

                    case DockingManager.WowBuffer:
                        return true;

                    case DockingManager.Observations:
                        return true;

                    case DockingManager.Persisted:
                        return true;

                }
                // Any other value returns false without an exception, since casting an int to an
                // enum does not check that it names a member.
                return false;
            }

        }
}
