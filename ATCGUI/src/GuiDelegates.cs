/*
 * Declares shared GUI callback signatures and a struct that holds camera and drawer counts plus a
 * drawer position array.
 */
using System.Collections.Generic;

namespace ATCGUI
{
  public delegate void QuestionDelegate(object sender, bool response);
  public delegate void ShutdownDelegate(DranoRio.ShutdownOptions response);
  public delegate void StringDelegate(object sender, string text);
  public delegate string ValidationErrorDelegate(object sender, string propertyName);

  /// <summary>
  /// DrawerPositionArray is a reference, so copies of this struct share the same array.
  /// </summary>
  public struct SystemDefinition
  {
    public int nCameras;
    public int nDrawers;
    public int[] DrawerPositionArray;
  }
}
