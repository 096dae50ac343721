/*
 * Lists the alert kinds and the actions that create, update or remove an alert.
 */
namespace ATCGUI.BusinessClasses
{
  public enum AlertTypes
  {
    ServiceTimeDeltaWarning,
    ServiceTimeDeltaError,
    ExternalDuplicateColorTag,
  }

  public enum AlertUpdateAction
  {
    CreateIfNotExists,
    CreateOrUpdateIfExists,
    Remove,
  }
}
