namespace GalvaRia.UI
{
    /// <summary>
    /// Resources for XAML bindings. QuitDlg and ProblemItemsDlgViewModel alias it as BR; no binding
    /// reads a member of it yet, so it holds none.
    /// </summary>
    internal static class BindingResources
    {
    }
}
