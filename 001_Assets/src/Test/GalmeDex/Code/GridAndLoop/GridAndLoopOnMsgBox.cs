// The grid of a product's comments in the message box; EditorTool fills the items through onInitializeItem.
public class GridAndLoopOnMsgBox : GridAndLoopBase
{
    public static GridAndLoopOnMsgBox Instance;

    void Awake()
    {
        Instance = this;
    }
}
