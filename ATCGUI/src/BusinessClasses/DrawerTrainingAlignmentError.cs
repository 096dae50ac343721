using AlriTra.Common;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
  /// <summary>
  /// Raised only for training process, notifying the UI that the last (HW cmd) set of position/off-axis samples spanned
  /// more than a 1 mm variation; therefore, do not proceed with any results, return to Training state.
  /// </summary>
  public class DrawerTrainingAlignmentError : CompositePresentationEvent<TrainingAlignmentError>
  {
    /// <summary>
    /// Prism needs a parameterless constructor so the aggregator can create one shared instance of
    /// this event per type.
    /// </summary>
    public DrawerTrainingAlignmentError() : base()
    {
    }

  }
  
}
