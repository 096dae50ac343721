/*
 * Declares the callback used to report an error with a given sound file.
 */
namespace ATCGUI.BusinessClasses
{
  public delegate void SoundMonitorErrorDelegate(AlriTra.Common.SoundFiles fileName, string errorDescription);
}
