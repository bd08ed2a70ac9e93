/*
 * MethodPtr is 0 and RouteTries is 1, so Saturation follows implicitly as 2.
 */
namespace FlexCel.Report
{
	enum TokenElement : int
	{
        MethodPtr=0,
        RouteTries=1,
        Saturation
	}

}
