namespace XamlEditor
{
    /// <summary>
    /// The main tab shown: the source text, the Xml tree or the 3D model view.
    /// </summary>
    public enum CurrentView
    {
        Source,
        Xml,
        Model
    }
}
