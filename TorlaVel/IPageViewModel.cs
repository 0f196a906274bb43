namespace TorlaVel
{
    /// <summary>
    /// A page the main window shows: its name and a refresh of the card status it displays.
    /// </summary>
    public interface IPageViewModel
    {
        string Name { get; }
        void refreshCardStatus();
    }
}
