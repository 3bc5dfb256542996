/*
 * Code-behind for a video preview window. onShow stores the video string in the view model and
 * starts playback, the play and pause buttons swap visibility so only one shows at a time, and
 * reaching the end rewinds the video.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Windows
{
    public partial class PreviewWindow
    {
        public PreviewWindowVM ViewModel { get; init; }

        public PreviewWindow(
            PreviewWindowVM viewModel,
            IPageService pageService,
            INavigationService navigationService
        )
        {
            ViewModel = viewModel;

          
            DataContext = this;

            InitializeComponent();

            
        }


        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
             
        }

        public void onShow(Object sendData)
        {
            // sendData must be a string or null, or the cast throws; Play is called straight after
            // the property is set.
            ViewModel.PosterVideo = (string)sendData;
            mediaElement.Play();
        }

        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // When the media opens, the buttons switch to the playing state, the same state that
            // PlayButton_Click sets.
            btnPlay.Visibility=Visibility.Collapsed;
            btnPause.Visibility=Visibility.Visible;
        }

        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // 视频播放结束时重置到开头
            mediaElement.Position = TimeSpan.Zero;
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Play();
            btnPlay.Visibility = Visibility.Collapsed;
            btnPause.Visibility = Visibility.Visible;
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Pause();
            btnPlay.Visibility = Visibility.Visible;
            btnPause.Visibility = Visibility.Collapsed;
        }
    }
}
