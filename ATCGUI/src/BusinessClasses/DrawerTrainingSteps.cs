using System;
using DranoRio;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Drives the middleware's drawer training (ToolTrainer) once the drawer's foam is processed, in
    /// the order it expects: a prompt, the absent signatures, a prompt, the present signatures. The
    /// drawer is trained when the present signatures are collected.
    /// </summary>
    public class DrawerTrainingSteps
    {
        private readonly MediatorGUI mMediator;

        /// <summary>
        /// The drawer being trained; 0 while none is.
        /// </summary>
        public int Drawer { get; set; }

        /// <summary>
        /// The user is to open and close the drawer (tools removed, then tools replaced).
        /// </summary>
        public event Action Prompt;

        public event Action Trained;

        public DrawerTrainingSteps(MediatorGUI mediator)
        {
            mMediator = mediator;
            var aggregator = mediator.BoxEventAggregator;
            aggregator.GetEvent<MediatorDrawerTrainingDataProcessed>().Subscribe(r => { if (MediatorGUI.IsSuccess(r.Value)) Next<MediatorCollectAbsentSignatures>(); }, ThreadOption.UIThread, true);
            aggregator.GetEvent<MediatorAbsentSignaturesCollected>().Subscribe(o => Next<MediatorCollectPresentSignatures>(), ThreadOption.UIThread, true);
            aggregator.GetEvent<MediatorPresentSigsAquired>().Subscribe(OnPresentSignaturesCollected, ThreadOption.UIThread, true);
        }

        private void Next<T>() where T : CompositePresentationEvent<int>, new()
        {
            if (Drawer == 0)
            {
                return;
            }
            if (Prompt != null)
            {
                Prompt();
            }
            mMediator.BoxEventAggregator.GetEvent<T>().Publish(Drawer);
        }

        private void OnPresentSignaturesCollected(PresentSigAcquiredResponse response)
        {
            if (Drawer == 0 || !MediatorGUI.IsSuccess(response.Value))
            {
                return;
            }
            mMediator.BoxEventAggregator.GetEvent<MediatorTrainingComplete>().Publish(Drawer);
            mMediator.BoxEventAggregator.GetEvent<MediatorDrawerTrainingSuccess>().Publish(new object());
            Drawer = 0;
            if (Trained != null)
            {
                Trained();
            }
        }
    }
}
