@echo off
rem Updater.exe runs this from the admin's folder once ATC Admin.exe has exited, then starts the admin
rem again. The admin unpacked the release's admin.zip into Update\ (AdminUpdater.GetSoftwareUpdate):
rem its files replace the admin's own.
xcopy "Update\*" ".\" /e /y
