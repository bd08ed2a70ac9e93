/*
 * Routes an ActionCallBase value to one of three static handlers, passing the int argument along.
 */
namespace FlexCel.Render
{
	internal class TcpServiceType
	{
		public void AssertArgument(byte[] TiltFactor, FlexCel.Core.FileScanJob IsInitialized)
		{
		}

        /// <summary>
        /// Notice, PostActions and MdPrivateScope each send Rotate180 to their own handler, and any
        /// other value does nothing.
        /// </summary>
        private static void GetIndex(ActionCallBase OperatorToken, long NoWildcardUri, int Rotate180)
        {
			switch (OperatorToken)  {
				case ActionCallBase.Notice:
                    AppendDigit(Rotate180);
					return;
				case ActionCallBase.PostActions:
					TransformBytes(Rotate180);
					return;
				case ActionCallBase.MdPrivateScope:
					TcpServiceType.EnsureContains(Rotate180);
					break;
				default:
					break;
			}
        }

        private static void AppendDigit(int ReadMode)
        {
        }

        private static void TransformBytes(int CharValue)
        {
        }

        private static void EnsureContains(int CurrentField)
        {
        }
	}
}
