using System;
using System.IO;
using Mono.Data.Sqlite;
using Privolix.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Privolix.Tests
{
    /// <summary>
    /// Starts the framework as a program would, in a new empty folder with no hidden store.
    /// </summary>
    internal static class TestStore
    {
        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "privolix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            return folder;
        }

        internal static FrameworkController NewController()
        {
            NewFolder();
            Cleanup();
            return new FrameworkController();
        }

        /// <summary>Removes the hidden store a test wrote, so no later program finds it.</summary>
        internal static void Cleanup()
        {
            File.Delete(FrameworkConstants.StoreBackupLocation);
        }

        internal static string VisibleStorePath
        {
            get { return Path.Combine(FrameworkController.GetFrameworkFolder(), "Privolix.Store.dll"); }
        }

        /// <summary>
        /// Runs SQL straight on a store file, as when a store loses its data; the values are its
        /// parameters @p0, @p1, ...
        /// </summary>
        internal static void Execute(string storePath, string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + storePath))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int index = 0; index < values.Length; index++)
                    {
                        command.Parameters.AddWithValue("@p" + index, values[index]);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>An update of the given files, each split in packets of the given sizes.</summary>
        internal static UpdateDefinition NewUpdate(Guid product, Version version, params int[] packetsPerFile)
        {
            UpdateDefinition update = new UpdateDefinition();
            update.UpdateGuid = Guid.NewGuid();
            update.ProductGuid = product;
            update.ProductVersion = version;
            update.UpdateFiles = new UpdateFile[packetsPerFile.Length];
            for (int file = 0; file < packetsPerFile.Length; file++)
            {
                UpdateFile updateFile = new UpdateFile();
                updateFile.FileGuid = Guid.NewGuid();
                updateFile.FileName = "file" + file + ".bin";
                updateFile.Packets = new UpdatePacket[packetsPerFile[file]];
                for (int packet = 0; packet < packetsPerFile[file]; packet++)
                {
                    updateFile.Packets[packet] = new UpdatePacket();
                    updateFile.Packets[packet].PacketGuid = Guid.NewGuid();
                    updateFile.Packets[packet].Position = packet + 1;
                }
                update.UpdateFiles[file] = updateFile;
            }
            return update;
        }
    }
}
