/*
 * Lets the user pick a slide background from four options: white, black, texture or duplicate.
 * Clicking an option clears the flag and highlight of the other three panels and highlights its
 * own. It then records SelectedValue and BackgroundState for the caller. Setting DialogResult to
 * true then closes a window shown with ShowDialog. Hovering shades a panel grey, and leaving
 * restores white only when that panel's flag is unset, so the chosen panel keeps its highlight.
 * Window_Loaded sets white as a solid colour by default, so pressing OK without a pick returns
 * that default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SlidePlusCore.Utility;
using Color = System.Drawing.Color;

namespace ToolBarLib
{
    /// <summary>
    /// Interaction logic for frmBackgroundColorOptions.xaml
    /// </summary>
    public partial class frmBackgroundColorOptions : Window
    {
        /// <summary>
        /// These are the selection flags. At most one is true after any click handler runs, and
        /// each flag decides whether its panel's grey highlight survives a mouse leave.
        /// </summary>
        private bool hasPnlWhiteSelected = false;
        private bool hasPnlBlackSelected = false;
        private bool hasPnlTextureSelected = false;
        private bool hasPnlDuplicateSelected = false;

        /// <summary>
        /// Holds the colour for the solid choices. It is Transparent for texture and duplicate,
        /// whose choice is carried by BackgroundState instead.
        /// </summary>
        public System.Drawing.Color SelectedValue { get; private set; }

        public BackgroundState BackgroundState { get; set; }

        public frmBackgroundColorOptions()
        {
            InitializeComponent();
            // The two image options get their fill from embedded bitmaps set in code rather than
            // from a colour.
            btnTexture.Fill = GetTextureImage();
            btnDuplicate.Fill = GetDuplicateImage();
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, which tells the
        /// caller nothing was confirmed.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            hasPnlWhiteSelected = false;
            // Sets white as the default result so OK without a pick still returns a colour. The
            // cast requires btnWhite's fill to be a SolidColorBrush, or it throws
            // InvalidCastException.
            SelectedValue = ConvertToDrawingColor(((SolidColorBrush)btnWhite.Fill).Color);
            BackgroundState = BackgroundState.Color;
        }

        /// <summary>
        /// Copies each ARGB channel unchanged from the WPF colour type into the System.Drawing type
        /// exposed by SelectedValue.
        /// </summary>
        private System.Drawing.Color ConvertToDrawingColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Deselects the other three panels, marks white as chosen with the grey highlight, and
        /// returns white's fill colour. The DialogResult assignment closes the modal window at
        /// once.
        /// </summary>
        private void btnWhite_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            hasPnlBlackSelected = false;
            pnlBlack.Background = GetBrushColor("#FFFFFF");

            hasPnlTextureSelected = false;
            pnlTexture.Background = GetBrushColor("#FFFFFF");

            hasPnlDuplicateSelected = false;
            pnlDuplicate.Background = GetBrushColor("#FFFFFF");

            hasPnlWhiteSelected = true;
            pnlWhite.Background = GetBrushColor("#DCDCDC");

            SelectedValue = ConvertToDrawingColor(((SolidColorBrush)btnWhite.Fill).Color);
            BackgroundState = BackgroundState.Color;
            DialogResult = true;
        }

        private void btnBlack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            hasPnlWhiteSelected = false;
            pnlWhite.Background = GetBrushColor("#FFFFFF");
            
            hasPnlTextureSelected = false;
            pnlTexture.Background = GetBrushColor("#FFFFFF");

            hasPnlDuplicateSelected = false;
            pnlDuplicate.Background = GetBrushColor("#FFFFFF");

            hasPnlBlackSelected = true;
            pnlBlack.Background = GetBrushColor("#DCDCDC");

            // The colour is read from the button fill, so changing that fill in XAML changes the
            // returned colour.
            SelectedValue = ConvertToDrawingColor(((SolidColorBrush)btnBlack.Fill).Color);
            BackgroundState = BackgroundState.Color;
            DialogResult = true;
        }

        private void pnlWhite_MouseEnter(object sender, MouseEventArgs e)
        {
            if (pnlWhite.IsMouseOver)
            {
                pnlWhite.Background = GetBrushColor("#DCDCDC");
            }
        }

        private void pnlBlack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (pnlBlack.IsMouseOver)
            {
                pnlBlack.Background = GetBrushColor("#DCDCDC");
            }
        }

        /// <summary>
        /// Parses an HTML colour code into a WPF brush through System.Drawing. For example,
        /// "#DCDCDC" gives A=255 and R=G=B=220, the grey used for hover and selection, and
        /// "#FFFFFF" gives opaque white, the idle shade.
        /// </summary>
        private SolidColorBrush GetBrushColor(string colorCode)
        {
            Color defaultColor = System.Drawing.ColorTranslator.FromHtml(colorCode);
            System.Windows.Media.Color selectedColor = System.Windows.Media.Color.FromArgb(defaultColor.A, defaultColor.R, defaultColor.G, defaultColor.B);
            return new SolidColorBrush(selectedColor);
        }

        private System.Windows.Media.Brush GetTextureImage()
        {
            // ToBitmapSource is an extension from SlidePlusCore.Utility that turns the resource
            // bitmap into a WPF image source for the brush.
            var img = ToolBarLib.Properties.Resources.texture_icon;
            var brush = new ImageBrush
            {
                ImageSource = img.ToBitmapSource(true)
            };
            return brush;
        }

        private System.Windows.Media.Brush GetDuplicateImage()
        {
            var img = ToolBarLib.Properties.Resources.duplicate_icon;
            var brush = new ImageBrush
            {
                ImageSource = img.ToBitmapSource(true)
            };
            return brush;
        }

        private void pnlWhite_MouseLeave(object sender, MouseEventArgs e)
        {
            // A selected panel keeps its grey when the pointer leaves; only unselected panels
            // revert to white.
            if (!hasPnlWhiteSelected)
            {
                pnlWhite.Background = GetBrushColor("#FFFFFF");
            }
        }

        private void pnlBlack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!hasPnlBlackSelected)
            {
                pnlBlack.Background = GetBrushColor("#FFFFFF");
            }
        }

        private void pnlTexture_MouseEnter(object sender, MouseEventArgs e)
        {
            if (pnlTexture.IsMouseOver)
            {
                pnlTexture.Background = GetBrushColor("#DCDCDC");
            }
        }

        private void pnlTexture_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!hasPnlTextureSelected)
            {
                pnlTexture.Background = GetBrushColor("#FFFFFF");
            }
        }

        private void btnTexture_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            hasPnlWhiteSelected = false;
            pnlWhite.Background = GetBrushColor("#FFFFFF");

            hasPnlBlackSelected = false;
            pnlBlack.Background = GetBrushColor("#FFFFFF");

            hasPnlDuplicateSelected = false;
            pnlDuplicate.Background = GetBrushColor("#FFFFFF");

            hasPnlTextureSelected = true;
            pnlTexture.Background = GetBrushColor("#DCDCDC");

            // Texture has no colour, so Transparent is returned and the choice is conveyed by
            // BackgroundState.Texture.
            SelectedValue = System.Drawing.Color.Transparent;
            BackgroundState = BackgroundState.Texture;
            DialogResult = true;
        }

        private void pnlDuplicate_MouseEnter(object sender, MouseEventArgs e)
        {
            if (pnlDuplicate.IsMouseOver)
            {
                pnlDuplicate.Background = GetBrushColor("#DCDCDC");
            }
        }

        private void pnlDuplicate_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!hasPnlDuplicateSelected)
            {
                pnlDuplicate.Background = GetBrushColor("#FFFFFF");
            }
        }

        /// <summary>
        /// Uses the same exclusive-selection steps as the texture handler, but reports
        /// BackgroundState.Duplicate with a Transparent colour.
        /// </summary>
        private void pnlDuplicate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            hasPnlWhiteSelected = false;
            pnlWhite.Background = GetBrushColor("#FFFFFF");

            hasPnlBlackSelected = false;
            pnlBlack.Background = GetBrushColor("#FFFFFF");

            hasPnlTextureSelected = false;
            pnlTexture.Background = GetBrushColor("#FFFFFF");

            hasPnlDuplicateSelected = true;
            pnlDuplicate.Background = GetBrushColor("#DCDCDC");

            SelectedValue = System.Drawing.Color.Transparent;
            BackgroundState = BackgroundState.Duplicate;
            DialogResult = true;
        }
    }
}
