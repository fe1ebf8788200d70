using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;

namespace WhiteboardControl
{
    public partial class WbToolBar : UserControl
    {
        /// <summary>
        /// Every ToolbarButton found in the scanned panels, filled once on load by GetAllButtons;
        /// TurnOnButton, TurnOffButton, DeselectAll and SetSizes only reach buttons listed here.
        /// </summary>
        private readonly List<ToolbarButton> _buttons = new List<ToolbarButton>();

        /// <summary>
        /// Maps a group name to its member buttons so that turning one on turns the others off.
        /// Buttons with no group are never added.
        /// </summary>
        private Dictionary<string, List<ToolbarButton>> _groups = new Dictionary<string, List<ToolbarButton>>();
        private SolidColorBrush _backgroundBrush;
        /// <summary>
        /// Read by PlacePopup to decide whether the backgrounds popup opens below or above the bar;
        /// ShiftToolBar keeps it in step with the docking.
        /// </summary>
        private bool _isAtTop = true;
        /// <summary>
        /// The drawing tool to switch off when zoom mode is chosen; the eraser never becomes this
        /// button.
        /// </summary>
        private ToolbarButton _lastToolButtonSelected;
        private double _buttonSize = 40;
        public delegate void ToolActionDelegate(string action);

        public bool IsMinimal { get; set; }

        public enum ToolbarShift
        {
            Up,
            Down
        }
        public WbToolBar()
        {
            InitializeComponent();
            PopupBackgrounds.CustomPopupPlacementCallback += PlacePopup;

        }

