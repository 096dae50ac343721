/*
 * Queues outgoing plain-text emails and sends them one at a time on a BackgroundWorker through a
 * single SmtpClient configured from WcfSmtpParameters. SendEmail appends a payload to a list under
 * a lock on that list and starts the worker if it is idle. The worker repeatedly takes the head,
 * sends it, removes it, and deletes its attachment file when asked. A temporary SMTP failure
 * leaves the head in place, ends the worker and starts a 90-second timer. While that timer runs no
 * worker is launched and the queue is capped at 500 by dropping the oldest entries; when it
 * elapses the worker relaunches and retries. Permanent failures are logged, recorded through the
 * Mediator's event log, and the payload is discarded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Timers;

using AtcDataContracts;

using Common.Resources;

using AlriTra.Common;

namespace AtcSystemService
{
    public class EmailSupport : IDisposable
    {
        #region PrivateMembers

        /// <summary>
        /// FIFO of pending payloads; index 0 is the one currently being sent or awaiting retry. The
        /// list is also the lock object for every queue access and for the worker launch check.
        /// </summary>
        private List<EmailPayload> mEmailQueue = new List<EmailPayload>();
        private Mediator mMediator;
        /// <summary>
        /// Host stays unset unless the constructor receives a host, a port and an SSL flag.
        /// SendEmailToAddresses tests Host to decide whether to send at all.
        /// </summary>
        private SmtpClient mSmtp = new SmtpClient()
        {
            DeliveryMethod = SmtpDeliveryMethod.Network,
            UseDefaultCredentials = false
        };

        private BackgroundWorker mBackgroundEmailFlusher;
        private string mSmtpFromAddress;
        private string mSmtpFromName;

        /// <summary>
        /// Created on the first temporary failure and reused afterwards. Its Enabled flag is what
        /// SendEmail and LaunchBGWIfNotBusy read to tell whether sending is currently suspended.
        /// </summary>
        private Timer mSMTPFailureTimer;

        /// <summary>
        /// 1000*60*1 + 1000*30 = 90,000 ms, so retries happen 90 seconds after a temporary failure.
        /// </summary>
        private const Int32 SMTP_FAILURE_TIMER_DURATION_MS = 1000 * 60 * 1 + 1000 * 30;
        /// <summary>
        /// Enforced only while the failure timer is enabled; while sending works the queue is not
        /// capped.
        /// </summary>
        private const Int32 EMAIL_QUEUE_MAX_SIZE = 500;

        #endregion PrivateMembers

        #region Constructor

        public EmailSupport(WcfSmtpParameters smtpParameters, Mediator mediator)
        {
            mMediator = mediator;

            Log.Write("Initializing Email Support {0}", smtpParameters.LogInfo());

            // The key is passed through Common.Encryption.DesDecrypt before it becomes the
            // credential password. A null key stays null.
            String key = smtpParameters.SmtpKey;
            if (key != null)
            {
                key = Common.Encryption.DesDecrypt(key);
            }

            // The email address and name are specified by the server admin, because they are required
            // for all email sending
            mSmtpFromAddress = smtpParameters.SmtpFromAddress;
            mSmtpFromName    = smtpParameters.SmtpFromName;

            // Only if so configured by the server administrator will the email support be turned on, otherwise
            // feature will be silently ignored
            if (!String.IsNullOrEmpty(smtpParameters.SmtpHost))
            {
                // Host, port and SSL flag must all be present. If any is missing, nothing on mSmtp
                // is set and each later send only logs that no server is specified.
                if (smtpParameters.SmtpPort.HasValue)
                {
                    if (smtpParameters.SmtpSsl.HasValue)
                    {
                        mSmtp.Host = smtpParameters.SmtpHost;
                        mSmtp.Port = smtpParameters.SmtpPort.Value;
                        mSmtp.EnableSsl = smtpParameters.SmtpSsl.Value;
                        // Mono's SmtpClient has no ServicePoint (NotImplementedException); it keeps no idle connection to tune.
                        try { mSmtp.ServicePoint.MaxIdleTime = 2; } catch (NotImplementedException) { } // Try to be more compatible with Exchange
                        mSmtp.Timeout = 300000; // 5 minutes
                        // Credentials are attached only for SSL connections. Without SSL the
                        // client sends with no credentials, because UseDefaultCredentials was set
                        // to false when mSmtp was created.
                        if (smtpParameters.SmtpSsl.Value)
                        {
                            mSmtp.UseDefaultCredentials = false;
                            mSmtp.Credentials = new NetworkCredential(smtpParameters.SmtpUserName, key);
                        }
                    }
                }
            }

            // A single worker is reused for every flush. The completion handler relaunches it when
            // payloads are still queued.
            mBackgroundEmailFlusher = new BackgroundWorker();
            mBackgroundEmailFlusher.DoWork += FlushEmailQueue;
            mBackgroundEmailFlusher.RunWorkerCompleted += OnBackgroundWorkerCompleted;
        }

        #endregion Constructor

        #region IDisposable Interface

        /// <summary>
        /// Only logs. The SmtpClient, worker and timer are neither stopped nor disposed here.
        /// </summary>
        public void Dispose()
        {
            Log.Write("Disposing of Email Support");
        }

        #endregion IDisposable Interface

        #region Private Methods

        /// <summary>
        /// Starting the timer sets Enabled to true, which suspends launches and turns on the queue
        /// cap until the timer elapses.
        /// </summary>
        private void StartTheSMTPFailureTimer()
        {
            Log.Write("Starting the SMTP Failure timer");
            if (mSMTPFailureTimer == null)
            {
                mSMTPFailureTimer = new Timer(SMTP_FAILURE_TIMER_DURATION_MS);
                mSMTPFailureTimer.Elapsed += OnSMTPFailureTimerElapsed;
            }
            mSMTPFailureTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread. System.Timers.Timer repeats by default, so stopping it
        /// here makes each start fire once; LaunchBGWIfNotBusy then sees the timer disabled and can
        /// start the worker.
        /// </summary>
        private void OnSMTPFailureTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Log.Write("SMTP Failure timer expired");
            mSMTPFailureTimer.Stop();
            LaunchBGWIfNotBusy();
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// No-attachment overload. Each array entry may itself hold several addresses separated by
        /// ';'.
        /// </summary>
        public void SendEmail(String subject, String body, String[] emailAddresses)
        {
            SendEmail(subject, body, emailAddresses, null, false, false);
        }

        public void SendEmail(String subject, String body, String emailAddress)
        {
            // Wraps the single string in a one-element array; it may still contain ';'-separated
            // addresses.
            String[] addresses = new String[] { emailAddress };
            SendEmail(subject, body, addresses, null, false, false);
        }

        /// <summary>
        /// Only the attachment path is stored; the file is read at send time. With inline set,
        /// SendEmailToAddresses attaches nothing, but the file is still deleted afterwards when
        /// deleteAttachment is true.
        /// </summary>
        public void SendEmail(String subject, String body, String[] emailAddresses, String attachmentFileName, Boolean deleteAttachment, bool inline)
        {
            EmailPayload ep = new EmailPayload()
            {
                Subject = subject,
                Body = body,
                EmailAddresses = emailAddresses,
                DeleteAttachment = deleteAttachment,
                AttachmentPath = attachmentFileName,
                AttachmentIsInline = inline
            };

            lock (mEmailQueue)
            {
                mEmailQueue.Add(ep);

                Int32 dropped = 0;
                // The cap applies only during a failure. Example: timer running and 500 queued;
                // adding one makes 501, one pass removes index 0, and dropped is 1. With the timer
                // off this loop never runs.
                while (mSMTPFailureTimer != null && mSMTPFailureTimer.Enabled && mEmailQueue.Count > EMAIL_QUEUE_MAX_SIZE)
                {
                    mEmailQueue.RemoveAt(0);
                    dropped++;
                }
                if (dropped > 0)
                {
                    Log.Write(AlriTra.Common.Log.Type.ERROR, "{0} emails were dropped due to the email queue size during a SMTP failure.", dropped);
                    // A single event-log entry is written per call, however many emails were
                    // dropped.
                    mMediator.EventLogCreate(new WcfEventLog()
                                             {
                                                 ActionId = (Int32)DranoRio.LogActions.SystemError,
                                                 EventTime = DateTime.UtcNow,
                                                 Data = String.Format("{0}: {1}", GUIStrings.EmailFailed, GUIStrings.QueueOverflow)
                                             });
                }
            }

            LaunchBGWIfNotBusy();
        }

        /// <summary>
        /// The IsBusy check and RunWorkerAsync happen under the queue lock, so two callers cannot
        /// both see the worker idle; RunWorkerAsync throws InvalidOperationException when the
        /// worker is already busy.
        /// </summary>
        private void LaunchBGWIfNotBusy()
        {
            if (mSMTPFailureTimer != null && mSMTPFailureTimer.Enabled)
            {   // While the SMTP failure timer is running, forget sending any emails at this time
                return;
            }

            lock (mEmailQueue)
            {
                if (!mBackgroundEmailFlusher.IsBusy)
                {
                    mBackgroundEmailFlusher.RunWorkerAsync(false);
                }
            }
        }

        /// <summary>
        /// DoWork handler running on the worker thread. Each pass handles exactly one payload, the
        /// current head.
        /// </summary>
        private void FlushEmailQueue(object sender, DoWorkEventArgs e)
        {
            Boolean allSent = true;
            // The loop ends either when a removal empties the queue or when a temporary failure
            // breaks out with the head still queued.
            while (allSent)
            {
                EmailPayload ep = null;

                try
                {
                    // Only reading the head is locked. The send runs outside the lock so SendEmail
                    // callers are not blocked for up to the 5-minute SMTP timeout.
                    lock (mEmailQueue)
                    {
                        ep = mEmailQueue[0];
                    }
                    SendEmailToAddresses(ep);
                }
                catch (SmtpFailedRecipientsException exception)
                {   // Not sure what to do, it means some of the recipients were rejected, assume that is permanent
                    // SmtpFailedRecipientsException derives from SmtpFailedRecipientException,
                    // which derives from SmtpException, so these clauses must stay ordered
                    // most-derived first. Recipient rejections fall through to the removal below,
                    // so the payload is not retried.
                    Log.Write(AlriTra.Common.Log.Type.ERROR, "Failed to send email to multiple recipients: {0}", exception);
                    if (ep != null)
                    {
                        Log.Write("Failed to send: {0}", ep.Subject);
                    }
                    mMediator.EventLogCreate(new WcfEventLog()
                                             {
                                                 ActionId = (Int32)DranoRio.LogActions.SystemError,
                                                 EventTime = DateTime.UtcNow,
                                                 Data = String.Format("{0}: {1}", GUIStrings.EmailFailed, exception.FailedRecipient)
                                             });
                }
                catch (SmtpFailedRecipientException exception)
                {   // Not sure what to do, it means a single recipient was rejected, assume that is permanent
                    Log.Write(AlriTra.Common.Log.Type.ERROR, "Failed to send email to a single recipient: {0}", exception);
                    if (ep != null)
                    {
                        Log.Write("Failed to send: {0}", ep.Subject);
                    }
                    mMediator.EventLogCreate(new WcfEventLog()
                                             {
                                                 ActionId = (Int32)DranoRio.LogActions.SystemError,
                                                 EventTime = DateTime.UtcNow,
                                                 Data = String.Format("{0}: {1}", GUIStrings.EmailFailed, exception.FailedRecipient)
                                             });
                }
                catch (SmtpException exception)
                {   // For example there could be a failure to connect to the SMTP server; then stop sending email
                  // for a while (see SMTP_FAILURE_TIMER_DURATION_MS) so that we don't flood the SMTP server with connection timeouts
                    if (ep != null)
                    {
                        Log.Write("Failed to send: {0}", ep.Subject);
                    }

                    // The inner exception chain is unpacked only to log details. Only an inner
                    // OutOfMemoryException changes the outcome, turning a retry into a discard.
                    if (exception.StatusCode == SmtpStatusCode.GeneralFailure)
                    {
                        Boolean goAhead = true;
                        if (exception.InnerException != null)
                        {
                            Exception innerException = exception.InnerException;
                            if (innerException is WebException)
                            {
                                if (innerException.InnerException != null)
                                {
                                    if (innerException.InnerException is SocketException)
                                    {
                                        SocketException socketException = (SocketException)innerException.InnerException;
                                        Log.Write(AlriTra.Common.Log.Type.ERROR, "Socket exception code {0}: {1}", socketException.ErrorCode, socketException);
                                    }
                                    else
                                    {
                                        Log.Write(AlriTra.Common.Log.Type.ERROR, "Web exception unknown inner {0}", innerException);
                                    }
                                }
                                else if (((WebException)innerException).Status == WebExceptionStatus.NameResolutionFailure)
                                {
                                    Log.Write(AlriTra.Common.Log.Type.ERROR, "Web DNS Name resolution failure");
                                }
                            }
                            else if (innerException is OutOfMemoryException)
                            {
                                goAhead = false; // This usually means the attachment is bad, such as profile gen, so don't retry
                                Log.Write(AlriTra.Common.Log.Type.ERROR, "Out of memory exception");
                                mMediator.EventLogCreate(new WcfEventLog()
                                                         {
                                                             ActionId = (Int32)DranoRio.LogActions.SystemError,
                                                             EventTime = DateTime.UtcNow,
                                                             Data = String.Format("{0}: {1}: {2}", GUIStrings.EmailFailed, GUIStrings.OutOfMemory, ep.Subject)
                                                         });
                            }
                            else
                            {
                                Log.Write(AlriTra.Common.Log.Type.ERROR, "General failure, unknown inner: {0}", exception);
                            }
                        }
                        else
                        {
                            Log.Write(AlriTra.Common.Log.Type.ERROR, "General failure: {0}", exception);
                        }
                        // Breaking skips the removal and attachment deletion below. The failed
                        // payload therefore stays at the head with its file intact and is sent
                        // first when the timer relaunches the worker.
                        if (goAhead)
                        {
                            Log.Write("Going to retry send in a little while");
                            StartTheSMTPFailureTimer();
                            break;  // Get out of the while loop
                        }
                    }
                    else
                    {
                        // These three codes are treated as temporary server conditions and retried
                        // the same way as a general failure.
                        if (exception.StatusCode == SmtpStatusCode.MailboxBusy ||
                            exception.StatusCode == SmtpStatusCode.ServiceClosingTransmissionChannel ||
                            exception.StatusCode == SmtpStatusCode.ServiceNotAvailable)
                        {
                            Log.Write("{0}, going to retry send in a little while", exception.StatusCode.ToString());
                            StartTheSMTPFailureTimer();
                            break;  // Get out of the while loop
                        }
                        else
                        {
                            // Any other status code is permanent. The payload falls through to
                            // removal; ExceededStorageAllocation only gets a size-specific event
                            // message.
                            if (exception.StatusCode == SmtpStatusCode.ExceededStorageAllocation)
                            {
                                Log.Write("Smtp exception status code {0} : {1}", exception.StatusCode.ToString(), exception);
                                mMediator.EventLogCreate(new WcfEventLog()
                                                         {
                                                             ActionId = (Int32)DranoRio.LogActions.SystemError,
                                                             EventTime = DateTime.UtcNow,
                                                             Data = String.Format("{0}: {1}: {2}", GUIStrings.EmailFailed, GUIStrings.ExceedsSize, ep.Subject)
                                                         });
                            }
                            else
                            {
                                Log.Write("Smtp exception status code {0} : {1}", exception.StatusCode.ToString(), exception);
                                mMediator.EventLogCreate(new WcfEventLog()
                                                         {
                                                             ActionId = (Int32)DranoRio.LogActions.SystemError,
                                                             EventTime = DateTime.UtcNow,
                                                             Data = String.Format("{0}: {1}", GUIStrings.EmailFailed, ep.Subject)
                                                         });
                            }
                        }
                    }
                }
                catch (Exception exception)
                {   // Catch a general exception too, but consider it to be an unrecoverable email error
                    // Also reached by non-SMTP errors during the send, such as a FormatException
                    // from MailAddress for a malformed recipient. The payload is then discarded.
                    if (ep != null)
                    {
                        Log.Write("Failed to send: {0}", ep.Subject);
                    }
                    Log.Write(exception);
                    mMediator.EventLogCreate(new WcfEventLog()
                                             {
                                                 ActionId = (Int32)DranoRio.LogActions.SystemError,
                                                 EventTime = DateTime.UtcNow,
                                                 Data = String.Format("{0}: {1}", GUIStrings.EmailFailed, ep.Subject)
                                             });
                }

                // Every path that reaches here is finished with the head, so it is removed before
                // the next pass reads index 0 again.
                lock (mEmailQueue)
                {
                    mEmailQueue.RemoveAt(0);
                    if (mEmailQueue.Count == 0)
                    {
                        allSent = false;
                    }
                }

                try
                {   // Cleanup the attachment after we are done with it
                    // Runs after SendEmailToAddresses has disposed its Attachment, so the file is
                    // no longer held open. It applies after both a successful send and a permanent
                    // failure; a failed delete is only logged and the loop continues.
                    if (ep != null && ep.DeleteAttachment && !String.IsNullOrEmpty(ep.AttachmentPath) && File.Exists(ep.AttachmentPath))
                    {
                        File.Delete(ep.AttachmentPath);
                    }
                }
                catch (Exception exception)
                {
                    Log.Write(AlriTra.Common.Log.Type.ERROR, "Failed to delete email file {0}", exception);
                }
            }
        }

        /// <summary>
        /// Runs after FlushEmailQueue returns, with e.Error set if it threw. This covers an email
        /// queued while the worker was about to exit: that launch attempt saw IsBusy and did
        /// nothing, so the non-empty queue is picked up here. After a temporary failure the timer
        /// is enabled and the launch returns at once, leaving the retry to the timer.
        /// </summary>
        private void OnBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.Write(AlriTra.Common.Log.Type.ERROR, "Error from background: {0}", e.Error);
            }

            // If not all email addresses have been sent, but there has been no SMTP failure start back up the
            // email send process if it is not busy.
            if (mEmailQueue.Count > 0)
            {
                LaunchBGWIfNotBusy();
            }
        }

        private void SendEmailToAddresses(EmailPayload emailData)
        {
            // With no host configured this logs and returns without throwing, so the caller still
            // removes the payload as handled.
            if (!String.IsNullOrEmpty(mSmtp.Host))
            {
                MailAddress fromMailAddress;
                // The configured sender is used only when both address and name are set; otherwise
                // a fixed no-reply sender is used.
                if (mSmtpFromAddress != null && mSmtpFromName != null)
                {
                    fromMailAddress = new MailAddress(mSmtpFromAddress, mSmtpFromName);
                }
                else
                {
                    fromMailAddress = new MailAddress("NOREPLY@NOREPLY.COM", "NO REPLY");
                }

                using (MailMessage messageData = new MailMessage()
                                                    {
                                                        Subject = emailData.Subject,
                                                        Body = emailData.Body,
                                                        From = fromMailAddress,
                                                        IsBodyHtml = false
                                                    })
                {
                    // Every recipient goes to Bcc, so recipients do not see each other. For
                    // example, the entries "A;B;" and "C" yield three Bcc addresses, because empty
                    // pieces are dropped.
                    foreach (String email in emailData.EmailAddresses)
                    {
                        String[] emailAddresses = email.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String addr in emailAddresses)
                        {
                            messageData.Bcc.Add(new MailAddress(addr));
                        }
                    }

                    // The file is attached only when not inline, the path is non-null and the file
                    // exists; otherwise the message goes out without it.
                    if (!emailData.AttachmentIsInline && (emailData.AttachmentPath != null) && File.Exists(emailData.AttachmentPath))
                    {
                        // The using block disposes the Attachment right after Send, releasing the
                        // file so FlushEmailQueue can delete it.
                        using (Attachment file = new Attachment(emailData.AttachmentPath))
                        {
                            messageData.Attachments.Add(file);
                            mSmtp.Send(messageData);
                        }
                    }
                    else
                    {
                        mSmtp.Send(messageData);
                    }
                }
            }
            else
            {
                Log.Write(AlriTra.Common.Log.Type.ERROR, "SMTP server not specified");
            }
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Field holder for one queued email, filled by SendEmail and read by FlushEmailQueue and
    /// SendEmailToAddresses.
    /// </summary>
    public class EmailPayload
    {
        public String Subject;
        public String Body;
        public String[] EmailAddresses;
        public Attachment Attachment;
        public String AttachmentPath;
        public bool DeleteAttachment;
        public bool AttachmentIsInline;
    }
}
