@echo off
rem Updater.exe runs this from the admin's folder once ATC Admin.exe has exited, then starts the admin
rem again. The admin unpacked admin.zip (the update) into this folder itself before it exited
rem (AdminUpdater.GetSoftwareUpdate): its files are already in place and nothing is left to copy.
