using System.Windows;
using AlriTra.Common;
using ATCGUI.BusinessClasses;
using DranoRio;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Trains a drawer: sends the drawer's foam file to the middleware (MediatorTrainDrawer), shows
    /// its progress, answers its questions and prompts for the signature steps (DrawerTrainingSteps).
    /// </summary>
    public partial class TrainingWindow : Window
    {
        private readonly MediatorGUI mMediator;
        private readonly DrawerTrainingSteps mSteps;
        private int mDrawer;

        public TrainingWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            for (int i = 1; i <= (mMediator.Box == null ? 0 : mMediator.Box.NumDrawers); i++)
            {
                DrawerSelect.Items.Add(i);
            }
            var aggregator = mMediator.BoxEventAggregator;
            aggregator.GetEvent<MediatorTrainingStatusUpdate>().Subscribe(OnStatus, ThreadOption.UIThread, true);
            aggregator.GetEvent<MediatorMiddlewareTrainingQuestion>().Subscribe(OnQuestion, ThreadOption.UIThread, true);
            aggregator.GetEvent<MediatorReadyForDrawerOpenPrompt>().Subscribe(OnReadyForDrawerOpen, ThreadOption.UIThread, true);
            aggregator.GetEvent<MediatorDrawerTrainingDataProcessed>().Subscribe(OnDataProcessed, ThreadOption.UIThread, true);
            aggregator.GetEvent<MediatorPresentSigsAquired>().Subscribe(OnPresentSignaturesAcquired, ThreadOption.UIThread, true);
            aggregator.GetEvent<DrawerTrainingAlignmentError>().Subscribe(OnAlignmentError, ThreadOption.UIThread, true);
            aggregator.GetEvent<MediatorIncompleteDrawerScan>().Subscribe(OnIncompleteDrawerScan, ThreadOption.UIThread, true);
            mSteps = new DrawerTrainingSteps(mMediator);
            mSteps.Prompt += () => OnReadyForDrawerOpen(null);
            mSteps.Trained += EndTraining;
        }

        /// <summary>
        /// The colour tags the cameras saw while collecting present signatures are stored on the
        /// drawer's tools.
        /// </summary>
        private void OnPresentSignaturesAcquired(PresentSigAcquiredResponse response)
        {
            StatusText.Text = response.Description;
            if (response.CameraTagData != null)
            {
                ColorTagUpdater.UpdateColorTags(mMediator, response.Drawer, response.CameraTagData, response.ScannedPocketIds);
            }
        }

        private void OnAlignmentError(TrainingAlignmentError error)
        {
            string image = FileConstants.GetTrainedDrawerImagePath(mDrawer);
            new AlignerErrorWindow(error.Message, error.Items, error.DebugImagesAvailable && System.IO.File.Exists(image), image, image, error.RoiErrorWindow) { Owner = this }.Show();
        }

        private void OnIncompleteDrawerScan(BadDrawerScanPayload payload)
        {
            if (payload.TrainingMode)
            {
                StatusText.Text = payload.Description;
            }
        }

        private void OnTrainClick(object sender, RoutedEventArgs e)
        {
            if (DrawerSelect.SelectedItem == null)
            {
                return;
            }
            mDrawer = (int)DrawerSelect.SelectedItem;
            mSteps.Drawer = mDrawer;
            mMediator.TrainingActive = true;
            TrainButton.IsEnabled = false;
            mMediator.BoxEventAggregator.GetEvent<MediatorDrawerTrainingActive>().Publish(mDrawer);
            mMediator.BoxEventAggregator.GetEvent<MediatorTrainDrawer>().Publish(new TrainDrawerPayload
            {
                Drawer = mDrawer,
                FoamFile = FileConstants.GetFoamFileFullPath(FileConstants.FoamFileTypes.Aligned, mDrawer),
                ForceAbsentSigs = ForceAbsentSigs.IsChecked == true
            });
        }

        private void OnStatus(string status)
        {
            StatusText.Text = status;
        }

        private void OnQuestion(QuestionData question)
        {
            StatusText.Text = question.QuestionText;
            YesButton.Content = question.TrueText;
            NoButton.Content = question.FalseText;
            YesButton.Visibility = Visibility.Visible;
            NoButton.Visibility = Visibility.Visible;
        }

        private void Answer(bool answer)
        {
            YesButton.Visibility = Visibility.Collapsed;
            NoButton.Visibility = Visibility.Collapsed;
            mMediator.BoxEventAggregator.GetEvent<MediatorMiddlewareTrainingQuestionResponse>().Publish(answer);
        }

        private void OnYesClick(object sender, RoutedEventArgs e) { Answer(true); }

        private void OnNoClick(object sender, RoutedEventArgs e) { Answer(false); }

        private void OnReadyForDrawerOpen(object obj)
        {
            StatusText.Text = string.Format("{0} {1}", Common.Resources.GUIStrings.Drawer, mDrawer);
        }

        private void OnDataProcessed(MsgResponse response)
        {
            StatusText.Text = response.Description;
        }

        private void EndTraining()
        {
            mMediator.TrainingActive = false;
            mSteps.Drawer = 0;
            TrainButton.IsEnabled = true;
            mMediator.BoxEventAggregator.GetEvent<RefreshToolList>().Publish(mDrawer);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            if (mMediator.TrainingActive)
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorCancelTraining>().Publish(new object());
                EndTraining();
            }
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            OnCancelClick(sender, e);
            Visibility = Visibility.Collapsed;
        }
    }
}
