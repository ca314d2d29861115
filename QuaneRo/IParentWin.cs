namespace QuaneRo
{
    /// <summary>
    /// A page that MainWindow shows through MenuChange; it is handed the window that shows it.
    /// </summary>
    public interface IParentWin
    {
        MainWindow ParentWindow { get; set; }
    }
}
