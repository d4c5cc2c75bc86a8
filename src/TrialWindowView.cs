/*
 * Shows one page of the trial item window, holding items of ViewType, MaxPerGrid at a time.
 * UpdateTrialItems syncs _itemViews with the static item catalog: it destroys views whose item's
 * UnlockOrderCounter is back to 0 and creates views for newly unlocked items, keeping the list in
 * unlock order. UpdateVisibleItems then shows the slice starting at ListIndex and toggles the page
 * arrows, which the arrow handlers move a page at a time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {
	public class TrialWindowView : MonoBehaviour {
		public TrialItemData.TrialItemType ViewType;
		public GameObject ViewGrid;
		public GameObject LeftArrowButton;
		public GameObject RightArrowButton;

		public int MaxPerGrid = 6;

		public int ListIndex = 0;

		public void UpdateTrialItems(TrialWindow trialWindow) {
			List<TrialItemView> removeViews = new List<TrialItemView>();
			foreach (TrialItemView view in _itemViews) {
				// An UnlockOrderCounter of 0 means the item is not unlocked, so its view is
				// removed.
				if (view.ItemData.UnlockOrderCounter.GetValue() == 0) {
					removeViews.Add(view);
				}
			}
			foreach (TrialItemView removeView in removeViews) {
				_itemViews.Remove(removeView);
				Destroy(removeView.gameObject);
			}

			foreach (KeyValuePair<string, TrialItemData> pair in GameManager.instance._staticDataManager._TrialItemDataCatalog) {
				TrialItemData itemData = pair.Value;
				TrialItemView itemView = null;
				foreach (TrialItemView view in _itemViews) {
					if (view.ItemData == itemData) {
						itemView = view;
						break;
					}
				}
				if (itemView == null) {
					int orderValue = itemData.UnlockOrderCounter.GetValue();
					if (orderValue > 0) {
						if (itemData.ItemType != ViewType) {
							continue;
						}
						TrialItemView newItem = null;
						if (ViewType == TrialItemData.TrialItemType.Evidence) {
							newItem = Instantiate(trialWindow.EvidenceItemTemplate, ViewGrid.transform);
						} else if (ViewType == TrialItemData.TrialItemType.Suspect) {
							newItem = Instantiate(trialWindow.SuspectItemTemplate, ViewGrid.transform);
						}
						newItem.SetTrialItemData(itemData, trialWindow);
						// Inserts after every view whose order is at most orderValue, keeping the
						// list in ascending unlock order. For example, with orders [1, 2, 5] and a
						// new item of order 3, the insertion index is 2.
						int insertionIndex = 0;
						for (int ctr = 0; ctr < _itemViews.Count; ctr++) {
							if (_itemViews[ctr].ItemData.UnlockOrderCounter.GetValue() > orderValue) {
								break;
							} else {
								insertionIndex = ctr + 1;
							}
						}
						_itemViews.Insert(insertionIndex, newItem);
						newItem.EnableButton();
						itemView = newItem;
					}
				} else {
					itemView.EnableButton();
				}
				
				// The hint marker is set or cleared on every listed item, following the manager's
				// TyziasHintTrialItems.
				if (SceneManager.instance.TrialManager != null && SceneManager.instance.TrialManager.TyziasHintTrialItems != null && itemView != null) {
					bool containsItem = false;
					foreach (TrialItemData hintItemData in SceneManager.instance.TrialManager.TyziasHintTrialItems) {
						if (hintItemData == itemView.ItemData) {
							containsItem = true;
						}
					}
					itemView.SetTyziasHint(containsItem);
				}
			}

			UpdateVisibleItems();
		}

		/// <summary>
		/// Shows items from ListIndex up to ListIndex + MaxPerGrid - 1 in list order and hides the
		/// rest. For example, with 14 items and ListIndex 6, items 6 to 11 are visible.
		/// </summary>
		public void UpdateVisibleItems() {
			int viewIndex = 0;
			for (int ctr = 0; ctr < _itemViews.Count; ctr++) {
				if (ctr >= ListIndex) {
					if (ctr < ListIndex + MaxPerGrid) {
						_itemViews[ctr].transform.SetParent(ViewGrid.transform);
						_itemViews[ctr].transform.SetSiblingIndex(viewIndex);
						_itemViews[ctr].gameObject.SetActive(true);
						viewIndex++;
					} else {
						_itemViews[ctr].gameObject.SetActive(false);
					}
				} else {
					_itemViews[ctr].gameObject.SetActive(false);
				}
			}

			if (ListIndex == 0) {
				LeftArrowButton.SetActive(false);
			} else {
				LeftArrowButton.SetActive(true);
			}
			// For example, with 14 items and a page size of 6, the last valid start is 8, so the
			// right arrow shows while ListIndex is below 8.
			int maxListIndex = _itemViews.Count - MaxPerGrid;
			if (ListIndex < maxListIndex) {
				RightArrowButton.SetActive(true);
			} else {
				RightArrowButton.SetActive(false);
			}
		}

		public void LeftArrowOnClick() {
			ListIndex -= MaxPerGrid;
			if (ListIndex < 0) {
				ListIndex = 0;
			}
			UpdateVisibleItems();
		}

		/// <summary>
		/// Clamps the start to the last full page. For example, moving from 6 to 12 with 14 items
		/// clamps to 8, so the last page overlaps the previous one.
		/// </summary>
		public void RightArrowOnClick() {
			ListIndex += MaxPerGrid;
			int maxListIndex = _itemViews.Count - MaxPerGrid;
			if (ListIndex > maxListIndex) {
				ListIndex = maxListIndex;
			}
			UpdateVisibleItems();
		}

		/// <summary>
		/// An item not found counts as index 0. The result is clamped to the last item, so the end
		/// of the list returns the item itself.
		/// </summary>
		public TrialItemView GetNextItem(TrialItemView _selectedItem) {
			int itemIndex = 0;
			for (int ctr = 0; ctr < _itemViews.Count; ctr++) {
				if (_itemViews[ctr] == _selectedItem) {
					itemIndex = ctr;
				}
			}
			itemIndex++;
			if (itemIndex >= _itemViews.Count) {
				itemIndex = _itemViews.Count - 1;
			}
			return _itemViews[itemIndex];
		}

		/// <summary>
		/// Clamped at the first item, so the first item returns itself.
		/// </summary>
		public TrialItemView GetPrevItem(TrialItemView _selectedItem) {
			int itemIndex = 0;
			for (int ctr = 0; ctr < _itemViews.Count; ctr++) {
				if (_itemViews[ctr] == _selectedItem) {
					itemIndex = ctr;
				}
			}
			itemIndex--;
			if (itemIndex < 0) {
				itemIndex = 0;
			}
			return _itemViews[itemIndex];
		}

		private List<TrialItemView> _itemViews = new List<TrialItemView>();
	}
}
