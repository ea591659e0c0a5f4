namespace Velledex.Dragon.Navigation
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// A screen of an application: the navigation service shows it, hides it and tells it when it
    /// is navigated to and from. Background is the picture drawn behind its content.
    /// </summary>
    public class Page : UserControl, IPage
    {
        private Bitmap _background;

        public Page()
        {
            ApplicationName = string.Empty;
            Title = string.Empty;
            SubTitle = string.Empty;
        }

        public event EventHandler Obscured;
        public event EventHandler Unobscured;
        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> BeginLayoutChanged;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public string ApplicationName { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }

        /// <summary>
        /// Pages fill the frame's content area; none covers the status bar.
        /// </summary>
        public virtual bool Fullscreen
        {
            get { return false; }
        }

        public Bitmap Background
        {
            get { return _background; }
            set
            {
                _background = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Keeps the page's present look as its Background, for a page shown over it.
        /// </summary>
        public void SaveSnapshot()
        {
            if (Width <= 0 || Height <= 0)
                return;
            var snapshot = new Bitmap(Width, Height);
            DrawToBitmap(snapshot, new Rectangle(0, 0, Width, Height));
            Background = snapshot;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (_background != null)
                e.Graphics.DrawImage(_background, 0, 0);
        }

        protected void OnObscured(EventArgs e)
        {
            var handler = Obscured;
            if (handler != null)
                handler(this, e);
        }

        protected void OnUnobscured(EventArgs e)
        {
            var handler = Unobscured;
            if (handler != null)
                handler(this, e);
        }

        public virtual void OnBackKeyPress(CancelEventArgs e)
        {
            var handler = BackKeyPress;
            if (handler != null)
                handler(this, e);
        }

        public virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            var begin = BeginLayoutChanged;
            if (begin != null)
                begin(this, e);
            var handler = OrientationChanged;
            if (handler != null)
                handler(this, e);
        }

        public virtual void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
        }

        public virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
            OnObscured(EventArgs.Empty);
        }

        public virtual void OnNavigatedTo(NavigationEventArgs e)
        {
            OnUnobscured(EventArgs.Empty);
        }

        public virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }
    }
}
