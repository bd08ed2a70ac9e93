/*
 * Int enum with three consecutive values, 0 through 2.
 */
namespace FlexCel.Pdf
{
	internal enum ReduceProduct : int
    {
        FnDo18 = 0,
        Locator = 1,
        ContentType = 2
    }
}
