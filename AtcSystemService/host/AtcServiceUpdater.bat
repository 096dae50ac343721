@echo off
rem Updater.exe runs this from the service's folder once the service host has exited. The host
rem (or ServiceConfig's manual update) has unpacked the release's service.zip into Update\ : its
rem files replace the service's own, then Updater.exe starts the service again.
xcopy "Update\*" ".\" /e /y
