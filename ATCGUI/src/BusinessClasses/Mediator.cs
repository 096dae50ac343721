/*
 * Declares the application's mediator events as empty subclasses of Prism's
 * CompositePresentationEvent<T>. Each class is the key passed to the event aggregator's GetEvent,
 * and T fixes the payload type that Publish accepts and subscribers receive, so publisher and
 * subscriber agree only through the class they both name. Thread dispatch, filtering and reference
 * keeping come from the base class and the Subscribe call, not from these classes. Events typed on
 * object carry no typed data, and several distinct events share MsgResponse, int or
 * SelectedToolTrainingData payloads.
 */
using AlriTra.Common;
using DranoRio;
using DranoRio.DisplayClasses;

using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// This is one of several MsgResponse events. A subscriber to this class never receives
    /// messages published on MediatorLockCmdResponse, MediatorReportBoxError or the other
    /// MsgResponse events.
    /// </summary>
    public class MediatorLogInComplete : CompositePresentationEvent<MsgResponse>
    {
    }

    public class MediatorLockCmdResponse : CompositePresentationEvent<MsgResponse>
    {
    }

    public class MediatorBoxStateChanged : CompositePresentationEvent<BoxStateMsg>
    {
    }

    /// <summary>
    /// This event carries a bool, while MediatorMiddlewareTrainingQuestion carries QuestionData.
    /// They share a name stem but are separate aggregator events.
    /// </summary>
    public class MediatorMiddlewareTrainingQuestionResponse : CompositePresentationEvent<bool>
    {
    }

    public class MediatorTrainDrawer : CompositePresentationEvent<TrainDrawerPayload>
    {
    }

    public class MediatorCancelTraining : CompositePresentationEvent<object>
    {
    }

    public class MediatorReadyForDrawerOpenPrompt : CompositePresentationEvent<object>
    {
    }

    public class MediatorTrainingStatusUpdate : CompositePresentationEvent<string>
    {
    }

    public class MediatorDrawerTrainingDataProcessed : CompositePresentationEvent<MsgResponse>
    {
    }

    public class MediatorAbsentSignaturesCollected : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// This event carries only an int, while MediatorCollectSelectedAbsentSignatures carries a
    /// SelectedToolTrainingData. The present-signature pair below follows the same split.
    /// </summary>
    public class MediatorCollectAbsentSignatures : CompositePresentationEvent<int>
    {
    }

    public class MediatorCollectSelectedAbsentSignatures : CompositePresentationEvent<SelectedToolTrainingData>
    {
    }

    public class MediatorCollectPresentSignatures : CompositePresentationEvent<int>
    {
    }

    public class MediatorCollectSelectedPresentSignatures : CompositePresentationEvent<SelectedToolTrainingData>
    {
    }

    public class MediatorTrainingComplete : CompositePresentationEvent<int>
    {
    }

    public class MediatorReportBoxError : CompositePresentationEvent<MsgResponse>
    {
    }

    public class MediatorReportSystemInitializationStatus : CompositePresentationEvent<MsgResponse>
    {
    }

    public class MediatorSystemInitialized : CompositePresentationEvent<object>
    {
    }

    public class MediatorPresentSigsAquired : CompositePresentationEvent<PresentSigAcquiredResponse>
    {
    }

    public class MediatorMiddlewareTrainingQuestion : CompositePresentationEvent<QuestionData>
    {
    }

    public class MediatorToolDetectionStates : CompositePresentationEvent<DrawerToolDetectionStates>
    {
    }

    public class MediatorChargerStatusUpdate : CompositePresentationEvent<ChargerStatus>
    {
    }
    public class MediatorChargerResponse : CompositePresentationEvent<ChargerResponse>
    {
    }
    
    public class MediatorLogoutComplete : CompositePresentationEvent<MsgResponse>
    {
    }

    public class MediatorIncompleteDrawerScan : CompositePresentationEvent<BadDrawerScanPayload>
    {
    }

    public class MediatorServicePasswordValid : CompositePresentationEvent<object>
    {
    }

    public class MediatorToleranceUpdated : CompositePresentationEvent<UpdateTolerancePayload>
    {
    }

    public class MediatorUpdateDefaultTolerance : CompositePresentationEvent<int>
    {
    }

    public class MediatorInputMonitorRequestedUnlock : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The payload is int?, so Publish may pass null and subscribers must check HasValue before
    /// reading it.
    /// </summary>
    public class MediatorMarkDrawersForAudit : CompositePresentationEvent<int?>
    {
    }

    public class MediatorDrawersMarkedForAudit : CompositePresentationEvent<object>
    {
    }

    public class MediatorDrawerGoodScanDuringAudit : CompositePresentationEvent<int>
    {
    }

    public class MediatorDrawerBadScanDuringAudit : CompositePresentationEvent<object>
    {
    }

    public class MediatorBoxUnlockedDuringAudit : CompositePresentationEvent<MsgResponse>
    {
    }
    
    public class MediatorAuditImageTransferComplete : CompositePresentationEvent<object>
    {
    }

    public class MediatorUpdateToolSearchScreen : CompositePresentationEvent<object>
    {
    }

    public class MediatorReportToolStatusSummary : CompositePresentationEvent<ToolStatusSummary>
    {
    }
    
    public class MediatorUserLoggedInOut : CompositePresentationEvent<bool>
    {
    }

    public class MediatorBlockNewUser : CompositePresentationEvent<UserLogInBlockRequest>
    {
    }
    
    public class MediatorUserLoggingOut:CompositePresentationEvent<object>
    {
        
    }
    /// <summary>
    /// These are single-line declarations of the same form. MediatorDrawerTrainingActive takes an
    /// int, while MediatorDrawerTrainingSuccess takes object.
    /// </summary>
    public class MediatorDrawerTrainingSuccess : CompositePresentationEvent<object> { }
    public class MediatorDrawerTrainingActive : CompositePresentationEvent<int> { }
}
