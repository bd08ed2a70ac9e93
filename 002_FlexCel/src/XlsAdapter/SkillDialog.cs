/*
 * Keeps two MatchUtil lists. FullProperty receives every added cell and HttpProxy only cells added
 * with OptionValues true. Removal from HttpProxy depends on Cell.ReadMetadata(), and GetJobNames
 * renumbers only FullProperty.
 */
namespace FlexCel.XlsAdapter;

internal class SkillDialog
{
    private readonly CalendarEvent FullProperty = new();
    private readonly CalendarEvent HttpProxy = new();

    public void BuildToolBar(MatchUtil Cell)
    {
        // Removal is by equality and does nothing if the cell is absent.
        FullProperty.TestProjection(Cell);

        if (Cell.ReadMetadata())
        {
            HttpProxy.TestProjection(Cell);
        }
    }

    public void GetFormValue(MatchUtil NewCell, bool OptionValues)
    {
        FullProperty.DoResolveCore(NewCell);
        if (OptionValues)
        {
            HttpProxy.DoResolveCore(NewCell);
        }
    }

    public int PurgingStore => FullProperty.Javascript;
    public int ValueTwo => HttpProxy.Javascript;

    public MatchUtil DeleteIndex(int Index)
    {
        return HttpProxy[Index];
    }

    public MatchUtil EnumValue(int ListContains)
    {
        return FullProperty[ListContains];
    }

    public void GetJobNames()
    {
        FullProperty.TrimRight();
    }
}
