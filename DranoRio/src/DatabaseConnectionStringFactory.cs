/*
 * Reads the encrypted database password from the first line of the password file, decrypts it, and
 * builds SQL Server and Entity Framework connection strings around it. VerifyDatabasePassword
 * keeps a backup copy of the password file. When the file cannot be read or decrypted, it sets the
 * current file aside and restores the backup. CreateDatabaseConnection calls
 * CreateSqlDatabaseConnection, which calls GetDecryptedPassword. Both builders log any exception
 * and return null instead of throwing.
 */
using Common;
using AlriTra.Common;
using System;
using System.Data.EntityClient;
using System.Data.SqlClient;
using System.IO;

namespace DranoRio
{
    public static class DatabaseConnectionStringFactory
    {
        /// <summary>
        /// The backup path is the password file name plus ".backup", so like the password file it
        /// resolves against the current working directory.
        /// </summary>
        private static readonly string BackupFile = String.Format("{0}.backup", WpfConsts.PasswordFile);

        // We don't have a good way to check if the password file is corrupt.
        // Keep a backup for when we need it.
        public static void VerifyDatabasePassword()
        {
            try
            {
                // The backup is taken only once, from whatever the password file holds on the
                // first call where no backup exists yet.
                if (!File.Exists(BackupFile) && File.Exists(WpfConsts.PasswordFile))
                {
                    Log.Write(Log.Type.SYSTEM, "Creating backup {0} file.", WpfConsts.PasswordFile);
                    File.Copy(WpfConsts.PasswordFile, BackupFile);
                }

                using (StreamReader passwordFileReader = new StreamReader(WpfConsts.PasswordFile))
                {
                    string password = passwordFileReader.ReadLine();
                    if (!string.IsNullOrEmpty(password))
                    {
                        // The decrypted value is discarded; this call only checks that decryption
                        // does not throw.
                        Encryption.DesDecrypt(password);
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to load the database password.  Attempt to load from backup: {0}", ex);
            }

            // Reached when reading or decryption threw, or when the first line is empty or
            // missing.
            Log.Write(Log.Type.ERROR, "Failed to load the database password.  Attempt to load from backup.");
            if (File.Exists(BackupFile))
            {
                if (File.Exists(WpfConsts.PasswordFile))
                {
                    // The current file is renamed with a tick-count suffix rather than deleted, so
                    // the File.Copy below does not fail on an existing target.
                    File.Move(WpfConsts.PasswordFile, WpfConsts.PasswordFile + DateTime.Now.Ticks.ToString());
                }

                File.Copy(BackupFile, WpfConsts.PasswordFile);
            }
        }

        public static string GetDecryptedPassword()
        {
            string password = null;
            using (StreamReader passwordFileReader = new StreamReader(WpfConsts.PasswordFile))
            {
                string encryptedPassword = passwordFileReader.ReadLine();
                // An empty file or empty first line leaves the result null, while a missing file
                // throws from the StreamReader constructor.
                if (!string.IsNullOrEmpty(encryptedPassword))
                {
                    password = Encryption.DesDecrypt(encryptedPassword);
                }
            }

            return password;
        }

        public static string CreateDatabaseConnection(string entityName)
        {
            try
            {
                string SqlCS = CreateSqlDatabaseConnection();

                //Setup the connection string for Entity Framework
                EntityConnectionStringBuilder ateFramework = new EntityConnectionStringBuilder
                {
                    Provider = "System.Data.SqlClient",
                    ProviderConnectionString = SqlCS,
                    Metadata = @"res://*/AtcBox.csdl|res://*/AtcBox.ssdl| res://*/AtcBox.msl"
                };

                // The Entity Framework string embeds the SQL string as its provider connection
                // string and points at the AtcBox model metadata resources.
                return ateFramework.ToString();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "GUI: CreateDatabaseConnection failed! {0}", ex);
            }
            return null;
        }

        public static string CreateSqlDatabaseConnection()
        {

            try
            {
                SqlConnectionStringBuilder sqlcsb = new SqlConnectionStringBuilder
                {
                    DataSource = @"localhost\SQLEXPRESS",
                    InitialCatalog = "ATC-Box",
                    UserID = "ATC",
                    MultipleActiveResultSets = true,
                    Password = GetDecryptedPassword()

                };

                return sqlcsb.ToString();

            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "GUI: CreateDatabaseConnection failed! {0}", ex);
            }
            return null;
        }

    }
}
