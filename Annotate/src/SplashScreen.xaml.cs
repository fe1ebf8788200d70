/*
 * Shows a splash window whose status text advances through a fixed message list every half second,
 * driven by a timer that starts on Loaded and stops on Closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Annotate
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        static List<string> _messages = new List<string>()
        {
            "Preparing UI...",
            "Preparing UI...",
            "Preparing Drawing tools...",
            "Ready...",
        };
        System.Windows.Threading.DispatcherTimer _dt;
        int _counter = 0;
        public SplashScreen()
        {
            InitializeComponent();
        }

        private void SplashScreen_OnLoaded(object sender, RoutedEventArgs e)
        {
            _dt = new System.Windows.Threading.DispatcherTimer();
            _dt.Interval = TimeSpan.FromSeconds(0.5);
            _dt.Tick += _dt_Tick;
            _dt.Start();
        }

        private void _dt_Tick(object sender, EventArgs e)
        {
            // The counter is incremented before indexing, so the first tick shows index 1 and
            // index 0 is never set here. From the fourth tick on, the timer keeps firing but the
            // text stays at "Ready...".
            _counter++;
            if (_counter < _messages.Count) { this.TextBlockMessage.Text = _messages[_counter]; }
        }

        private void SplashScreen_OnClosing(object sender, CancelEventArgs e)
        {
            // Stops the timer so it no longer ticks once the window closes.
            _dt.Stop();
        }
    }
}
