/*
 * Keeps a list of selected IContent items in step with a DataGrid's selection, and derives a
 * three-state IsSelectedAll flag and an ActionEnabled flag from that list. Grid selection changes
 * come in through HandleContentSelectionCommand, which updates each item's IsSelected, adds to or
 * removes from the tracked list, then recomputes both flags. SelectAllCommand works the other way:
 * it reads IsSelectedAll and pushes it onto every item and onto the tracked list. Both paths share
 * _selectedContents, and property changes are announced through the name constants.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace Velledex.InPlant.Application.Fred.Common.Controls.ViewModels
{
	public class ContentsViewModel : ObservableObject
	{
		#region Property Name Constants

		public const string ContentsPropertyName = "Contents";
		public const string IsSelectedAllPropertyName = "IsSelectedAll";
		public const string ActionEnabledPropertyName = "ActionEnabled";
		public const string ContentHeaderVisibilityPropertyName = "ContentHeaderVisibility";
		public const string ContentCategoryButtonVisibilityPropertyName = "ContentCategoryButtonVisibility";

		#endregion
		#region Private Members

		/// <summary>
		/// Scratch list that is cleared and refilled each time removed items are processed; it
		/// holds the items to deselect for that one event.
		/// </summary>
		private readonly List<IContent> _contentsToBeUnselected = new List<IContent>();
		private bool _actionEnabled;
		private ObservableCollection<IContent> _contents = new ObservableCollection<IContent>();
		/// <summary>
		/// Null means only some items are selected; the value starts as false.
		/// </summary>
		private bool? _isSelectedAll = false;
		private DataGridHeadersVisibility _contentHeaderVisibility = DataGridHeadersVisibility.Column;
		private Visibility _contentCategoryButtonVisibility;
		/// <summary>
		/// Items this view model counts as selected; its count is compared with the grid's item
		/// count to derive IsSelectedAll.
		/// </summary>
		private List<IContent> _selectedContents = new List<IContent>();

		#endregion

		#region Public Properties

		public ObservableCollection<IContent> Contents
		{
			get { return _contents; }
			set
			{
				if (_contents == value)
					return;
				_contents = value;
				RaisePropertyChanged(ContentsPropertyName);
			}
		}

		public bool? IsSelectedAll
		{
			get { return _isSelectedAll; }
			set
			{
				if (_isSelectedAll == value)
					return;
				_isSelectedAll = value;
				RaisePropertyChanged(IsSelectedAllPropertyName);
			}
		}

		public bool ActionEnabled
		{
			get { return _actionEnabled; }
			set
			{
				if (_actionEnabled == value)
					return;
				_actionEnabled = value;
				RaisePropertyChanged(ActionEnabledPropertyName);
			}
		}

		public DataGridHeadersVisibility ContentHeaderVisibility
		{
			get { return _contentHeaderVisibility; }
			set
			{
				if (_contentHeaderVisibility == value)
					return;
				_contentHeaderVisibility = value;
				RaisePropertyChanged(ContentHeaderVisibilityPropertyName);
			}
		}

		public Visibility ContentCategoryButtonVisibility
		{
			get { return _contentCategoryButtonVisibility; }
			set
			{
				if (_contentCategoryButtonVisibility == value)
					return;
				// Only this setter also raises PropertyChanging before the value is stored.
				RaisePropertyChanging(ContentCategoryButtonVisibilityPropertyName);
				_contentCategoryButtonVisibility = value;
				RaisePropertyChanged(ContentCategoryButtonVisibilityPropertyName);
			}
		}

		#endregion

		#region Public Commands

		public RelayCommand<SelectionChangedEventArgs> HandleContentSelectionCommand { get; private set; }
		public RelayCommand SelectAllCommand { get; private set; }

		#endregion

		#region Constructor

		public ContentsViewModel()
		{
			HandleContentSelectionCommand = new RelayCommand<SelectionChangedEventArgs>(HandleContentSelection);
			SelectAllCommand = new RelayCommand(SelectAllContents);
		}

		#endregion

		#region Public Methods

		public void SelectAllContents()
		{
			// In the partial (null) state, nothing is changed.
			if (IsSelectedAll == null)
				return;

			bool selectAll = (bool)IsSelectedAll;
			// Rebuilt from scratch; ActionEnabled follows the new select-all state.
			_selectedContents.Clear();
			ActionEnabled = selectAll;
			if (selectAll)
			{
				// Every item is tracked, so a later selection event compares equal counts and
				// reports all as selected.
				_selectedContents.AddRange(Contents);
				ActionEnabled = true;
			}

			foreach (IContent content in Contents)
				content.IsSelected = selectAll;
		}

		#endregion

		#region Private Methods

		private void HandleContentSelection(SelectionChangedEventArgs e)
		{
			if (e == null)
				return;

			DataGrid contentsView = e.Source as DataGrid;
			if (contentsView == null)
				return;

			// With column-only headers, both added and removed items get IsSelected set to true.
			// The handler then returns early, so the tracked list and both flags are left
			// untouched.
			if (ContentHeaderVisibility == DataGridHeadersVisibility.Column)
			{
				// Selection based on Selected Property Value and switch now based on the column selection
				if (e.AddedItems != null)
				{
					foreach (IContent content in e.AddedItems.Cast<IContent>())
						content.IsSelected = true;
				}
				if (e.RemovedItems != null)
				{
					foreach (IContent content in e.RemovedItems.Cast<IContent>())
						content.IsSelected = true;
				}
				e.Handled = true;
				return;
			}

			if (e.AddedItems != null)
			{
				foreach (IContent content in e.AddedItems.Cast<IContent>())
				{
					if (ContentHeaderVisibility == DataGridHeadersVisibility.Column)
						content.IsSelected = true;
					else
					{
						if (!content.IsSelected)
							content.IsSelected = true;
					}

					// Adds only while the tracked count differs from the grid's item count and
					// the item is not already tracked.
					if (contentsView.Items.Count != _selectedContents.Count && !_selectedContents.Contains(content))
						_selectedContents.Add(content);
				}
			}
			if (e.RemovedItems != null)
			{
				_contentsToBeUnselected.Clear();
				// There are three ways to pick what to deselect. If the grid still has a
				// selection, nothing was added and more than one item was removed, every grid item
				// that is not selected is deselected. If the grid's selection is empty and nothing
				// was added, every item is deselected. Otherwise, only removed items that are not
				// still selected are deselected.
				if (contentsView.SelectedItems.Count > 0 && (e.AddedItems == null || e.AddedItems.Count == 0)
					&& e.RemovedItems.Count > 1)
				{
					foreach (IContent t in contentsView.Items.Cast<IContent>().Where(t => !contentsView.SelectedItems.Contains(t)))
						_contentsToBeUnselected.Add(t);
				}
				else if (contentsView.SelectedItems.Count == 0 && (e.AddedItems == null || e.AddedItems.Count == 0))
					_contentsToBeUnselected.AddRange(contentsView.Items.Cast<IContent>());
				else
					_contentsToBeUnselected.AddRange(e.RemovedItems.Cast<IContent>().Where(t => !contentsView.SelectedItems.Contains(t)));

				foreach (IContent content in _contentsToBeUnselected)
				{
					if (ContentHeaderVisibility == DataGridHeadersVisibility.Column)
						content.IsSelected = true;
					else
					{
						if (content.IsSelected)
							content.IsSelected = false;
					}

					// Deselected items leave the tracked list, which lowers the count used below.
					if (_selectedContents.Count > 0)
					{
						if (_selectedContents.Contains(content))
							_selectedContents.Remove(content);
					}
				}
			}
			e.Handled = true;

			// For example, with 5 grid items, 5 tracked gives true, 0 tracked gives false, and 3
			// tracked gives null.
			if (contentsView.Items.Count == _selectedContents.Count)
				IsSelectedAll = true;
			else if (_selectedContents.Count == 0)
				IsSelectedAll = false;
			else
				IsSelectedAll = null;

			// Actions are enabled whenever at least one item is tracked as selected, whether that
			// is some or all of them.
			if (IsSelectedAll == null || IsSelectedAll == true)
				ActionEnabled = true;
			else
				ActionEnabled = false;
		}

		#endregion
	}
}
