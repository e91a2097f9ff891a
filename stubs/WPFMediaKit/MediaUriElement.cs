// Stand-in for WPFMediaKit's MediaUriElement (not served): opens the media its Source names through
// WPF's MediaPlayer and, once it is open, gives its duration (ticks) and video size and raises MediaOpened.
using System;
using System.Windows;
using System.Windows.Media;

namespace WPFMediaKit.DirectShow.Controls
{
    public class MediaUriElement : FrameworkElement
    {
        private readonly MediaPlayer player = new MediaPlayer();
        private Uri source;

        public MediaUriElement()
        {
            player.MediaOpened += (s, e) =>
            {
                MediaDuration = player.NaturalDuration.HasTimeSpan ? player.NaturalDuration.TimeSpan.Ticks : 0;
                NaturalVideoWidth = player.NaturalVideoWidth;
                NaturalVideoHeight = player.NaturalVideoHeight;
                MediaOpened?.Invoke(this, new RoutedEventArgs());
            };
        }

        public event RoutedEventHandler MediaOpened;

        /// <summary>
        /// Setting it opens the media.
        /// </summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                if (value != null)
                {
                    player.Open(value);
                }
            }
        }

        public long MediaDuration { get; private set; }

        public int NaturalVideoWidth { get; private set; }

        public int NaturalVideoHeight { get; private set; }

        public void Close()
        {
            player.Close();
        }
    }
}
