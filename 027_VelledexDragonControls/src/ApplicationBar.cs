/*
 * Toolbar-based application bar whose tools each stand for an IApplicationBarButton page.
 * AddButton registers a button, builds a matching Tool and appends a normal and a selected image;
 * the selection events then drive NavigationService. SetAlignment fixes position and colours for
 * top or bottom placement, and SetButtonSize derives ToolsPerPage from that alignment, so
 * alignment must be set before button size, as the constructor does. Buttons and tools are linked
 * only through button.Index, which serves as the tool index and as half the image index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Controls.Interface;
using System.Windows.Forms;
using EvreRex.Common;
using EvreRex.Common.Layout;
using EvreRex.ToolBar;
using Velledex.Dragon.Navigation;

namespace Velledex.Dragon.Controls
{
    public partial class ApplicationBar : EvreRex.ToolBar.ToolBar, IApplicationBar
    {
        #region Events

        public event EventHandler<ApplicationBarIndexChangedEventArgs> IndexChanged;

        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        #endregion Events

        #region Properties

        public ApplicationBarVAlign Alignment { get; private set; }

        public ApplicationBarButtonSize ButtonSize { get; private set; }

        public System.Drawing.Color BackgroundColor { get; set; }
        
        public List<IApplicationBarButton> Buttons { get; private set; }

        public double DefaultSize { get; private set; }

        public System.Drawing.Color ForegroundColor { get; private set; }

        public bool IsMenuEnabled { get; set; }

        public bool IsInitialized { get; set; }

        public bool IsVisible { get; set; }

        public double MiniSize { get; private set; }

        public ApplicationBarMode Mode { get; set; }

        /// <summary>
        /// Returns null when nothing is highlighted (index -1, as after UnselectButtons);
        /// SingleOrDefault throws if two buttons share the highlighted Index.
        /// </summary>
        public IApplicationBarButton HighlightedButton
        {
            get { return Buttons.SingleOrDefault(b => b.Index == KeyNavigation.HighlightedToolIndex); }
        }

        public IApplicationBarButton SelectedButton
        {
            get { return Buttons.SingleOrDefault(b => b.Index == SelectedToolIndex);}
        }

        #endregion Properties

        #region Fields

        private const int MaxTopAlignButtons = 6;

        private const int MaxBottomAlignButtons = 4;

        /// <summary>
        /// Bottom placement puts the bar at y=546, so with the default height of 74 its lower edge
        /// lands at 620.
        /// </summary>
        private readonly System.Drawing.Point _bottomLocation = new System.Drawing.Point(0, 546);
        private readonly System.Drawing.Point _topLocation = new System.Drawing.Point(0, 0);

        #endregion Fields

        /// <summary>
        /// A null button, a bar already holding six buttons, or a button whose Text is already in
        /// use is silently ignored, and the caller is not told of the rejection.
        /// </summary>
        public void AddButton(IApplicationBarButton button, int imagetopmargin)
        {
            if (button == null) return;
            if (Alignment == ApplicationBarVAlign.Top && Buttons.Count > (MaxTopAlignButtons - 1)) return;
            if (Alignment == ApplicationBarVAlign.Bottom && Buttons.Count > (MaxTopAlignButtons - 1)) return;
            if (Buttons.SingleOrDefault(b => b.Text == button.Text) != null) return;

            Buttons.Add(button);

            // Images are stored two per button, so the image indices assume buttons are added in
            // ascending Index order starting at 0; Index 2, for example, uses image 4 normally and
            // image 5 when selected or highlighted.
            var tool = new Tool
                           {
                               Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold),
                               FontSelected = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold),
                               FontHighlighted = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold),
                               ForeColor = System.Drawing.Color.FromArgb(80, 80, 80),
                               ForeColorSelected = System.Drawing.Color.White,
                               ForeColorHighlighted = System.Drawing.Color.White,
                               ImageIndex = (button.Index * 2),
                               ImageMargins = new Margins { Bottom = 0, Left = 0, Right = 0, Top = imagetopmargin },
                               ImageAlignment = EvreRex.Common.Layout.Alignment.MiddleCenter,
                               ImageSelectedIndex = ((button.Index * 2) + 1),
                               ImageHighlightedIndex = ((button.Index * 2) + 1),
                               StretchImage = false,
                               Text = button.Text,
                               TextMargins = new Margins { Bottom = 07, Left = 0, Right = 0, Top = 0 }
                           };

            Tools.Add(tool);

            // The resource is looked up in the assembly that called AddButton and is prefixed by
            // that assembly's simple name, cut from the full name at the first comma; a name "X"
            // and an ImageFromResx of "Icons.home.png" give "X.Icons.home.png".
            var currentAssembly = System.Reflection.Assembly.GetCallingAssembly();
            var namespaceToken = currentAssembly.GetName().ToString().Split(",".ToCharArray());
            var namespaceString = namespaceToken[0];

            var image = new PngImage();
            
            if (!string.IsNullOrEmpty(button.ImageFromResx))
            {
                image.LoadImageFromAssembly(currentAssembly, string.Format("{0}.{1}", namespaceString, button.ImageFromResx));
            }

            // The image is added even when nothing was loaded, which keeps the two-per-button
            // layout that the index arithmetic above relies on.
            Images.Add(image);

            var imageSelected = new PngImage();

            if (!string.IsNullOrEmpty(button.ImageSelectedFromResx))
            {
                imageSelected.LoadImageFromAssembly(currentAssembly, string.Format("{0}.{1}", namespaceString, button.ImageSelectedFromResx));
            }

            Images.Add(imageSelected);
        }

        /// <summary>
        /// Focus this instance.
        /// </summary>
        public void Focus()
        {
            // The bar is made visible first because a hidden control cannot take focus; the bool
            // returned by base.Focus is discarded.
            Visible = true;
            base.Focus();
        }

        /// <summary>
        /// Only position and colours change here; ToolsPerPage keeps the value computed for the
        /// previous alignment until SetButtonSize is called again.
        /// </summary>
        public void SetAlignment(ApplicationBarVAlign alignment)
        {
            Alignment = alignment;
            Location = alignment == ApplicationBarVAlign.Top ? _topLocation : _bottomLocation;
            Cursor.CursorColor = (alignment == ApplicationBarVAlign.Top) ? WindowManagement.VelledexBlue : System.Drawing.Color.Black;
            Cursor.CursorBackground.Color1 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.Gainsboro : System.Drawing.Color.Black;
            Cursor.CursorBackground.Color4 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.FromArgb(64, 64, 64) : System.Drawing.Color.Black;

            GradientBackground.Color1 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.White : System.Drawing.Color.DimGray;
            GradientBackground.Color2 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.Empty : System.Drawing.Color.Black;
            GradientBackground.Color3 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.Empty : System.Drawing.Color.Black;
            GradientBackground.Color4 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.Silver : System.Drawing.Color.DimGray;

            GradientBackgroundFocused.Color1 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.White : System.Drawing.Color.DimGray;
            GradientBackgroundFocused.Color2 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.Empty : System.Drawing.Color.Black;
            GradientBackgroundFocused.Color3 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.Empty : System.Drawing.Color.Black;
            GradientBackgroundFocused.Color4 = (alignment == ApplicationBarVAlign.Top) ? System.Drawing.Color.Silver : System.Drawing.Color.DimGray;
        }

        public void SelectButton(string buttonName)
        {
            // Text is the lookup key here, and it is unique because AddButton rejects duplicate
            // text.
            var button = Buttons.SingleOrDefault(b => b.Text == buttonName);
            if (button == null) return;
            // The handler is detached while the index is set, so a selection made in code does not
            // run OnSelectedToolIndexChanged and navigate; it is reattached immediately
            // afterwards.
            SelectedToolIndexChanged -= OnSelectedToolIndexChanged;
            SelectedToolIndex = button.Index;
            SelectedToolIndexChanged += OnSelectedToolIndexChanged;
        }

        /// <summary>
        /// Static always reserves the maximum number of slots, six at the top and four at the
        /// bottom. Any other size uses the current tool count capped at that maximum, so bottom
        /// alignment with three tools gives 3 and with five tools gives 4. AddButton does not
        /// refresh this value.
        /// </summary>
        public void SetButtonSize(ApplicationBarButtonSize size)
        {
            ButtonSize = size;
            if (size == ApplicationBarButtonSize.Static)
            {
                ToolsPerPage = Alignment == ApplicationBarVAlign.Top ? MaxTopAlignButtons : MaxBottomAlignButtons;
            }
            else
            {
                ToolsPerPage = Alignment == ApplicationBarVAlign.Top ? ((Tools.Count < MaxTopAlignButtons) ? Tools.Count : MaxTopAlignButtons) : ((Tools.Count < MaxBottomAlignButtons) ? Tools.Count : MaxBottomAlignButtons);
            }
        }

        /// <summary>
        /// The explicit interface members forward to the Control implementations.
        /// </summary>
        void IApplicationBar.BringToFront()
        {
            base.BringToFront();
        }

        System.Drawing.Point IApplicationBar.Location
        {
            get
            {
                return base.Location;
            }
        }

        System.Drawing.Size IApplicationBar.Size
        {
            get
            {
                return base.Size;
            }
        }

        public void UnselectButtons()
        {
            // -1 means no selection; both handlers below find no matching button for it and return
            // early.
            SelectedToolIndex = -1;
            KeyNavigation.HighlightedToolIndex = -1;
        }

        /// <summary>
        /// Hides the base Dispose so that a call here ends in the designer's Dispose(bool), which
        /// releases components before the base class; GC.SuppressFinalize then skips finalization.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Event Handlers

        /// <summary>
        /// Runs when the selected index changes through the bar. It removes a back entry and
        /// navigates to the chosen button's page; then, for pages implementing IPageOperation, it
        /// shows the operation if that operation reports itself visible.
        /// </summary>
        private void OnSelectedToolIndexChanged(object sender, EventArgs e)
        {
            var button = Buttons.SingleOrDefault(b => b.Index == SelectedToolIndex);
            if (button == null) return;
            var navigation = NavigationService.Navigation;
            navigation.RemoveBackEntry();
            navigation.Navigate(button.Page);
            var pageOp = button.Page as IPageOperation;
            if (pageOp == null) return;
            if (pageOp.IsOperationVisible())
            {
                pageOp.ShowOperation();
            }
        }

        /// <summary>
        /// Toggles the page operation when the already selected tool is pressed again. Hiding the
        /// operation also clears both selection and highlight.
        /// </summary>
        private void OnSelectedToolPressedAgain(object sender, EventArgs eventArgs)
        {
            var button = Buttons.SingleOrDefault(b => b.Index == SelectedToolIndex);
            if (button == null) return;
            var pageOp = button.Page as IPageOperation;
            if (pageOp == null) return;
            if (pageOp.IsOperationVisible())
            {
                pageOp.HideOperation();
                UnselectButtons();
            }
            else
            {
                pageOp.ShowOperation();
            }
        }

        #endregion Event Handlers
    }
}
