/*
 * Int enum with three consecutive values, 0 through 2.
 */
namespace FlexCel.Render
{
	enum RectangleTool : int
    {
        PrivateMeta = 0, 
        EpochNumber = 1, 
        EmitEnabled = 2
    }
}
