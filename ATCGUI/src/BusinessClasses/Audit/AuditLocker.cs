/*
 * Drives the on-screen messages for an audit run by raising Updated with an AuditMessage for each
 * change. Start chooses the first message from the mediator's tool-detection and logging-out
 * flags. It then subscribes to session-status summaries and RFID scan requests, which push further
 * messages until Dispose unsubscribes them. mUserClosedDoorEarly is the shared state: while it is
 * set, scan requests show nothing, and the next summary restores access instead of reporting
 * completion. Every message is raised through the application dispatcher, so handlers run later on
 * the UI thread.
 */
using ATCGUI.BusinessClasses.Tools;
using Common.Resources;
using System;
using System.Windows;
using System.Windows.Threading;

namespace ATCGUI.BusinessClasses.Audit
{
  public class AuditLocker : IAuditor, IDisposable
  {
    MediatorGUI mMediator = null;
    /// <summary>
    /// Set when Start finds tool detection active. While true, scan requests are ignored and the
    /// next session summary calls UndoPrematureDoorClose instead of completing.
    /// </summary>
    bool mUserClosedDoorEarly = false;

    public AuditLocker(MediatorGUI mediator)
    {
      mMediator = mediator;
    }

    public void Start()
    {
      // Tool detection is checked before the logging-out flag, so when both are set the
      // wait-for-last-scan message wins and the logout is not undone here.
      if (mMediator.ToolDetectionActive)
      {
        // handle as if the user logged out, essentially

        mUserClosedDoorEarly = true;

        ShowSafeUpdate(new AuditMessage()
        {
          State = AuditMessageState.Active,
          UserMessage = GUIStrings.WaitForLastScan,
        });
      }
      else if (mMediator.UserLoggingOut)
      {
        UndoPrematureDoorClose();
      }
      else
      {
        mUserClosedDoorEarly = false;

        ShowStartInstructions();
      }

      // We have a subscription to session-status events IN ALL CASES
      // because we will just send a completed message.
      mMediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Subscribe(OnSessionStatusSummary,
        Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);

      // We will also subscribe to RFID scan requests so the user
      // is told that the inventory is being scanned.
      mMediator.BoxEventAggregator.GetEvent<RequestRfidScan>().Subscribe(OnRequestRfidScan,
        Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
    }

    private void ShowStartInstructions()
    {
      ShowSafeUpdate(new AuditMessage()
      {
        State = AuditMessageState.Active,
        UserMessage = GUIStrings.AuditStartLocker,
      });
    }
    /// <summary>
    /// BeginInvoke queues the raise at Normal priority, so callers return before any handler runs.
    /// With no subscribers at dispatch time, the message is dropped.
    /// </summary>
    private void ShowSafeUpdate(AuditMessage update)
    {
      Action action = () =>
      {
        // Copying the event to a local keeps the null check and the call on the same delegate.
        AuditMessageDelegate handler = Updated;
        if (null != handler)
        {
          handler(update);
        }
      };

      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
    }

    private void OnRequestRfidScan(int time)
    {
      if (false == mUserClosedDoorEarly)
      {
        ShowSafeUpdate(new AuditMessage()
        {
          State = AuditMessageState.Active,
          UserMessage = GUIStrings.ScanningForInventory,
        });
      }
    }

    /// <summary>
    /// Clears both the local flag and the mediator's logging-out flag. It then publishes an unlock
    /// request before showing the start instructions again.
    /// </summary>
    void UndoPrematureDoorClose()
    {
      mUserClosedDoorEarly = false;
      mMediator.UserLoggingOut = false;

      // Make sure access is enabled.
      mMediator.BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Publish(true);

      // Show normal instructions.
      ShowStartInstructions();
    }

    /// <summary>
    /// The summary object is never read; its arrival alone triggers either the undo or the Complete
    /// message.
    /// </summary>
    void OnSessionStatusSummary(object summary)
    {
      if (mUserClosedDoorEarly)
      {
        UndoPrematureDoorClose();
      }
      else
      {
        // Normal completion.
        ShowSafeUpdate(new AuditMessage()
        {
          State = AuditMessageState.Complete,
          UserMessage = "Complete"
        });
      }
    }

    /// <summary>
    /// While the mediator reports a logout, cancelling shows the wait-for-last-scan text instead of
    /// a Cancelled state.
    /// </summary>
    public void Cancel()
    {
      if (mMediator.UserLoggingOut)
      {
        ShowSafeUpdate(new AuditMessage()
        {
          State = AuditMessageState.Active,
          UserMessage = GUIStrings.WaitForLastScan,
        });
      }
      else
      {
        ShowSafeUpdate(new AuditMessage()
        {
          State = AuditMessageState.Cancelled,
          UserMessage = string.Empty,
        });
      }
    }

    public void Dispose()
    {
      mMediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Unsubscribe(OnSessionStatusSummary);
      mMediator.BoxEventAggregator.GetEvent<RequestRfidScan>().Unsubscribe(OnRequestRfidScan);
    }

    public event AuditMessageDelegate Updated;
  }
}
