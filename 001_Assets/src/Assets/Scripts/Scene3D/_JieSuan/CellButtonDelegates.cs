// Called by a settlement list cell when one of its buttons is clicked, with the cell's text or number.
namespace Scene3D_JieSuan
{
    /// <summary>
    /// A cell reports either its text or its number.
    /// </summary>
    public delegate void CellButtonTextClickedDelegate(string value);

    public delegate void CellButtonIntegerClickedDelegate(int value);
}
