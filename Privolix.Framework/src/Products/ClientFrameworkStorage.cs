using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Privolix.Framework.Products
{
    #region class ClientFrameworkStorage

    /// <summary>
    /// The client's isolated storage, where each downloaded update is kept as
    /// <c>product/update/update.upd</c>.
    /// </summary>
    public static class ClientFrameworkStorage
    {
        #region class definition
        /// <summary>
        /// Extension of a downloaded update's file.
        /// </summary>
        private const string m_UpdateFileExtension = ".upd";
        #endregion class definition

        #region static methods
        /// <summary>
        /// Opens the user's isolated storage of the client; the caller disposes it.
        /// </summary>
        public static IsolatedStorageFile GetIsolatedStorage()
        {
            return IsolatedStorageFile.GetUserStoreForAssembly();
        }

        /// <summary>
        /// Gets the folder of an update in the storage, creating it when absent.
        /// </summary>
        /// <returns>The folder's path in the storage</returns>
        public static string GetOrCreateFolderForUpdate(Guid productUid, Guid updateUid, IsolatedStorageFile storage)
        {
            string folder = Path.Combine(FrameworkConstants.ConvertGuidToString(productUid), FrameworkConstants.ConvertGuidToString(updateUid));
            storage.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Gets the path in the storage of an update's downloaded file.
        /// </summary>
        public static string GenerateDownloadedUpdatePath(string relativeUpdatePath, Guid updateUid)
        {
            return Path.Combine(relativeUpdatePath, FrameworkConstants.ConvertGuidToString(updateUid) + m_UpdateFileExtension);
        }

        /// <summary>
        /// Gets whether a downloaded file is in the storage.
        /// </summary>
        public static bool DoesDownloadFileExist(string filePath, IsolatedStorageFile storage)
        {
            return storage.FileExists(filePath);
        }

        /// <summary>
        /// Deletes a file from the storage.
        /// </summary>
        /// <param name="filePath">Path in the storage</param>
        /// <param name="storage">The storage</param>
        /// <param name="throwOnError">False to ignore a file that can't be deleted</param>
        public static void DeleteFile(string filePath, IsolatedStorageFile storage, bool throwOnError)
        {
            try
            {
                storage.DeleteFile(filePath);
            }
            catch (IsolatedStorageException)
            {
                if (throwOnError)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Empties the client's isolated storage.
        /// </summary>
        public static void DeleteAllIsolatedStorage()
        {
            using (IsolatedStorageFile storage = GetIsolatedStorage())
            {
                storage.Remove();
            }
        }
        #endregion static methods
    }

    #endregion class ClientFrameworkStorage
}
