/*
 * A DynamicUtils carrying two ints and reporting EmptyArguments as its StrictMode. Two instances
 * match only when the base test passes, the other object is a TwoController, and both ints are
 * equal to their counterparts.
 */
namespace FlexCel.Core
{
	internal class TwoController: DynamicUtils
	{
		internal int ButtonOk;
		internal int BlobNotFound;

		internal TwoController(int ScanAndOrder, int MaxBatchSize):base(0)
		{
			ButtonOk = ScanAndOrder;	
			BlobNotFound = MaxBatchSize;	
		}

        internal override OperationType StrictMode 
        { 
            get { return OperationType.EmptyArguments; } 
        }

        internal override bool TestSetByName(Matcher RequestTracing)
        {
            if (!base.TestSetByName(RequestTracing)) return false;

            TwoController oh = RequestTracing as TwoController;
            if (oh == null) return false;
            
            if (oh.ButtonOk != ButtonOk || oh.BlobNotFound != BlobNotFound) 
                return false;
            return true;
        }

	}
}
