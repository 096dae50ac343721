/*
 * Plays queued sound files on a background thread in response to MediatorPlaySound events. The
 * mediator owns the SoundQueue, and the UI-thread handler and the worker thread both read it. The
 * mProcessingQueue flag and the worker's IsBusy state keep more than one drain pass from running
 * at once. Files that do not exist are reported through MediatorReportAdminError instead of being
 * played.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Media;
using System.Threading;
using DranoRio;
using AlriTra.Common;
using Microsoft.Practices.Composite.Presentation.Events;
using GUIStrings = Common.Resources.GUIStrings;

namespace ATC_Admin.BusinessClasses
{
    public class AdminSoundMonitor
    {
        private readonly SoundPlayer mPlayer = new SoundPlayer();
        private readonly AdminMediator mMediator;
        private bool mProcessingQueue;
        private readonly BackgroundWorker mBack;

        /// <summary>
        /// Create a new instance of a sound monitor.
        /// </summary>
        public AdminSoundMonitor(AdminMediator mediator)
        {
            mMediator = mediator;
            // The third argument is Prism's keepSubscriberReferenceAlive set to true, so the
            // aggregator holds a strong reference to this handler. ThreadOption.UIThread delivers
            // each event on the UI thread.
            mMediator.BoxEventAggregator
                .GetEvent<MediatorPlaySound>()
                .Subscribe(OnPlaySound, ThreadOption.UIThread, true);
            mBack = new BackgroundWorker();
            mBack.DoWork += OnDoWork;
            mBack.RunWorkerCompleted += OnWorkCompleted;
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            mProcessingQueue = false;
            // Sounds queued while the worker was finishing its last count check would otherwise
            // wait for the next event, so a new pass starts here.
            if (mMediator.SoundQueue.Count > 0)
            {
                OnPlaySound(null);
            }
        }

        /// <summary>
        /// Play a sound
        /// </summary>
        public void OnPlaySound(object obj)
        {
            // Returns at once while a pass is running, because that pass will also pick up newly
            // queued items.
            if (mProcessingQueue || mBack.IsBusy)
            {
                return;
            }
            mProcessingQueue = true;
            mBack.RunWorkerAsync();
        }

        /// <summary>
        /// Process the sound queue on a background thread.
        /// </summary>
        public void OnDoWork(object obj, DoWorkEventArgs args)
        {
            if (mMediator.SoundQueue.Count <= 0)
            {
                mProcessingQueue = false;
                return;
            }
            var qCount = mMediator.SoundQueue.Count;
            // The count is re-read after each sound, so items enqueued during playback are played
            // in the same pass.
            while (qCount > 0)
            {
                var sound = mMediator.SoundQueue.Dequeue();
                if (File.Exists(sound))
                {
                    mPlayer.SoundLocation = sound;
                    // PlaySync blocks the worker until the sound ends, so queued sounds play one
                    // after another and never overlap.
                    mPlayer.PlaySync();
                }
                else
                {
                    var msg = string.Format("{0}: {1}", GUIStrings.SoundNotFound, sound);
                    mMediator.BoxEventAggregator.GetEvent<MediatorReportAdminError>().Publish(new MsgResponse
                    {
                        Description = msg,
                        Value = ReturnValue.Error
                    });
                }
                Thread.Yield();
                qCount = mMediator.SoundQueue.Count;
            }
            mProcessingQueue = false;
        }
    }
}
