/*
 * A dialog that lets the user pick a count from 2 to 6 and exposes it through SelectedValue. Each
 * number button's click handler sets that value and calls FocusHighlighted. FocusHighlighted
 * colours the chosen button light blue and resets the other buttons in the options panel to the
 * window background. The constructor preselects 4 by calling btn4's handler directly. OK sets
 * DialogResult to true before closing, while Cancel only closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ToolBarLib.Views
{
    /// <summary>
    /// Interaction logic for frmPollCount.xaml
    /// </summary>
    public partial class frmPollCount : Window
    {
        public frmPollCount()
        {
            InitializeComponent();
            SelectDefault();
        }

        private void SelectDefault()
        {
            // Passing null for sender and args works because btn4_Click ignores both. This call
            // must run after InitializeComponent so that btn4 and options exist.
            this.btn4_Click(null, null);
        }

        public int SelectedValue { get; private set; }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset, so ShowDialog returns false. SelectedValue still holds
            // the last pick, so callers must check the result before using it.
            this.Close();
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedValue = 2;
            FocusHighlighted(btn2);
        }

        private void btn3_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedValue = 3;
            FocusHighlighted(btn3);
        }

        private void btn4_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedValue = 4;
            FocusHighlighted(btn4);
        }

        private void btn5_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedValue = 5;
            FocusHighlighted(btn5);
        }

        private void btn6_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedValue = 6;
            FocusHighlighted(btn6);
        }

        private void FocusHighlighted(Button element)
        {
            foreach (var b in options.Children)
            {
                if (b is Button)
                {
                    var c = (b as Button);
                    if (c.Name == element.Name)
                    {
                        c.Background = Brushes.LightBlue;

                    }
                    else
                    {
                        c.Background = this.Background;
                    }
                }
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }
    }
}