        /// <summary>
        /// Two candidate placements are returned in order of preference: directly below the target
        /// when the bar is at the top, or one and a half target heights above it when at the
        /// bottom. With a 40 high target at the bottom the popup is offset by -60.
        /// </summary>
        private CustomPopupPlacement[] PlacePopup(Size popupsize, Size targetsize, Point offset)
        {

            CustomPopupPlacement p1 = new CustomPopupPlacement(new Point(50, 100), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement p2 = new CustomPopupPlacement(new Point(0, _isAtTop ? targetsize.Height : -(targetsize.Height * 1.5)), PopupPrimaryAxis.Horizontal);
            return new[] { p2, p1 };

        }
        public event ToolActionDelegate OnToolSelected;
        public event ToolActionDelegate OnBackgroundSelected;
        public event ToolActionDelegate OnUndoSelected;
        public event ToolActionDelegate OnPenColorSelected;
        public event ToolActionDelegate OnShapeColorSelected;
        public event ToolActionDelegate OnHlColorSelected;
        public event ToolActionDelegate OnPenSizeSelected;
        public event ToolActionDelegate OnShapeSizeSelected;
        public event ToolActionDelegate OnSaveAsSlide;
        public event ToolActionDelegate OnTouchZoomSelected;

        /// <summary>
        /// Opening the pen size popup first closes the backgrounds popup so that only one popup
        /// shows; the popup follows the button's on state.
        /// </summary>
        private void ButtonPenSize_OnOnAction(object sender, ButtonActionEventArgs args)
        {
            PopupBackgrounds.IsOpen = false;
            ButtonBackground.IsOn = false;
            PopupPenSize.PlacementTarget = ButtonPenSize;
            PopupPenSize.IsOpen = ButtonPenSize.IsOn;
        }

        private void ButtonPen_OnOnAction(object sender, ButtonActionEventArgs args)
        {
            ShowPenColors();
        }

        private void ShowPenColors()
        {
            ButtonShapeSize.Visibility = Visibility.Collapsed;
            ButtonPenSize.Visibility = Visibility.Visible;
            StackPanelPenColors.Visibility = Visibility.Visible;
            StackPanelShapeColors.Visibility = Visibility.Collapsed;
            StackPanelHlColors.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hidden rather than Collapsed on some parts keeps their layout space, so the bar does not
        /// reflow when switching to the highlighter.
        /// </summary>
        private void ShowHlColors()
        {
            ButtonShapeSize.Visibility = Visibility.Hidden;
            ButtonPenSize.Visibility = Visibility.Collapsed;
            StackPanelPenColors.Visibility = Visibility.Collapsed;
            StackPanelHlColors.Visibility = Visibility.Visible;
            StackPanelShapeColors.Visibility = Visibility.Hidden;
        }

        private void ShowShapeColors()
        {
            ButtonShapeSize.Visibility = Visibility.Visible;
            ButtonPenSize.Visibility = Visibility.Collapsed;
            StackPanelPenColors.Visibility = Visibility.Collapsed;
            StackPanelHlColors.Visibility = Visibility.Collapsed;
            StackPanelShapeColors.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Minimal mode keeps only backgrounds and zoom controls. The loop over _buttons must run
        /// before the re-show lines below, because those buttons are in _buttons too.
        /// </summary>
        private void HideAllExtra()
        {
            ButtonShapeSize.Visibility = Visibility.Collapsed;
            ButtonPenSize.Visibility = Visibility.Collapsed;
            StackPanelPenColors.Visibility = Visibility.Collapsed;
            StackPanelHlColors.Visibility = Visibility.Collapsed;
            StackPanelShapeColors.Visibility = Visibility.Collapsed;
            r1.Visibility = Visibility.Collapsed;
            r2.Visibility = Visibility.Collapsed;
            ButtonSaveAs.Visibility = Visibility.Collapsed;
            foreach (ToolbarButton b in _buttons)
            {
                b.Visibility = Visibility.Collapsed;
            }
            ButtonBackground.Visibility = Visibility.Visible;
            ButtonBackgroundWhite.Visibility = Visibility.Visible;
            ButtonZoomFit.Visibility = Visibility.Visible;
            ButtonResetZoom.Visibility = Visibility.Visible;
            ButtonPanZoom.Visibility = Visibility.Visible;
            foreach (var child in StackPanelBackgrounds.Children)
            {
                (child as ToolbarButton).Visibility = Visibility.Visible;
            }
        }

        private void ButtonHighlighter_OnOnAction(object sender, ButtonActionEventArgs args)
        {
            ShowHlColors();
        }
        public void MousePressedOnCanvas()
        {
            ClosePopups();
        }
        /// <summary>
        /// The order matters: GetAllButtons must fill _buttons before any TurnOnButton call, or the
        /// defaults would match nothing.
        /// </summary>
        private void WbToolBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            GetAllButtons();
            TurnOnButton("black");
            TurnOnButton("hlyellow");
            TurnOnButton("pen");
            TurnOnButton("bg1");
            TurnOnButton("pen_size_1");
            ShiftToolBar(ToolbarShift.Down);
            // Hosts receive the defaults once here. Their handlers must already be attached before
            // Loaded fires, or they will miss these values.
            OnShapeColorSelected?.Invoke("black");
            OnShapeSizeSelected?.Invoke("1");
            OnPenColorSelected?.Invoke("black");
            OnPenSizeSelected?.Invoke("1");


            System.Drawing.Color backgroundColor = System.Drawing.ColorTranslator.FromHtml("#EEEEEE");
            _backgroundBrush = new SolidColorBrush(Color.FromArgb(backgroundColor.A, backgroundColor.R, backgroundColor.G, backgroundColor.B));
            Background = _backgroundBrush;
            // Pen is the initial tool, so zoom mode has a button to switch off even before any
            // tool is clicked.
            _lastToolButtonSelected = ButtonPen;
            _lastToolButtonSelected.IsOn = true;
            // Runs after GetAllButtons because it sizes through _buttons; a width of 0 stays
            // unless SetButtonSize was called first.
            SetSizes();
            if (IsMinimal)
            {
                HideAllExtra();
            }
        }

        private void SetSizes()
        {
            foreach (var button in _buttons)
            {
                button.SetSize(_buttonSizeW, _buttonSize);
            }

            int colorSize = _buttonSizeW;
            foreach (var child in StackPanelPenSizes.Children)
            {
                (child as ToolbarButton)?.SetSize(colorSize,colorSize);
            }
            foreach (var child in StackPanelShapeSizes.Children)
            {
                (child as ToolbarButton)?.SetSize(colorSize, colorSize);
            }

            // Background swatches are square and sized to match ButtonBackground's own width.
            double bgSize = ButtonBackground.Width;
            foreach (var child in StackPanelBackgrounds.Children)
            {
                (child as ToolbarButton)?.SetSize(bgSize, bgSize);
            }
        }
        /// <summary>
        /// Only acts when the button is now on, so switching a grouped button off never clears its
        /// siblings. Assumes the group was registered by AddButtonsFor, otherwise the dictionary
        /// lookup throws.
        /// </summary>
        private void TurnOffOthersForGroup(ToolbarButton tb)
        {
            if (String.IsNullOrEmpty(tb.Group)) return;
            if (!tb.IsOn) return;
            foreach (var button in _groups[tb.Group])
            {
                if (button != tb) button.IsOn = false;
            }
        }
        /// <summary>
        /// Buttons are matched by OnImage, not by control name; every button sharing that image
        /// name is affected.
        /// </summary>
        public void TurnOffButton(string name)
        {
            foreach (var button in _buttons)
            {
                if (button.OnImage == name) button.IsOn = false;
            }
        }

        public void TurnOnButton(string name)
        {
            foreach (var button in _buttons)
            {
                if (button.OnImage == name) button.IsOn = true;
            }
        }

        
        /// <summary>
        /// Only direct children of these panels are collected, and a nested panel must be listed
        /// itself: SpPenColorSize is scanned, but the colour panels inside it are also scanned
        /// separately.
        /// </summary>
        private void GetAllButtons()
        {
            AddButtonsFor(StackPanelLeft);
            AddButtonsFor(StackPanelRight);
            AddButtonsFor(StackPanelPenColors);
            AddButtonsFor(StackPanelHlColors);
            AddButtonsFor(SpPenColorSize);
            AddButtonsFor(StackPanelBackgrounds);
            AddButtonsFor(StackPanelPenSizes);
            AddButtonsFor(StackPanelShapeSizes);
            AddButtonsFor(StackPanelShapeColors);
        }
        private void AddButtonsFor(StackPanel sp)
        {
            foreach (var child in sp.Children)
            {
                ToolbarButton tb = child as ToolbarButton;
                if (tb == null) continue;
                _buttons.Add(tb);
                if (!String.IsNullOrEmpty(tb?.Group))
                    AddGroupButton(tb);
            }
        }

        private void AddGroupButton(ToolbarButton tb)
        {
            if (_groups.ContainsKey(tb.Group)) _groups[tb.Group].Add(tb);
            else _groups.Add(tb.Group, new List<ToolbarButton>() { tb });
        }

        /// <summary>
        /// Colour buttons report their OnImage text as the colour value to the host.
        /// </summary>
        private void OnShapeColor(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            ClosePopups();
            TurnOffOthersForGroup(tb);
            OnShapeColorSelected?.Invoke(tb.OnImage);
        }
        private void OnPenColor(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            ClosePopups();
            TurnOffOthersForGroup(tb);
            OnPenColorSelected?.Invoke(tb.OnImage);
        }

        private void OnHlColor(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            ClosePopups();
            TurnOffOthersForGroup(tb);
            OnHlColorSelected?.Invoke(tb.OnImage);
        }
        /// <summary>
        /// Only a press that turns a tool on is acted upon; a press that turns it off or no change
        /// is ignored, so a tool cannot be deselected this way.
        /// </summary>
        private void ButtonTool_OnOnAction(object sender, ButtonActionEventArgs args)
        {
            if (args.Action == DualStateButtonAction.None || args.Action == DualStateButtonAction.PressedOff) return;
            ClosePopups();

            if (!(sender is ToolbarButton tb)) return;
            TurnOffOthersForGroup(tb);
            switch (tb.OnImage)
            {
                case "pen":
                    ShowPenColors();
                    _lastToolButtonSelected = tb;
                    break;
                case "arrow":
                case "line":
                case "rectangle":
                case "ellipse":
                    ShowShapeColors();
                    _lastToolButtonSelected = tb;
                    break;
                case "highlighter":
                    ShowHlColors();
                    _lastToolButtonSelected = tb;
                    break;
                // The eraser hides the colour panels but is left out of _lastToolButtonSelected.
                case "eraser":
                    HideColors();
                    break;
            }
            OnToolSelected?.Invoke(tb.OnImage);
        }
        private void ToolbarButton_OnOnAction(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            if (tb.OnImage == "background")
            {
                PopupPenSize.IsOpen = false;
                ButtonPenSize.IsOn = false;
                PopupBackgrounds.PlacementTarget = ButtonBackground;
                PopupBackgrounds.IsOpen = tb.IsOn;
            }
        }

        /// <summary>
        /// Picking a background also closes the popup and clears its opener button so that the two
        /// stay in step.
        /// </summary>
        private void Background_OnAction(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            TurnOffOthersForGroup(tb);
            ButtonBackground.IsOn = false;
            PopupBackgrounds.IsOpen = false;
            OnBackgroundSelected?.Invoke(tb.OnImage);
        }
        public void ShiftToolBar(ToolbarShift shift)
        {
            ClosePopups();
            ShiftUp.Visibility = shift == ToolbarShift.Down ? Visibility.Visible : Visibility.Collapsed;
            ShiftDown.Visibility = shift == ToolbarShift.Up ? Visibility.Visible : Visibility.Collapsed;
            VerticalAlignment = shift == ToolbarShift.Up ? VerticalAlignment.Top  : VerticalAlignment.Bottom;
            _isAtTop = shift == ToolbarShift.Up;
        }
        /// <summary>
        /// The shift buttons act as momentary buttons: they are reset to off straight after use.
        /// </summary>
        private void OnShift_Action(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            ShiftToolBar(tb.OnImage == "shift_up" ? ToolbarShift.Up : ToolbarShift.Down);
            tb.IsOn = false;
        }

    
        /// <summary>
        /// Fires on the press that ends in the off state, so one click sends exactly one undo or
        /// redo with the button's OnImage as the action.
        /// </summary>
        private void OnUndoRedo_Action(object sender, ButtonActionEventArgs args)
        {
            if (args.Action != DualStateButtonAction.PressedOff) return;
            if (!(sender is ToolbarButton tb)) return;
            ClosePopups();
            OnUndoSelected?.Invoke(tb.OnImage);

        }
        private void ButtonShapeSize_OnOnAction(object sender, ButtonActionEventArgs args)
        {
            PopupBackgrounds.IsOpen = false;
            ButtonBackground.IsOn = false;
            PopupShapeSize.PlacementTarget = ButtonShapeSize;
            PopupShapeSize.IsOpen = ButtonShapeSize.IsOn;

        }

        /// <summary>
        /// The OnImage is expected to look like "shape_size_3"; the third underscore-separated part
        /// is the size sent to the host. A name with fewer parts throws IndexOutOfRangeException.
        /// </summary>
        private void OnShapeSize_Action(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            string size = tb.OnImage.Split('_')[2];
            TurnOffOthersForGroup(tb);
            OnShapeSizeSelected?.Invoke(size);
            PopupShapeSize.IsOpen = false;
            ButtonShapeSize.IsOn = false;
        }
        private void OnPenSize_Action(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            string size = tb.OnImage.Split('_')[2];
            TurnOffOthersForGroup(tb);
            OnPenSizeSelected?.Invoke(size);
            PopupPenSize.IsOpen = false;
            ButtonPenSize.IsOn = false;
        }

        private void OnTouchZoom_Action(object sender, ButtonActionEventArgs args)
        {
            if (!(sender is ToolbarButton tb)) return;
            ClosePopups();
            // In minimal mode no drawing tool is visible, so the tool state is left alone.
            if (tb.OnImage == "zoom_mode" && !IsMinimal)
            {
                _lastToolButtonSelected.IsOn = false;
                TurnOffButton("eraser");
                HideColors();
            }
            OnTouchZoomSelected?.Invoke(tb.OnImage);
        }

        /// <summary>
        /// Popups and the buttons that open them are reset together, or a button would stay on with
        /// its popup closed.
        /// </summary>
        private void ClosePopups()
        {
            PopupPenSize.IsOpen = false;
            PopupShapeSize.IsOpen = false;
            PopupBackgrounds.IsOpen = false;
            ButtonPenSize.IsOn = false;
            ButtonShapeSize.IsOn = false;
            ButtonBackground.IsOn = false;
        }
        private void HideColors()
        {
            ButtonPenSize.Visibility = Visibility.Hidden;
            ButtonShapeSize.Visibility = Visibility.Collapsed;
            StackPanelHlColors.Visibility = Visibility.Collapsed;
            StackPanelPenColors.Visibility = Visibility.Collapsed;
            StackPanelShapeColors.Visibility = Visibility.Hidden;
        }
        private void ButtonSaveAs_OnClick(object sender, RoutedEventArgs e)
        {
            OnSaveAsSlide?.Invoke("");

        }
        public void EnableSaveAsSlide(bool enable)
        {
            ButtonSaveAs.IsEnabled = enable;
        }

        /// <summary>
        /// Only takes effect on the next load, because SetSizes runs from the Loaded handler.
        /// </summary>
        public void SetButtonSize(int h, int w)
        {
            _buttonSize = h;
            _buttonSizeW = w;
            Height = h;
        }
        private void SaveAsImage_MouseEnter(object sender, MouseEventArgs e)
        {
            SaveAsImage.Visibility = Visibility.Collapsed;
            SaveAsImageHover.Visibility = Visibility.Visible;
        }

        private void SaveAsImage_MouseLeave(object sender, MouseEventArgs e)
        {
            SaveAsImageHover.Visibility = Visibility.Collapsed;
            SaveAsImage.Visibility = Visibility.Visible;
        }

        private int _buttonSizeW;
        public void DeselectAll()
        {
            foreach (var button in _buttons)
            {
                button.IsOn = false;
            }
        }

    }
}
