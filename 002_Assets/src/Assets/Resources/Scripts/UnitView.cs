/// <summary>
/// Pairs a UnitData with a boolean flag, both set once by the constructor.
/// </summary>
public class UnitView
{
    public UnitData ud;
    public bool isShow;
    public UnitView(UnitData _ud, bool _isShow)
    {
        ud = _ud;
        isShow = _isShow;
    }
}
