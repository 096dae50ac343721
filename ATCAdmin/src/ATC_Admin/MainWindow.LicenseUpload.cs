/*
 * Uploads a license file. The user picks an XML file, files over 500000 bytes are rejected, and
 * the file is zipped in memory under its bare file name. The archive is then sent to the service
 * as the License file type along with the current employee's id, and the outcome is shown in a
 * message box.
 */
using System.Windows;

namespace ATC_Admin
{
    public partial class MainWindow
    {
        private void OnLicenseUploadClick(object sender, RoutedEventArgs e)
        {
            AlriTra.Common.Log.Write("User input");

            var fileToUpload = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".xml",
                Filter = "XML Files|*.xml",
                RestoreDirectory = true
            };

            var result = fileToUpload.ShowDialog();

            if (result == true)
            {
                var fileToUploadInfo = new System.IO.FileInfo(fileToUpload.FileName);
                // The limit is 500000 bytes, which is about 488 KiB.
                if (fileToUploadInfo.Length > 500000)
                {
                    AlriTra.Common.Log.Write("Selected file too large: {0}", fileToUpload.FileName);

                    System.Windows.MessageBox.Show(Common.Resources.GUIStrings.FileTooLarge, "", System.Windows.MessageBoxButton.OK);

                    return;
                }

                using (var zipOutStream = new System.IO.MemoryStream())
                {
                    AlriTra.Common.Log.Write("Uploading Starting: {0}", fileToUpload.FileName);

                    try
                    {
                        // The archive name is only a label. Save writes the zip into the memory
                        // stream, not to disk.
                        using (var zipper = new Ionic.Zip.ZipFile("license.zip"))
                        {
                            // The entry is stored under SafeFileName, so no directory path goes
                            // into the zip.
                            zipper.AddFile(fileToUpload.FileName).FileName = fileToUpload.SafeFileName;
                            zipper.Save(zipOutStream);

                        }

                        mMediator.mAdminUpdater.UploadFiles(
                            AlriTra.Common.FileTypes.License,
                            new AtcAdminDatabase.SystemStreamUploadData
                            {
                                StreamData = zipOutStream,
                                CurrentEmployeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id
                            });

                        AlriTra.Common.Log.Write("Uploading Complete: {0}", fileToUpload.FileName);

                        System.Windows.MessageBox.Show(Common.Resources.GUIStrings.FileUploadComplete);
                    }
                    catch (System.Exception ex)
                    {
                        AlriTra.Common.Log.Write(ex);

                        System.Windows.MessageBox.Show(Common.Resources.GUIStrings.FileLoadFail);
                    }
                }
            }
            else
            {
                AlriTra.Common.Log.Write("User Cancelled");
            }
        }
    }
}
