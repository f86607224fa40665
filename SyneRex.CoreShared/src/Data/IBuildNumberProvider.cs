namespace SyneRex.CoreShared.Data
{
    /// <summary>
    /// Supplies the app build version text, which ApiClient sends in its "client" header, and a
    /// numeric build number.
    /// </summary>
    public interface IBuildNumberProvider
    {
        string GetBuildVersion();

        int GetBuildNumber();
    }
}
