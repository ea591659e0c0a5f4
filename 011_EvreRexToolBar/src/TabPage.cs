using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common;

namespace EvreRex.ToolBar
{
	/// <summary>
	/// The edge of a TabControl its tab bar is docked to.
	/// </summary>
	public enum TabBarPositions
	{
		Top,
		Bottom,
		Left,
		Right
	}

	/// <summary>
	/// A side of the tool bar's border.
	/// </summary>
	internal enum Border
	{
		Left,
		Top,
		Right,
		Bottom
	}

	public delegate void TabPageCollectionChangedEventHandler(object sender, TabPageCollectionEventArgs e);

	/// <summary>
	/// One page of a TabControl: a container whose tab in the tab bar is its Header tool, which
	/// carries the page's Text.
	/// </summary>
	public class TabPage : DoubleBufferingControl
	{
		private readonly Tool m_Header = new Tool();
		private Bitmap m_BackgroundImage;
		private List<AnchorStyles> m_StoredAnchors;

		public TabPage()
		{
			m_Header.Text = Text;
		}

		public TabPage(string aText) : this()
		{
			Text = aText;
		}

		/// <summary>
		/// The tool shown for this page in the tab bar.
		/// </summary>
		public Tool Header
		{
			get { return m_Header; }
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				m_Header.Text = value;
			}
		}

		/// <summary>
		/// The page's own background picture; without one the TabControl's shared static image is
		/// drawn, and without that the BackColor.
		/// </summary>
		public new Bitmap BackgroundImage
		{
			get { return m_BackgroundImage; }
			set
			{
				m_BackgroundImage = value;
				RefreshBackground();
			}
		}

		public void RefreshBackground()
		{
			RedrawBackground();
		}

		/// <summary>
		/// Pins every child to the top left, so a resize of the page does not move or stretch
		/// them; RestoreChildrenAnchors puts their anchors back.
		/// </summary>
		internal void StoreChildrenAnchors()
		{
			m_StoredAnchors = new List<AnchorStyles>();
			foreach (Control child in Controls)
			{
				m_StoredAnchors.Add(child.Anchor);
				child.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			}
		}

		internal void RestoreChildrenAnchors()
		{
			if (m_StoredAnchors == null)
				return;
			for (int i = 0; i < Controls.Count && i < m_StoredAnchors.Count; i++)
				Controls[i].Anchor = m_StoredAnchors[i];
			m_StoredAnchors = null;
		}

		protected override void DrawBackGround(Graphics gxBack)
		{
			Bitmap image = m_BackgroundImage ?? TabControl.s_BackgroundImage;
			if (image != null)
				gxBack.DrawImage(image, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
			else if (BackColor != Color.Transparent)
				gxBack.Clear(BackColor);
		}

		protected override void Draw(Graphics gxOff)
		{
		}
	}

	/// <summary>
	/// The pages of a TabControl; the control follows insertions and removals through the two
	/// events.
	/// </summary>
	public class TabPageCollection : CollectionBase, IDisposable
	{
		private readonly TabControl m_Owner;

		public TabPageCollection(TabControl anOwner)
		{
			m_Owner = anOwner;
		}

		public event TabPageCollectionChangedEventHandler InsertComplete;
		public event TabPageCollectionChangedEventHandler RemoveEvent;

		public TabControl Owner
		{
			get { return m_Owner; }
		}

		public TabPage this[int index]
		{
			get { return (TabPage)List[index]; }
		}

		public int Add(TabPage aPage)
		{
			return List.Add(aPage);
		}

		public void Insert(int index, TabPage aPage)
		{
			List.Insert(index, aPage);
		}

		public void Remove(TabPage aPage)
		{
			List.Remove(aPage);
		}

		public int IndexOf(TabPage aPage)
		{
			return List.IndexOf(aPage);
		}

		public bool Contains(TabPage aPage)
		{
			return List.Contains(aPage);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (InsertComplete != null)
				InsertComplete(this, new TabPageCollectionEventArgs(index, (TabPage)value));
		}

		protected override void OnRemove(int index, object value)
		{
			base.OnRemove(index, value);
			if (RemoveEvent != null)
				RemoveEvent(this, new TabPageCollectionEventArgs(index, (TabPage)value));
		}

		/// <summary>
		/// Clearing reports each page as removed, last first.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();
			for (int i = Count - 1; i >= 0; i--)
				OnRemove(i, List[i]);
		}

		public void Dispose()
		{
			foreach (TabPage page in InnerList)
				page.Dispose();
			InnerList.Clear();
		}
	}
}
