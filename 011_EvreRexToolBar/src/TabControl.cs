/*
 * A tab control: one ToolBar acts as the tab bar, and a collection of TabPage controls shares the
 * rest of the control's area. Most appearance and behaviour properties pass straight through to
 * that toolbar and keep no local copy. Inserting a page into TabPages sizes it, adds it to
 * Controls and inserts its Header into the toolbar's tools at the same index; removing a page
 * undoes these steps. Selection flows both ways: a toolbar selection change brings the matching
 * page to front and raises SelectedTabIndexChanged, and setting SelectedTabIndex writes the
 * toolbar index with that handler detached. Changing TabBarPosition re-docks the toolbar and
 * recomputes every page's bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EvreRex.Common;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvreRex.ToolBar
{
	public class TabControl:EvreRex.Common.DoubleBufferingControl 
	{
		/// <summary>
		/// These defaults feed the Reset and ShouldSerialize pairs, so the designer writes a
		/// property only when its value differs from them.
		/// </summary>
		private static Color CDefaultBorderColor=Color.DimGray;
		private static Color CDefaultBorderColorFocused=Color.White;
		private static Color CDefaultSeparatorColor=Color.Black;
		
		private const TabBarPositions CDefaultTabBarPosition = TabBarPositions.Bottom;
				
		private const int CDefaultTabBarHeight = 40;
		private const int CDefaultTabBarWidth = 40;
		
		private const int CDefaultMinMouseMove = 50;
		
		private const int CDefaultTabsPerPage=4;

		private const int CDefaultSelectedTabIndex=-1;
		private const bool CDefaultShowSeparators = true;
		private const bool CDefaultContinuousScroll = false;
		private const bool CDefaultAutoScaleImages = true;
		private const bool CDefaultUseGradientBackground = true;
		private const bool CDefaultShowCursorOnFirstTouch = false;
		
		/// <summary>
		/// Static, so every TabControl shares one image, and replacing it through any instance
		/// disposes the image all of them saw.
		/// </summary>
		internal static Bitmap s_BackgroundImage;

		private ToolBar m_Toolbar;
		private TabPageCollection m_TabPages;
		private TabBarPositions m_TabBarPosition = TabBarPositions.Bottom;
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// The position is written to the field, not the property, because the property setter
		/// calls UpdateLayout, which needs m_Toolbar. InitToolbar must run before TabBarHeight is
		/// set, since that property writes the toolbar's Height.
		/// </summary>
		public TabControl()
		{
			InitializeComponent();
			m_TabPages = new TabPageCollection(this);
			m_TabPages.InsertComplete += new TabPageCollectionChangedEventHandler(OnTabPageInsertComplete);
			m_TabPages.RemoveEvent += new TabPageCollectionChangedEventHandler(OnTabPageRemove);
			m_TabBarPosition = CDefaultTabBarPosition;
			InitToolbar();
			this.TabBarHeight = CDefaultTabBarHeight;
		}

		#region EvreRex.Common.Control

		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				// The check compares against the toolbar's colour, not base.BackColor, and the
				// setter writes both so they stay equal.
				if(m_Toolbar.BackColor != value)
				{
					m_Toolbar.BackColor = value;
					base.BackColor = value;
				}
			}
		}

		#endregion
		#region Properties

		public CursorSettings TabBarCursor
		{
			get
			{
				// m_Toolbar is null after Dispose, so this returns null instead of throwing.
				if(m_Toolbar!=null && m_Toolbar.Cursor!=null)
				{
					return m_Toolbar.Cursor;
				}
				return null;
			}		
		}

		public TabBarPositions TabBarPosition
		{
			get
			{
				return m_TabBarPosition;
			}
			set
			{
				if(m_TabBarPosition!=value)
				{
					m_TabBarPosition = value;
					UpdateLayout();
				}
			}
		}

		protected virtual bool ShouldSerializeTabBarPosition() { return (m_TabBarPosition != CDefaultTabBarPosition); }
		protected virtual void ResetTabBarPosition()
		{
			this.TabBarPosition = CDefaultTabBarPosition;
		}

		public Bitmap StaticBackgroundImage
		{
			get
			{
				return s_BackgroundImage;
			}
			set
			{
				// The previous image is disposed before the new one is stored, so this control
				// takes ownership of every bitmap assigned here. Only pages that already have a
				// BackgroundImage are told to refresh.
				if(s_BackgroundImage!=null)
				{
					s_BackgroundImage.Dispose();
				}
				s_BackgroundImage = value;

                for (int i = 0; i < m_TabPages.Count; i++)
                {
                    if (m_TabPages[i].BackgroundImage != null)
                        m_TabPages[i].RefreshBackground();
                }
			}
		}

		protected virtual void ResetStaticBackgroundImage()
		{
			StaticBackgroundImage = null;
		}

		protected virtual bool ShouldSerializeStaticBackgroundImage()
		{
			return (StaticBackgroundImage != null);
		}


		public int MinMouseMove 
		{
			get 
			{
				return m_Toolbar.MinMouseMove;
			}
			set 
			{
				m_Toolbar.MinMouseMove = value;
			}
		}
		protected virtual void ResetMinMouseMove()
		{
			MinMouseMove = CDefaultMinMouseMove;
		}

		protected virtual bool ShouldSerializeMinMouseMove() { return (MinMouseMove != CDefaultMinMouseMove); }


		public bool ShowSeparators 
		{
			get 
			{
				return m_Toolbar.ShowToolsSeparators; 
			}
			set 
			{
				m_Toolbar.ShowToolsSeparators = value; 
			}
		}

		protected virtual void ResetShowSeparators()
		{
			ShowSeparators = CDefaultShowSeparators;
		}

		protected virtual bool ShouldSerializeShowSeparators() { return (ShowSeparators != CDefaultShowSeparators); }


		public Color SeparatorColor
		{
			get
			{
				return m_Toolbar.ToolsSeparatorColor;
			}
			set
			{
				m_Toolbar.ToolsSeparatorColor = value;
			}
		}
		protected virtual void ResetSeparatorColor()
		{
			SeparatorColor = CDefaultSeparatorColor;
		}
		protected virtual bool ShouldSerializeSeparatorColor() { return (SeparatorColor != CDefaultSeparatorColor); }

		/// <summary>
		/// The value lives only in the toolbar, like most properties below.
		/// </summary>
		public int ActiveTabBarPage
		{
			get
			{
				return m_Toolbar.ActivePage;
			}
			set
			{
				m_Toolbar.ActivePage = value;
			}
		}

		/// <summary>
		/// Always true, so the designer writes the active page even when it is the default.
		/// </summary>
		protected virtual bool ShouldSerializeActiveTabBarPage()
		{
			return true;
		}

		public int TabBarWidth
		{
			get
			{
				return m_Toolbar.Width;
			}
			set
			{
				if(m_Toolbar.Width!=value)
				{
					m_Toolbar.Width = value;
					UpdateTabPageSizes();
				}
			}
		}

		/// <summary>
		/// Width matters only when the bar is vertical. With Top or Bottom docking, the width is
		/// neither serialized nor reset.
		/// </summary>
		protected virtual bool ShouldSerializeTabBarWidth()
		{
			return (TabBarWidth!=CDefaultTabBarWidth) && ((TabBarPosition == TabBarPositions.Left)||(TabBarPosition==TabBarPositions.Right));
		}

		protected virtual void ResetTabBarWidth()
		{
			if((TabBarPosition == TabBarPositions.Left)||(TabBarPosition==TabBarPositions.Right))
			{
				TabBarWidth = CDefaultTabBarWidth;
			}
		}

		public int TabBarHeight
		{
			get
			{
				return m_Toolbar.Height;
			}
			set
			{
				if(m_Toolbar.Height!=value)
				{
					m_Toolbar.Height = value;
					UpdateTabPageSizes();
				}
			}
		}

		protected virtual bool ShouldSerializeTabBarHeight()
		{
			return (TabBarHeight!=CDefaultTabBarHeight) && ((TabBarPosition == TabBarPositions.Top)||(TabBarPosition==TabBarPositions.Bottom));
		}

		protected virtual void ResetTabBarHeight()
		{
			if((TabBarPosition == TabBarPositions.Top)||(TabBarPosition==TabBarPositions.Bottom))
			{
				TabBarHeight = CDefaultTabBarHeight;
			}
		}


		public bool AutoScaleImages
		{
			get
			{
				return m_Toolbar.AutoScaleImages;
			}
			set
			{
				m_Toolbar.AutoScaleImages = value;
			}
		}

		protected virtual void ResetAutoScaleImages()
		{
			AutoScaleImages = CDefaultAutoScaleImages;
		}

		protected virtual bool ShouldSerializeAutoScaleImages() { return (AutoScaleImages != CDefaultAutoScaleImages); }


		public bool UseGradientBackground 
		{
			get 
			{
				return m_Toolbar.UseGradientBackground; 
			}
			set 
			{
				m_Toolbar.UseGradientBackground = value; 
			}
		}

		protected virtual void ResetUseGradientBackground()
		{
			UseGradientBackground = CDefaultUseGradientBackground;
		}

		protected virtual bool ShouldSerializeUseGradientBackground() { return (UseGradientBackground != CDefaultUseGradientBackground); }


		public TabPageCollection TabPages
		{
			get
			{
				return m_TabPages;
			}
		}
		protected virtual void ResetTabPages()
		{
			TabPages.Clear();
		}
		

		/// <summary>
		/// The focused colour is overwritten too, so the border looks the same with or without
		/// focus. The getter reads only the unfocused colour.
		/// </summary>
		public Color BorderColor
		{
			get
			{
				return m_Toolbar.BorderColor;
			}
			set
			{
				m_Toolbar.BorderColor = value;
				m_Toolbar.BorderColorFocused = value;
			}
		}

		protected virtual void ResetBorderColor()
		{
			BorderColor = CDefaultBorderColor;
		}

		protected virtual bool ShouldSerializeBorderColor() { return(BorderColor!=CDefaultBorderColor); }


		public InkColor GradientBackground
		{
			get
			{
				return m_Toolbar.GradientBackground;
			}
		}

        /// <summary>
        /// Only the first and last stops get colours; Color2 and Color3 are emptied, matching the
        /// defaults set in InitToolbar.
        /// </summary>
        protected virtual void ResetGradientBackground()
        {
            m_Toolbar.GradientBackground.Color1 = Color.FromArgb(149, 149, 149);
            m_Toolbar.GradientBackground.Color2 = Color.Empty;
            m_Toolbar.GradientBackground.Color3 = Color.Empty;
            m_Toolbar.GradientBackground.Color4 = Color.FromArgb(36,36,36);
        }

		/// <summary>
		/// Unlike TabBarCursor, this has no null check and needs a live toolbar.
		/// </summary>
		public InkColor ActiveTabColors
		{
			get
			{
				return m_Toolbar.Cursor.CursorBackground;
			}
		}

		protected virtual void ResetActiveTabColors()
		{
			ActiveTabColors.Color1 = Color.LightGray;
			ActiveTabColors.Color2 = Color.Empty;
			ActiveTabColors.Color3 = Color.Empty;
			ActiveTabColors.Color4 = Color.DimGray;
		}


		public int SelectedTabIndex
		{
			get
			{
				return m_Toolbar.SelectedToolIndex;
			}
			set
			{
				// The setter ignores the write when there are no pages, when the value equals the
				// current index, or when the value is negative. Example: with three pages and
				// index 1, setting 2 detaches the toolbar handler, writes 2 and reattaches the
				// handler. It then brings page 2 to front and raises SelectedTabIndexChanged
				// exactly once. Without the detach, the toolbar event would run the same steps a
				// second time.
				if((!AnyTabPage)||(m_Toolbar.SelectedToolIndex == value)|| ((value<0)&&(AnyTabPage)))
				{
					return;
				}
				
				m_Toolbar.SelectedToolIndexChanged -= new EventHandler(OnSelectedToolIndexChanged);
				m_Toolbar.SelectedToolIndex = value;
				m_Toolbar.SelectedToolIndexChanged += new EventHandler(OnSelectedToolIndexChanged);
				SelectTabPage(m_Toolbar.SelectedToolIndex);
				OnSelectedTabIndexChanged(EventArgs.Empty);
			}
		}

		protected virtual void ResetSelectedTabIndex()
		{	
			// Because negative values are ignored while pages exist, this reset has an effect only
			// when TabPages is empty.
			SelectedTabIndex = CDefaultSelectedTabIndex;
		}

		protected virtual bool ShouldSerializeSelectedTabIndex() { return (SelectedTabIndex != CDefaultSelectedTabIndex); }
		
		public int TabsPerPage
		{
			get
			{
				return m_Toolbar.ToolsPerPage;
			}
			set
			{
				m_Toolbar.ToolsPerPage = value;
			}
		}

		protected virtual void ResetTabsPerPage()
		{
			TabsPerPage = CDefaultTabsPerPage;
		}

		protected virtual bool ShouldSerializeTabsPerPage() { return (TabsPerPage != CDefaultTabsPerPage); }


		public override byte BackgroundOpacityPercent
		{
			get
			{
				return m_Toolbar.BackgroundOpacityPercent;
			}

			set
			{
				m_Toolbar.BackgroundOpacityPercent = value;
			}
		}

		public override byte OpacityPercent
		{
			get
			{
				return m_Toolbar.OpacityPercent;
			}

			set
			{
				m_Toolbar.OpacityPercent = value;
			}
		}


		public PngImageCollection Images
		{
			get
			{
				return m_Toolbar.Images;
			}
		}

		protected virtual void ResetImages()
		{
			Images.Clear();
		}


		public bool ContinuousScroll 
		{
			get 
			{
				return m_Toolbar.ContinuousScroll;
			}
			set 
			{
				m_Toolbar.ContinuousScroll = value;
			}
		}

		/// <summary>
		/// Returns true only when the value is true, which is the same as differing from the false
		/// default.
		/// </summary>
		protected virtual bool ShouldSerializeContinuousScroll() { return (ContinuousScroll); }
		protected virtual void ResetContinuousScroll()
		{
			ContinuousScroll = CDefaultContinuousScroll;
		}


		public bool ShowCursorOnFirstTouch 
		{
			get 
			{
				return m_Toolbar.ShowCursorOnFirstTouch;
			}
			set 
			{
				m_Toolbar.ShowCursorOnFirstTouch = value;
			}
		}

		protected virtual bool ShouldSerializeShowCursorOnFirstTouch() { return (ShowCursorOnFirstTouch); }
		protected virtual void ResetShowCursorOnFirstTouch()
		{
			ShowCursorOnFirstTouch = CDefaultShowCursorOnFirstTouch;
		}

	
		public TabPage SelectedTabPage
		{
			get
			{
				// If the toolbar index falls outside the collection, including -1, the getter
				// returns null.
				if((SelectedTabIndex<0)||(SelectedTabIndex>=TabPages.Count))
				{
					return null;
				}
				return TabPages[SelectedTabIndex];
			}
			set
			{
				// A page that is not in TabPages is ignored and leaves the selection unchanged.
				if(TabPages.Contains(value))
				{
					SelectedTabIndex = TabPages.IndexOf(value);
				}
			}
		}
		
		protected virtual bool ShouldSerializeSelectedTabPage()
		{
			// Never written, because SelectedTabIndex already carries the same information.
			return false;
		}


		#endregion

		#region Events
		public event EventHandler SelectedTabIndexChanged;
		protected virtual void OnSelectedTabIndexChanged(EventArgs e)
		{
			if(SelectedTabIndexChanged!=null)
			{
				SelectedTabIndexChanged(this,e);
			}
		}

		#endregion

		/// <summary>
		/// UpdateLayout docks the toolbar before it is styled. The focused gradient is copied from
		/// the normal gradient, and the PropertyChanged subscription keeps the two in step
		/// afterwards. SetDefaultValues keeps the current first and last gradient colours as
		/// defaults and empties the middle two.
		/// </summary>
		private void InitToolbar()
		{
			m_Toolbar = new ToolBar();
			UpdateLayout();
			m_Toolbar.Cursor.SetDefaultValues(Color.DimGray,new InkColor(Color.LightGray,Color.Empty,Color.Empty,Color.DimGray),Color.LightGray,0,new Margins(0,0,0,0),true);
			m_Toolbar.Cursor.ResetCursorSettings();
            m_Toolbar.BorderColor = Color.DimGray;
            m_Toolbar.BorderColorFocused = Color.DimGray;
            m_Toolbar.GradientBackground.SetDefaultValues(m_Toolbar.GradientBackground.Color1, Color.Empty, Color.Empty, m_Toolbar.GradientBackground.Color4);
			m_Toolbar.GradientBackgroundFocused.Color1 = m_Toolbar.GradientBackground.Color1;
			m_Toolbar.GradientBackgroundFocused.Color2 = m_Toolbar.GradientBackground.Color2;
			m_Toolbar.GradientBackgroundFocused.Color3 = m_Toolbar.GradientBackground.Color3;
			m_Toolbar.GradientBackgroundFocused.Color4 = m_Toolbar.GradientBackground.Color4;
			m_Toolbar.ShowCursorOnFirstTouch=CDefaultShowCursorOnFirstTouch;
			m_Toolbar.ContinuousScroll=CDefaultContinuousScroll;

			m_Toolbar.GradientBackground.PropertyChanged += new PropertyChangedEventHandler(GradientBackground_PropertyChanged);

			m_Toolbar.SelectedToolIndexChanged+=new EventHandler(OnSelectedToolIndexChanged);
			this.Controls.Add(m_Toolbar);
		}

		private void UpdateLayout()
		{
			// When the orientation flips, the cross dimension is reset to its default of 40.
			// Example: Bottom to Left turns horizontal into vertical, and ResetTabBarWidth passes
			// its Left/Right guard because the position is already Left. Bottom to Top keeps the
			// horizontal orientation, so the custom height survives. Unknown positions fall back
			// to Bottom.
			Orientation oldOrientation = m_Toolbar.Orientation;
			switch(TabBarPosition)
			{
				case TabBarPositions.Top:
				{
					m_Toolbar.Orientation=Orientation.Horizontal;
					m_Toolbar.Dock = DockStyle.Top;
					break;
				}
				case TabBarPositions.Left:
				{
					m_Toolbar.Orientation=Orientation.Vertical;
					m_Toolbar.Dock = DockStyle.Left;
					break;
				}
				case TabBarPositions.Right:
				{
					m_Toolbar.Orientation=Orientation.Vertical;
					m_Toolbar.Dock = DockStyle.Right;
					break;
				}
				case TabBarPositions.Bottom:
				{
					m_Toolbar.Orientation=Orientation.Horizontal;
					m_Toolbar.Dock = DockStyle.Bottom;
					break;
				}
				default:
				{
					m_Toolbar.Orientation=Orientation.Horizontal;
					m_Toolbar.Dock = DockStyle.Bottom;
					break;
				}				
			}
			if(m_Toolbar.Orientation!=oldOrientation)
			{
				if(m_Toolbar.Orientation==Orientation.Vertical )
				{
					ResetTabBarWidth();
				}
				else if(m_Toolbar.Orientation==Orientation.Horizontal )
				{
					ResetTabBarHeight();
				}
			}
			UpdateTabPageSizes();
		}

		private bool AnyTabPage
		{
			get
			{
				return ((TabPages!=null)&&(TabPages.Count>0));
			}
		}

		/// <summary>
		/// Mirrors each normal gradient stop into the focused gradient, so focus does not change
		/// the bar's look.
		/// </summary>
		private void GradientBackground_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			m_Toolbar.GradientBackgroundFocused.Color1 = m_Toolbar.GradientBackground.Color1;
			m_Toolbar.GradientBackgroundFocused.Color2 = m_Toolbar.GradientBackground.Color2;
			m_Toolbar.GradientBackgroundFocused.Color3 = m_Toolbar.GradientBackground.Color3;
			m_Toolbar.GradientBackgroundFocused.Color4 = m_Toolbar.GradientBackground.Color4;
		}

		/// <summary>
		/// Runs when the toolbar changes its selection itself; the SelectedTabIndex setter
		/// suppresses it while it writes the index.
		/// </summary>
		private void OnSelectedToolIndexChanged(object sender, EventArgs e)
		{
			SelectTabPage(m_Toolbar.SelectedToolIndex);
			OnSelectedTabIndexChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Pages are never hidden here. All pages share the same bounds, so z-order alone decides
		/// which one shows, and out-of-range indices change nothing.
		/// </summary>
		private void SelectTabPage(int anIndex)
		{
			if((m_TabPages != null) && (anIndex>=0) && (anIndex < m_TabPages.Count))
			{
				foreach(TabPage tp in TabPages)
				{
					if(TabPages.IndexOf(tp) == anIndex)
					{
						tp.BringToFront();
					}
				}
			}
		}

		/// <summary>
		/// Both draw overrides paint nothing, so only the docked toolbar and the pages appear.
		/// </summary>
		protected override void Draw(Graphics gxOff)
		{
			return;
		}

		protected override void DrawBackGround(Graphics gxBack)
		{
			return;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			UpdateTabPageSizes();
		}

		/// <summary>
		/// Each page fills the space the bar leaves. Example: with a 240×320 control and a 40-pixel
		/// bar at the Bottom, the page is 240×280 at (0,0). At Top it sits at (0,40), and with the
		/// bar on the Left it is 200×320 at (40,0).
		/// </summary>
		private void UpdateTabPageSize(TabPage tp)
		{
			if(this.TabBarPosition == TabBarPositions.Top)
			{
				tp.Height = base.Height - this.TabBarHeight;
				tp.Width = this.Width;
				tp.Location = new Point(0, this.TabBarHeight);
			}
			else if(this.TabBarPosition == TabBarPositions.Bottom)
			{
				tp.Height = base.Height - this.TabBarHeight;
				tp.Width = this.Width;
				tp.Location = new Point(0,0);
			}
			else if(this.TabBarPosition == TabBarPositions.Left)
			{
				tp.Width = base.Width - this.TabBarWidth;
				tp.Height = base.Height;
				tp.Location = new Point(this.TabBarWidth, 0);
			}
			else if(this.TabBarPosition == TabBarPositions.Right)
			{
				tp.Width = base.Width - this.TabBarWidth;
				tp.Height = base.Height;
				tp.Location = new Point(0, 0);
			}
		}

		private void UpdateTabPageSizes()
		{
			if(AnyTabPage)
			{
				foreach(TabPage tp in TabPages)
				{
					UpdateTabPageSize(tp);
				}
			}
		}

		/// <summary>
		/// The flag is stored in DirtyParent before the inherited redraw runs.
		/// </summary>
		public virtual void RedrawBackground(Boolean bDropParent)
		{
			DirtyParent = bDropParent;
			base.RedrawBackground();
		}

		private void OnTabPageInsertComplete(object sender, TabPageCollectionEventArgs e)
		{
			// IsDesignMode is true on every platform except Windows CE. On those platforms,
			// StoreChildrenAnchors and RestoreChildrenAnchors bracket the resize.
			if(IsDesignMode)
			{
				e.TabPage.StoreChildrenAnchors();
				UpdateTabPageSize(e.TabPage);
				e.TabPage.RestoreChildrenAnchors();
			}
			else
			{
				UpdateTabPageSize(e.TabPage);
			}
			
			// If the new index equals the selected index, the page at that index leaves Controls,
			// and the check below adds it again.
			if(SelectedTabIndex == e.Index)
			{
				Controls.Remove(TabPages[e.Index]);
			}
			if(!Controls.Contains(e.TabPage))
			{
				Controls.Add(e.TabPage);
			}
			// The header goes to the same index as the page, which keeps the tool index and the
			// page index aligned for SelectTabPage.
			m_Toolbar.Tools.Insert(e.Index, e.TabPage.Header);
			
			// The first page inserted into an empty control becomes selected. Example: the
			// selection is -1, one page now exists, so the index is set to 0, which brings the
			// page to front and raises the event.
			if((SelectedTabIndex == -1)&&(AnyTabPage))
			{
				SelectedTabIndex = 0;
			}
		}

		private void OnTabPageRemove(object sender, TabPageCollectionEventArgs e)
		{
			// This is captured before the selection and tools change. Removing the selected first
			// page gives e.Index-1 = -1, which the setter ignores while pages remain, so the
			// toolbar index stays 0. Removing a selected page at index 2 instead selects index 1.
			bool firstSelected = (e.Index == 0) && (e.Index == this.SelectedTabIndex);
			if(e.Index == this.SelectedTabIndex)
			{
				SelectedTabIndex = e.Index-1;
			}
			m_Toolbar.Tools.Remove(e.TabPage.Header);
			this.Controls.Remove(e.TabPage);
			// Index 0 then names the next remaining page, which is brought to front. When no
			// page remains, as in Clear, the toolbar has already cleared the selection.
			if(firstSelected && (SelectedTabIndex == 0))
			{
				foreach(TabPage tp in TabPages)
				{
					if(tp != e.TabPage)
					{
						tp.BringToFront();
						OnSelectedTabIndexChanged(EventArgs.Empty);
						break;
					}
				}
			}
		}

		private bool IsDesignMode
		{
			get
			{
					return (System.Environment.OSVersion.Platform != PlatformID.WinCE);
			}
		}
		/// <summary>
		/// The pages and toolbar are disposed only when components exists, which
		/// InitializeComponent always creates. Nulling m_Toolbar makes TabBarCursor return null
		/// afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
				if(m_TabPages != null)
				{
					m_TabPages.Dispose();
					m_TabPages = null;
				}
				if(m_Toolbar != null)
				{
					m_Toolbar.Dispose();
					m_Toolbar = null;
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			
			 this.AutoScaleMode = AutoScaleMode.Dpi;
		}
		#endregion
	}
}
