namespace Eco.Welbeto.Helpers
{
    public static class IO
    {
        /// <summary>
        /// Creates the module's folder when it is missing; true when it was there already.
        /// </summary>
        public static bool ModuleDirectoryExistsCreate(string folder, string module)
        {
            if (Directory.Exists(folder))
                return true;

            Directory.CreateDirectory(folder);
            Textual.WriteLine(Textual.LocalizeFormat("{0}: created the folder {1}", module, folder), true);
            return false;
        }
    }
}
