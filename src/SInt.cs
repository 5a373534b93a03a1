/// <summary>
/// An int kept behind SetValue and GetValue.
/// </summary>
public struct SInt
{
    private int _value;

    public void SetValue(int value)
    {
        _value = value;
    }

    public int GetValue()
    {
        return _value;
    }
}
