/*
 * The search tab: criteria fields on the left build a query, and an embedded results control on
 * the right shows paged matches. Clicking Start Search fills _searchQuery.FindFields from the
 * inputs, checks the date fields and asks the publisher to start a search. The publisher's
 * StartedSearch event, subscribed in InitDelegates, hands OnStartedSearch a Searcher, which a
 * worker thread drains into the results control. Completion arrives as a SearchFinished
 * notification and is marshalled to the UI thread, while StopSearch cancels through a volatile
 * flag and a bounded Join. Index progress from OnChangedIndex is stored so the user can be warned
 * before searching a partly indexed store.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using AsyncClient.DataTypes.Enums;
using AsyncClient.SearchSystem;
using WELVATOR.UGControls;

namespace WELVATOR.UserControls {
	/// <summary>
	/// Search tab control.
	/// </summary>
	public partial class UGSearchControl : UGContainer {
		/// <summary>
		/// Used both to write picker values into the masked date boxes and to parse those boxes in
		/// AddSearchDateField, so the two directions always agree on day, month and four-digit year
		/// separated by dots.
		/// </summary>
		private const string DateFormat = "dd.MM.yyyy";

		/// <summary>
		/// Set by OnStartedSearch on the calling thread and then used only by the worker in
		/// ThreadProcSearch.
		/// </summary>
		private Searcher _searcher;
		/// <summary>
		/// A non-null value marks a live search worker; bStartSearch_Click and ProcessButtons test
		/// it, and StopSearch and OnSearchFinish reset it to null.
		/// </summary>
		private Thread SearchThread;
		/// <summary>
		/// Volatile because StopSearch writes it on the UI thread while the worker loop reads it on
		/// every result.
		/// </summary>
		private volatile bool _stopSearchFlag;
		/// <summary>
		/// Counts accepted results on the worker; a value of zero makes StopSearch and
		/// OnSearchFinish show the empty results page.
		/// </summary>
		private int _totalFound;
		/// <summary>
		/// One query object reused for every search: FindFields is rebuilt on each click, FindIn is
		/// set by SetSelectedNodes, and both are cleared by ClearSearchPane.
		/// </summary>
		private readonly FindQuery _searchQuery = new FindQuery();
		/// <summary>
		/// Latest indexing progress; Indexed below Total means indexing is unfinished, which
		/// triggers the warning dialog and the force flag in StopSearch.
		/// </summary>
		private readonly IndexInfo _searchIndexInfo = new IndexInfo();
		/// <summary>
		/// Lowered while UpdateMarkAll sets the checkbox in code, so that change is not pushed back
		/// into the results control as if the user had clicked.
		/// </summary>
		private bool _acceptMarkAllCheckedChanged = true;
		/// <summary>
		/// Set in PreviewKeyDown for any key except Up and Down and cleared by the next KeyPress,
		/// so typed characters cannot change the sort selection while the arrow keys still can.
		/// </summary>
		private bool _needCancelSortKeyPress;

		/// <summary>
		/// Constructor.
		/// </summary>
		public UGSearchControl()
		{
			InitializeComponent();
			// Pins the message strip to the bottom edge using the designer height; with the
			// designer size of 452 and a strip of 94 it lands at y = 358, and it is 3 pixels wider
			// than the control.
			ugMessageControl1.Location = new System.Drawing.Point(-1, Height - ugMessageControl1.Height);
			ugMessageControl1.Size = new System.Drawing.Size(Width + 3, 94);
			mContainerName = "UGSearchControl";
		    // Every page change rebuilds the paging toolbar through
		    // ugSearchHtmlControl1_PageChanged.
		    ugSearchHtmlControl1.PageChanged += ugSearchHtmlControl1_PageChanged;
            bSortToolTip.SetToolTip(bSort, UGStrings.SortDescHint);
	        dtFrom.ValueChanged += dtFrom_ValueChanged;
	        dtTo.ValueChanged += dtTo_ValueChanged;
	        // These two handlers together swallow one character after any non-arrow key press in
	        // the sort combo.
	        cbSort.PreviewKeyDown += cbSort_PreviewKeyDown;
	        cbSort.KeyPress += cbSort_KeyPress;
		}

	    void cbSort_KeyPress(object sender, KeyPressEventArgs e)
	    {
	        if (_needCancelSortKeyPress)
	        {
	            _needCancelSortKeyPress = false;
	            e.Handled = true;
	        }
	    }

	    void cbSort_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
	    {
	        // Arrow keys are left unflagged so their KeyPress passes through.
	        if (e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)
	            _needCancelSortKeyPress = true;
	    }

        /// <summary>
        /// Each masked box sits over its picker at the same location and is 16 pixels narrower,
        /// leaving the picker's right edge exposed; only the box text is read when the query is
        /// built.
        /// </summary>
        void dtTo_ValueChanged(object sender, EventArgs e)
        {
            tDateTo.Text = dtTo.Value.ToString(DateFormat);
        }

	    void dtFrom_ValueChanged(object sender, EventArgs e)
        {
            tDateFrom.Text = dtFrom.Value.ToString(DateFormat);
        }

        void ugSearchHtmlControl1_PageChanged(int currentPage)
        {
            // The whole toolbar appears only when the results control holds at least one real
            // item.
            linkNext.Visible =
            linkPrevious.Visible =
            lCurrentItems.Visible =
            cbSort.Visible =
            cbShowAll.Visible =
            bSort.Visible =
            cbMarkAll.Visible = ugSearchHtmlControl1.RealItemCount != 0;

            // linkPrevious and linkNext are set again below from the current page, so this
            // assignment lasts only for cbShowAll.
            cbShowAll.Enabled =
            linkNext.Enabled =
            linkPrevious.Enabled = ugSearchHtmlControl1.PageCount > 1;

            // currentPage is zero-based; if PageSize were 20 with 45 items, page 2 gives first =
            // 41 and last = 60, clipped to 45.
            var first = currentPage*UGSearchHtmlControl.PageSize + 1;
            var last = first + UGSearchHtmlControl.PageSize - 1;
            if (last > ugSearchHtmlControl1.RealItemCount)
                last = ugSearchHtmlControl1.RealItemCount;
            linkPrevious.Enabled = currentPage > 0;
            linkNext.Enabled = currentPage < ugSearchHtmlControl1.PageCount - 1;
            lCurrentItems.Text = string.Format(UGStrings.SearchMatchesMask, first, last, ugSearchHtmlControl1.RealItemCount);
            // When the match label grows into the Next link, the link moves to 6 pixels past it
            // and the panel widens by a 12-pixel margin; nothing here moves it back when the text
            // shrinks.
            if (lCurrentItems.Left + lCurrentItems.Width + 6 > linkNext.Left)
            {
                linkNext.Left = lCurrentItems.Left + lCurrentItems.Width + 6;
                pTopControls.Width = linkNext.Left + linkNext.Width + 12;
            }
        }

        protected override void InitDelegates()
        {
            // Connects the search start and index progress events to this control's handlers.
            mPublisher.StartedSearch += OnStartedSearch;
            mPublisher.ChangedIndex += OnChangedIndex;
        }

        /// <summary>
        /// Main notification processing function.
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="obj">Other object (optional)</param>
        public override void Notification(UGCommand command, object obj) {
            // Every command reaches both child controls before this control handles the cases it
            // knows.
            ugSearchHtmlControl1.Notification(command, obj);
            ugMessageControl1.Notification(command, obj);
            switch (command) {
                case UGCommand.SearchFinished:
                    // SearchFinished can be raised from the search worker thread, so
                    // OnSearchFinish is marshalled onto the UI thread when needed.
                    var method = new MethodInvoker(OnSearchFinish);
                    if (InvokeRequired) {
                        Invoke(method);
                    }
                    else {
                        method.Invoke();
                    }
                    break;
                case UGCommand.ClearSearchPane:
                    // ReSharper disable once UnusedVariable
                    var handle = Handle;
                    var method2 = new MethodInvoker(() =>
                    {
                        mPublisher.GetMainForm().HideSearchTab();
                        bStartSearch.Text = UGStrings.bStartSearchText;
                        _searchQuery.FindFields.Clear();
                        _searchQuery.FindIn.Clear();
                        tSearchIn.Text = UGStrings.EntireDbText;
                        tHasWords.Text = "";
                        tDoesntHave.Text = "";
                        tFrom.Text = "";
                        tTo.Text = "";
                        tSubject.Text = "";
                        tDateFrom.Text = "";
                        tDateTo.Text = "";
                        cbHasAttach.Checked = false;
                        ProcessButtons();
                        ugSearchHtmlControl1.ClearPages();
                    });
                    // Always invoked synchronously, so the pane is reset before Notification
                    // returns.
                    Invoke(method2);
                    break;
                case UGCommand.UpdateMarkAll:
                    _acceptMarkAllCheckedChanged = false;
                    // obj must be a boxed bool for this command; the cast throws otherwise.
                    cbMarkAll.Checked = (bool)obj;
                    _acceptMarkAllCheckedChanged = true;
                    break;
                default:
                    base.Notification(command, obj);
                    break;
            }
		    
		}

		/// <summary>
		/// Button start search click event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bStartSearch_Click(object sender, EventArgs e) {
			// The same button acts as Stop while a worker exists or the results control is still
			// running.
			if (SearchThread != null || ugSearchHtmlControl1.IsRunning) {
				StopSearch();
				return;
			}
			// slowly function
			if (_searchIndexInfo.Indexed < _searchIndexInfo.Total) {
				var caption = mPublisher.GetProductName();
				var frm = mPublisher.ConstructYesNoForm(
					UGStrings.IndexingInProgress, default(GuiCommand), default(GuiCommand));
				// A ShowForm result of 1 abandons the search; any other result goes on to build
				// the query.
				if (1 == mPublisher.ShowForm(frm, null, caption, 
                    System.Drawing.SystemIcons.Question, false, true))
				{
					return;
				}
			}

			// Prepare query
            _searchQuery.FindFields.Clear();
			// Each field is added only when its text is non-empty, so unfilled inputs put no
			// condition into the query.
			AddSearchField(ref _searchQuery.FindFields, SearchField.HasWords);
			AddSearchField(ref _searchQuery.FindFields, SearchField.DoesntHaveWords);
			AddSearchField(ref _searchQuery.FindFields, SearchField.From);
			AddSearchField(ref _searchQuery.FindFields, SearchField.To);
			AddSearchField(ref _searchQuery.FindFields, SearchField.Subject);
			AddSearchField(ref _searchQuery.FindFields, SearchField.HasAttach);
			// A present but unparsable date returns NotAdded with non-empty text, which is
			// reported as a format error; an empty date returns NotAdded and is accepted here.
			var result = AddSearchDateField(ref _searchQuery.FindFields, SearchField.DateFrom);
			if ((result != AsfResult.Added) && 
                (! string.IsNullOrEmpty(GetSearchFieldText(SearchField.DateFrom)))) {
				ShowInvalidFormatBox();
				return;
			}
			result = AddSearchDateField(ref _searchQuery.FindFields, SearchField.DateTo);
			if ((result != AsfResult.Added) && 
                (! string.IsNullOrEmpty(GetSearchFieldText(SearchField.DateTo)))) {
				ShowInvalidFormatBox();
				return;
			}
		    
		    // Exactly one filled date is rejected: with From filled and To empty the count is 1
		    // and the error box shows; both filled or both empty pass.
		    var emptyDateCount = 0;
            if (string.IsNullOrEmpty(GetSearchFieldText(SearchField.DateTo)))
                emptyDateCount++;
            if (string.IsNullOrEmpty(GetSearchFieldText(SearchField.DateFrom)))
                emptyDateCount++;
            if (emptyDateCount == 1)
            {
                ShowInvalidFormatBox();
                return;
            }

			// Display empty results
			ugSearchHtmlControl1.ClearPages();
			ugSearchHtmlControl1.SetRunning();
			bStartSearch.Text = UGStrings.bStopSearchText;
			cbShowAll.Checked = false;
			cbMarkAll.Checked = false;
		    // Each new search starts sorted by match with the ascending icon and hint.
		    InitSorting();
            ProcessButtons();
			ugSearchHtmlControl1.SetRunning();
			// The search itself begins when the publisher's StartedSearch event reaches
			// OnStartedSearch.
			mPublisher.StartSearch();
		}

        private void InitSorting()
        {
            // Item order must match the SortType enum, because SelectedIndex is compared with its
            // cast values in bSort_Click.
            cbSort.Items.Clear();
            cbSort.Items.Add(UGStrings.SortByMatch);
            cbSort.Items.Add(UGStrings.SortByDate);
            cbSort.SelectedIndex = (int)SortType.ByMatch;
            bSort.ImageIndex = 0;
            bSortToolTip.SetToolTip(bSort, UGStrings.SortAscHint);
        }

	    /// <summary>
		/// Search starting delegate.
		/// </summary>
		/// <param name="searcher"></param>
		/// <returns></returns>
		private QueryState OnStartedSearch(Searcher searcher) {
			_searcher = searcher;
			_stopSearchFlag = false;
			// The shared query object is handed to the worker as its start parameter.
			SearchThread = new Thread(ThreadProcSearch);
			SearchThread.Name = "SearchThread";
			SearchThread.Start(_searchQuery);
			return QueryState.Succeededed;
		}

		/// <summary>
		/// Search query thread.
		/// </summary>
		/// <param name="searchQuery">Search query packaged in object.</param>
		private void ThreadProcSearch(object searchQuery) {
			// Reset on the worker before any results are read.
			_totalFound = 0;
			var fq = (FindQuery) searchQuery;
			_searcher.DoSearch(fq);

			// Fill and out list of searching results to main fun
			ObjectInfo oi = null;
            int n = 0;
			// After a stop request the loop keeps draining the searcher but discards every value,
			// so the searcher's enumeration still runs to its end.
			while (_searcher.GetNextSearchValue(ref oi)) {
				if (_stopSearchFlag) continue;
			    n++;
				_totalFound++;
				// Range is the 1-based arrival order of accepted results.
				SearchItemID ic = new SearchItemID
				                      {
				                          Range = n,
				                          ObjInfo = oi
				                      };
                ugSearchHtmlControl1.AddSearchItemId(ic);

				mPublisher.GetSearchItem(oi);
			}
			// With no results there is nothing left to finish item by item, so the worker raises
			// SearchFinished itself, which Notification marshals to the UI thread.
			mPublisher.EndSearch();
            if (n == 0)
                Notification(UGCommand.SearchFinished, null);
		}

		/// <summary>
		/// Add new search field to list and return is added field was added without error.
		/// </summary>
		/// <param name="fieldList">List of fields.</param>
		/// <param name="field">Adding field.</param>
		/// <returns>Result of adding the field.</returns>
		private AsfResult AddSearchField(ref List<FindField> fieldList, SearchField field) {
			// Returns Error for an unknown field, NotAdded for empty text and Added after
			// appending one FindField.
			string fieldName = GetSearchFieldName(field);
			string fieldText = GetSearchFieldText(field);
			if (! string.IsNullOrEmpty(fieldName)) {
				if (! string.IsNullOrEmpty(fieldText)) {
					var newField = new FindField();
					newField.FieldName = fieldName;
					newField.FindString = fieldText;
					fieldList.Add(newField);
					return AsfResult.Added;
				}
                return AsfResult.NotAdded;
			}
			return AsfResult.Error;
		}

		/// <summary>
		/// Add new date field to list and return is added field was added without error.
		/// </summary>
		/// <param name="fieldList">List of fields.</param>
		/// <param name="field">Adding field.</param>
		/// <returns>Result of adding the field.</returns>
		private AsfResult AddSearchDateField(ref List<FindField> fieldList, SearchField field)
		{
		    var fieldName = GetSearchFieldName(field);
			var fieldText = GetSearchFieldText(field);
			if (string.IsNullOrEmpty(fieldName))
                return AsfResult.Error;
		    if (!string.IsNullOrEmpty(fieldText))
		    {
                DateTime date;
                // Parses exactly with DateFormat using a new DateTimeFormatInfo rather than the
                // current culture, then rewrites the date year first and zero-padded as yyyyMMdd
                // so values compare as strings in calendar order.
                if (DateTime.TryParseExact(
                    fieldText,
                    DateFormat,
                    new System.Globalization.DateTimeFormatInfo(), 
                    System.Globalization.DateTimeStyles.None, 
                    out date))
                {
                    var newField = new FindField
                                   {
                                       FieldName = fieldName,
                                       FindString = date.Year.ToString("0000") + date.Month.ToString("00") + date.Day.ToString("00")
                                   };
                    fieldList.Add(newField);
                    return AsfResult.Added;
                }
                // Unparsable text is NotAdded just like empty text; the caller tells them apart by
                // checking the text.
                return AsfResult.NotAdded;
		    }
            
		    return AsfResult.NotAdded;
		}

        /// <summary>
        /// Get field element by filed number.
        /// </summary>
        /// <param name="field">Field number.</param>
        /// <returns>Field element or empty string if field id didn't find.</returns>
        private string GetSearchFieldName(SearchField field) {
			// These strings become FindField.FieldName in the query; an unmatched field yields an
			// empty name, which the Add methods turn into Error.
			switch (field) {
				case SearchField.HasWords:
					return "HaveWords";
				case SearchField.DoesntHaveWords:
					return "Exclude";
				case SearchField.From:
					return "From";
				case SearchField.To:
					return "To";
				case SearchField.Subject:
					return "Subject";
                case SearchField.DateFrom:
                    return "DateFrom";
                case SearchField.DateTo:
                    return "DateTo";
                case SearchField.HasAttach:
					return "HaveAtt";
				default:
					return "";
			}
		}

		/// <summary>
		/// Get field array by filed number.
		/// </summary>
		/// <param name="field">Field number.</param>
		/// <returns>Field value or empty string if field id didn't find.</returns>
		private string GetSearchFieldText(SearchField field) {
			switch (field) {
				case SearchField.HasWords:
					return tHasWords.Text;
				case SearchField.DoesntHaveWords:
					return tDoesntHave.Text;
				case SearchField.From:
					return tFrom.Text;
				case SearchField.To:
					return tTo.Text;
				case SearchField.Subject:
					return tSubject.Text;
                case SearchField.DateFrom:
                    return tDateFrom.Text;
                case SearchField.DateTo:
                    return tDateTo.Text;
                case SearchField.HasAttach:
					// An unchecked box yields empty text, so AddSearchField adds no attachment
					// condition.
					if (cbHasAttach.Checked)
						return "1";
					return "";
				default:
					return "";
			}
		}

		/// <summary>
		/// Show text dialog box with invalid date format.
		/// </summary>
		private void ShowInvalidFormatBox() {
			MessageBox.Show(UGStrings.InvalidDateFormatText, "Error",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

        /// <summary>
        /// Stop searching.
        /// </summary>
        private void StopSearch() {
            // True while indexing is unfinished, passed on so the results control can stop
            // accordingly.
            var isForceIndexing = _searchIndexInfo.Total != _searchIndexInfo.Indexed;
            ugSearchHtmlControl1.StopSearch(isForceIndexing);
            // The worker gets up to 2 seconds to notice the stop flag; after that wait it is
            // dropped either way and the publisher is told the search ended.
            if (SearchThread != null) {
                bStartSearch.Enabled = false;
                _stopSearchFlag = true;
                SearchThread.Join(2000);
                SearchThread = null;
                mPublisher.EndSearch();
            }
            bStartSearch.Enabled = true;
            ugSearchHtmlControl1.SetNotRunning();
            bStartSearch.Text = UGStrings.bStartNewSearchText;
            SearchThread = null;
            ProcessButtons();
            // An empty search, or one stopped before any match, shows the empty results body.
            if (_totalFound == 0)
                ugSearchHtmlControl1.ShowPage(ugSearchHtmlControl1.GetEmptyBody());
		}

		/// <summary>
		/// Enable or disable input controls depending on the search state.
		/// </summary>
		public void ProcessButtons() {
			// Redirect UI call if control runs in a non-UI thread
			var enableAllInputControlsM = new MethodInvoker(() =>
			{
				// Always run through Invoke because ProcessButtons is public and may be called off
				// the UI thread; a running search locks every input.
				if (SearchThread != null || ugSearchHtmlControl1.IsRunning) {
					EnableAllInputControls(false);
				}
				else {
					EnableAllInputControls(true);
					// Even when idle, Mark all stays disabled while there are no result items to
					// mark.
					if (ugSearchHtmlControl1.GetSearchItemCount() == 0)
						cbMarkAll.Enabled = false;
				}
			});
			Invoke(enableAllInputControlsM);
		}

		private void EnableAllInputControls(bool enable) {
			cbMarkAll.Enabled = enable;
			bSearchIn.Enabled = enable;
			tSearchIn.Enabled = enable;
			tHasWords.Enabled = enable;
			tDoesntHave.Enabled = enable;
			tFrom.Enabled = enable;
			tTo.Enabled = enable;
			tSubject.Enabled = enable;
			dtFrom.Enabled = enable;
			dtTo.Enabled = enable;
            tDateFrom.Enabled = enable;
            tDateTo.Enabled = enable;
            cbHasAttach.Enabled = enable;
            cbShowAll.Enabled = enable;
            bSort.Enabled = enable;
            cbSort.Enabled = enable;
            linkPrevious.Enabled = enable;
            linkNext.Enabled = enable;
		}

        /// <summary>
        /// End-of-searching message processing function.
        /// </summary>
        private void OnSearchFinish() {
            // The button is enabled on every finish notification, but the running state is cleared
            // only when nothing is pending or the results control reports it can finish.
            bStartSearch.Enabled = true;
            if (((ugSearchHtmlControl1.GetSearchItemCount() == 0) && (ugSearchHtmlControl1.GetWaitingItemsCount() == 0)) || ugSearchHtmlControl1.CanFinish) {
                ugSearchHtmlControl1.SetNotRunning();
                bStartSearch.Text = UGStrings.bStartNewSearchText;
                SearchThread = null;
                ProcessButtons();
                if (_totalFound == 0)
                    ugSearchHtmlControl1.ShowPage(ugSearchHtmlControl1.GetEmptyBody());
                ugSearchHtmlControl1.Focus();
            }
        }

		/// <summary>
		/// Get second frame.
		/// </summary>
		/// <returns></returns>
		public UGSearchHtmlControl GetHtmlCtrl() {
			return ugSearchHtmlControl1;
		}

		private void bSearchIn_Click(object sender, EventArgs e) {
			mPublisher.GetMainForm().GetTreeView().ShowTreeDialog();
		}

	    /// <summary>
		/// Set search field name.
		/// </summary>
		/// <param name="selectedString">Copying string.</param>
		public void SetSearchInText(string selectedString) {
			tSearchIn.Text = selectedString;
		}

		/// <summary>
		/// Set selected nodes for searching.
		/// </summary>
		/// <param name="selectedNodes"></param>
		public void SetSelectedNodes(List<UGTreeNode> selectedNodes) {
			// Replaces the scope with each selected node's obj_id; an empty list leaves FindIn
			// empty.
			_searchQuery.FindIn.Clear();
			foreach (var node in selectedNodes) {
				_searchQuery.FindIn.Add(node.node_info.Description.obj_id);
			}
		}

		/// <summary>
		/// Index changing delegate.
		/// </summary>
		/// <param name="indexLeft"></param>
		/// <param name="total"></param>
		/// <param name="indexed"></param>
		/// <param name="text"></param>
		/// <returns></returns>
		public QueryState OnChangedIndex(int indexLeft, ulong total, ulong indexed, string text) {
			// Stored for the check in bStartSearch_Click and the force flag in StopSearch.
			_searchIndexInfo.Total = total;
			_searchIndexInfo.Indexed = indexed;
			_searchIndexInfo.Left = indexLeft;
			_searchIndexInfo.Text = text;
		    // The results control is told whether indexing is still in progress.
		    ugSearchHtmlControl1.SetIndexing(indexed < total);
			return QueryState.Succeededed;
		}

		/// <summary>
		/// Get start search button.
		/// </summary>
		/// <returns>Start search button.</returns>
		public Button GetStartButton() {
			return bStartSearch;
		}

        private void cbMarkAll_CheckedChanged(object sender, EventArgs e)
        {
            // Ignores changes made in code by UpdateMarkAll.
            if (_acceptMarkAllCheckedChanged)
            {
                ugSearchHtmlControl1.MarkAllItems(cbMarkAll.Checked);
                // After marking, the results control syncs the marked state with the tree.
                ugSearchHtmlControl1.SynchronizeTree();
            }
        }

        private void bSort_Click(object sender, EventArgs e)
        {
            // The combo picks the sort key; the direction that results is read back from Sorting
            // below.
            if (cbSort.SelectedIndex == (int)SortType.ByDate)
                ugSearchHtmlControl1.SortByDate();
            else
                ugSearchHtmlControl1.SortByMatch();
            // After an ascending sort the button shows image 1 with the descending hint, and after
            // a descending sort image 0 with the ascending hint; any other Sorting value leaves
            // both unchanged.
            if (ugSearchHtmlControl1.Sorting == UGSearchHtmlControl.SortType.SrtMatchA ||
                ugSearchHtmlControl1.Sorting == UGSearchHtmlControl.SortType.SrtDateA)
            {
                bSort.ImageIndex = 1;
                bSortToolTip.SetToolTip(bSort, UGStrings.SortDescHint);

            }
            else if (ugSearchHtmlControl1.Sorting == UGSearchHtmlControl.SortType.SrtMatchD ||
                     ugSearchHtmlControl1.Sorting == UGSearchHtmlControl.SortType.SrtDateD)
            {
                bSort.ImageIndex = 0;
                bSortToolTip.SetToolTip(bSort, UGStrings.SortAscHint);
            }
        }

        private void linkPrevious_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ugSearchHtmlControl1.GoPrevious();
        }

        private void linkNext_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ugSearchHtmlControl1.GoNext();
        }

        private void cbShowAll_CheckedChanged(object sender, EventArgs e)
        {
            if (cbShowAll.Checked)
            {
                // Show All hides the paging links and replaces the range text with the total
                // count.
                ugSearchHtmlControl1.ShowAllItems();
                linkNext.Visible = linkPrevious.Visible = false;
                lCurrentItems.Text = string.Format(UGStrings.FoundMatchesMask,
                                                       ugSearchHtmlControl1.RealItemCount);
            }
            else
            {
                ugSearchHtmlControl1.ShowPages();
            }
        }

        /// <summary>
        /// Outcome of adding one field to the query list.
        /// </summary>
        private enum AsfResult
        {
            Error,
            Added,
            NotAdded
        }

        /// <summary>
        /// Local keys for the criteria inputs, mapped to query names and texts by the two lookup
        /// methods.
        /// </summary>
        private enum SearchField
        {
            HasWords,
            DoesntHaveWords,
            From,
            To,
            Subject,
            HasAttach,
            DateFrom,
            DateTo
        }

        /// <summary>
        /// Values match the item order InitSorting puts into cbSort.
        /// </summary>
        private enum SortType
        {
            ByMatch,
            ByDate
        }
    }
}
