/*
 * Builds a full-screen page whose background panel holds a semi-transparent black overlay and
 * turns any click on the page, the panel or the overlay into one DitheredClick event. The
 * constructor sizes both panels from the root frame's view, so that view must already exist when
 * the page is created. Clicks go through BackClick to the handlers stored in cb. OnNavigatedTo
 * copies the page's Background into the panel's BackgroundImage each time the page is shown.
 */
namespace Velledex.Dragon.Controls
{
    using System;  
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using Common;
    using Velledex.Dragon.Navigation;
    using Interface;
    using EvreRex.TransparentControls;

    public class DitheredPage : Page, IDitheredPage
    {
        /// <summary>
        /// Assigned to the page's Name in the constructor.
        /// </summary>
        public static readonly string PageName = "DitheredPage";
        /// <summary>
        /// Backing delegate for DitheredClick; it is null while no handler is attached.
        /// </summary>
        private EventHandler cb;
        private IContainer components = null;

        public event EventHandler DitheredClick
        {
            add
            {
                // Lock-free update: if another thread swaps cb between the read and the
                // CompareExchange, the returned value differs from expected and the loop retries
                // with it.
                EventHandler expected;
                EventHandler cb = this.cb;
                do
                {
                    expected = cb;
                    EventHandler updated = (EventHandler) Delegate.Combine(expected, value);
                    cb = Interlocked.CompareExchange<EventHandler>(ref this.cb, updated, expected);
                }
                while (cb != expected);
            }
            remove
            {
                EventHandler expected;
                EventHandler cb = this.cb;
                do
                {
                    expected = cb;
                    // Removing a handler that was never added leaves the list unchanged.
                    EventHandler updated = (EventHandler) Delegate.Remove(expected, value);
                    cb = Interlocked.CompareExchange<EventHandler>(ref this.cb, updated, expected);
                }
                while (cb != expected);
            }
        }

        public DitheredPage()
        {
            this.BackgroundPanel = new TPanel();
            this.DitheredOverlay = new TPanelVista();
            base.Controls.Add(this.DitheredOverlay);
            base.Controls.Add(this.BackgroundPanel);
            this.BackgroundPanel.BackColor = Color.MediumAquamarine;
            this.BackgroundPanel.Controls.Add(this.DitheredOverlay);
            this.BackgroundPanel.Location = new Point(0, 0);
            this.BackgroundPanel.Name = "_backgroundPanel";
            this.BackgroundPanel.Size = DragonApplication.Current.RootFrame.View.Size;
            this.DitheredOverlay.BackColor = Color.Aqua;
            this.DitheredOverlay.BorderColor = Color.Black;
            this.DitheredOverlay.GradientBackground.Color1 = Color.Black;
            this.DitheredOverlay.GradientBackground.Color2 = Color.Black;
            this.DitheredOverlay.GradientBackground.Color3 = Color.Black;
            this.DitheredOverlay.GradientBackground.Color4 = Color.Black;
            this.DitheredOverlay.Location = new Point(0, 0);
            this.DitheredOverlay.Name = "_ditheredOverlay";
            this.DitheredOverlay.Opacity = 180;
            this.DitheredOverlay.Size = DragonApplication.Current.RootFrame.View.Size;
            // All three surfaces feed BackClick, so a click anywhere on the page raises
            // DitheredClick.
            base.Click += new EventHandler(this.BackClick);
            this.BackgroundPanel.Click += new EventHandler(this.BackClick);
            this.DitheredOverlay.Click += new EventHandler(this.BackClick);
            base.Name = PageName;
            base.Visible = true;
        }

        private void BackClick(object sender, EventArgs e)
        {
            // The local copy keeps a concurrent remove from turning the delegate null between the
            // check and the call.
            EventHandler handler = this.cb;
            if (handler != null)
            {
                // The sender is always the page, whichever control was clicked.
                handler(this, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // This runs after base.OnNavigatedTo, so it takes Background as it stands once the
            // base handler has finished.
            this.BackgroundPanel.BackgroundImage = base.Background;
        }

        protected readonly TPanel BackgroundPanel;
        protected readonly TPanelVista DitheredOverlay;
    }
}
