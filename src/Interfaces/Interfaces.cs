namespace Eco.Welbeto.Interfaces
{
    /// <summary>
    /// Called by CoreDirector while the server initializes the plugins.
    /// </summary>
    public interface IWelbetoPreInit
    {
        void OnPreInit();
    }

    /// <summary>
    /// Called by CoreDirector once the server has initialized every plugin.
    /// </summary>
    public interface IWelbetoPostInit
    {
        void OnPostInit();
    }
}
