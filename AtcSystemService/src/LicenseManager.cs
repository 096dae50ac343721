/*
 * Keeps one shared license object loaded from a license directory, refreshing it on a background
 * worker and reading it under a lock on that same object. The worker's completion handler logs any
 * load error, then unhooks and disposes the worker. Serial-number lookups gather source file names
 * from all four device groups of every feature, and validation loads each named file separately
 * and deletes the whole set if any file fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common;
using System.IO;
using AlriTra.Common;

namespace AtcSystemService
{
    public class LicenseManager
    {
        /// <summary>
        /// This object is both the license data and the lock that Refresh and
        /// GetAssociatedFileNames share, so a lookup never runs during a half-finished load.
        /// </summary>
        public Level5License mLicenses;
        readonly DirectoryInfo mFilePath;

        public LicenseManager(DirectoryInfo filePath)
        {
            mLicenses = new Level5License();
            mFilePath = filePath;
        }

        /// <summary>
        /// Returns at once while the load runs on a thread-pool thread, so a caller reading
        /// straight after may still get the previous data or wait on the lock.
        /// </summary>
        public void RefreshInBackground()
        {
            var refresh2 = new BackgroundWorker();
            refresh2.DoWork += Refresh;
            refresh2.RunWorkerCompleted += OnBackgroundRefreshCompleted;
            refresh2.RunWorkerAsync();
        }

        /// <summary>
        /// An exception thrown in Refresh arrives here as e.Error instead of propagating, so it is
        /// only logged.
        /// </summary>
        void OnBackgroundRefreshCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null)
            {
                if (e.Error != null)
                {
                    Log.Write(Log.Type.EXP, e.Error);
                }
            }

            var b = sender as BackgroundWorker;
            if (b != null)
            {
                b.DoWork -= Refresh;
                b.RunWorkerCompleted -= OnBackgroundRefreshCompleted;
                b.Dispose();
            }
        }

        void Refresh(object sender, DoWorkEventArgs e)
        {
            lock (mLicenses)
            {
                mLicenses.LoadFromFilePath(mFilePath);
                Log.Write(mLicenses.LogInfo());
            }
        }

        public List<DirectoryInfo> GetAssociatedFileNames(string serialNumber)
        {
            var fileNames = new List<string>();

            lock (mLicenses)
            {
                foreach (var feature in mLicenses.Features)
                {
                    if (feature.ActiveDevices != null)
                    {
                        // A device matches when its own serial or any serial it was transferred
                        // from equals the argument, ignoring case; a device "ABC" transferred from
                        // "xyz" matches a query for "XYZ".
                        fileNames.AddRange(feature.ActiveDevices.Where(d => string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) || (d.TransferredFrom != null && d.TransferredFrom.Any(t => string.Equals(t, serialNumber, StringComparison.OrdinalIgnoreCase)))).Select(d => d.SourceFileName));
                    }

                    if (feature.ExpiredDevices != null)
                    {
                        fileNames.AddRange(feature.ExpiredDevices.Where(d => string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) || (d.TransferredFrom != null && d.TransferredFrom.Any(t => string.Equals(t, serialNumber, StringComparison.OrdinalIgnoreCase)))).Select(d => d.SourceFileName));
                    }

                    if (feature.InactiveDevices != null)
                    {
                        fileNames.AddRange(feature.InactiveDevices.Where(d => string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) || (d.TransferredFrom != null && d.TransferredFrom.Any(t => string.Equals(t, serialNumber, StringComparison.OrdinalIgnoreCase)))).Select(d => d.SourceFileName));
                    }

                    if (feature.InvalidKeyDevices != null)
                    {
                        fileNames.AddRange(feature.InvalidKeyDevices.Where(d => string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) || (d.TransferredFrom != null && d.TransferredFrom.Any(t => string.Equals(t, serialNumber, StringComparison.OrdinalIgnoreCase)))).Select(d => d.SourceFileName));
                    }
                }
            }

            // Several features can name the same file, so duplicates are removed before the names
            // become paths under the license directory.
            fileNames = fileNames.Distinct().ToList();
            Log.Write("Detected {0} license files associated with serial number {1}", fileNames.Count(), serialNumber);
            return fileNames.Select(f => new DirectoryInfo(Path.Combine(mFilePath.FullName, f))).ToList();
        }

        /// <summary>
        /// Every file is checked before any is deleted, so one bad file among three gets logged and
        /// then all three are deleted; an empty list returns true.
        /// </summary>
        public bool ValidateFiles(List<string> filenames)
        {
            var pass = true;
            foreach (var filename in filenames)
            {
                if (!IsValidFile(filename))
                {
                    Log.Write(Log.Type.EXP, "Bad license file detected: {0}", filename);
                    pass = false;
                }
            }

            if (!pass)
            {
                Log.Write(Log.Type.EXP, "At least one of the license files were bad so delete them all");
                foreach (var filename in filenames)
                {
                    try
                    {
                        Log.Write(Log.Type.EXP, "Deleting: {0}", filename);
                        // Only the file name part is used, so the file is always taken from the
                        // license directory.
                        File.Delete(Path.Combine(mFilePath.FullName, Path.GetFileName(filename)));
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.EXP, "Failed but continuing: {0} - {1}", filename, ex);
                    }
                }
            }
            return pass;
        }

        bool IsValidFile(string filename)
        {
            var result = false;
            var shortFilename = Path.GetFileName(filename);
            var testLicense = new Level5License();
            try
            {
                testLicense.LoadFromFile(new DirectoryInfo(Path.Combine(mFilePath.FullName, shortFilename)));
                // A file passes only if it loads without throwing and yields at least one feature.
                result = testLicense.Features.Count() > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return result;
        }
    }
}
