namespace Designer3DLib.CustomServices
{
    /// <summary>
    /// Non-generic form so it can be declared in XAML.
    /// </summary>
    public class PropertyProxy : PropertyProxy<object>
    {
    }
}
