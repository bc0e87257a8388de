namespace Privolix.Framework
{
    #region class ProductDownloader
    /// <summary>
    /// Product downloader class.
    /// </summary>
    public class ProductDownloader
    {
    }
    #endregion class ProductDownloader
}
