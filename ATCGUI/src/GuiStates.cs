/*
 * Declares the state and event enums for the system-definition, tool-training and training
 * workflows, plus the troubleshooting steps.
 */
namespace ATCGUI
{
  /// <summary>
  /// The explicit values fix each state's integer, so casts to and from int stay the same if
  /// members are reordered.
  /// </summary>
  public enum DefineSystemStates
  {
    Idle = 0,
    SelectBoxSize = 1,
    SelectDrawerConfiguration = 2,
    WaitForProcess = 3,
  }

  /// <summary>
  /// Internal, like the other training enums, so it is visible only within this assembly.
  /// </summary>
  internal enum ToolTrainingEvents
  {
    RetrainToolRequested,
  }

  internal enum ToolTrainingStates
  {
    Idle,
    CollectingAbsentSignature,
  }

  internal enum TrainingEvents
  {
    SilhouetteTuningRequested,
    DeleteAbsentSigsRequested,
    CollectAbsentSigsRequested,
    CollectPresentSigsRequested,
    CollectMorePresentSigs,
    WaitingForPresentSigs,
    ReadyForDrawerOpenPrompt,
    SuccessfullyTrained,
    Done,
    Error,
  }

  internal enum TrainingStates
  {
    Idle,
    TuningSilhouettes,
    DeletingAbsentSignatures,
    CollectingAbsentSignatures,
    CollectingPresentSignatures,
    PromptingForDrawerOpen,
    CheckingForMorePresent,
    ShowingTrainingComplete,
    Error,
  }

  public enum TroubleShootingSteps
  {
    Ping,
    TcpPing,
    TraceRoute,
  }
}
