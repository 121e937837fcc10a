/*
 * Holds the state of a paged inventory grid: pages, page dots, the flat slot list, the current
 * selection and the center-on-child scrolling. OnSelection clamps an index, deselects all slots,
 * selects one and raises OnSlotSelection. The centering methods map the selection index to a page
 * through UI.GetSlotPageIndex and ask pageCenterOnChild to scroll there. When a page is centered,
 * OnCenterPage syncs the dots, records currentPageIndex, raises OnPageCentered and puts back the
 * spring strength that InstaCenterOnPage raised.
 */
using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	public class InvSlotsData
	{
		public List<CmpPage<CmpInventoryRow>> currentPages = new List<CmpPage<CmpInventoryRow>>();
		public List<CmpMiniSelection> pageMiniSelections = new List<CmpMiniSelection>();
		public List<CmpInventorySlot> totalInvSlots = new List<CmpInventorySlot>();
		public List<IInventoryItem> currentItems;
		public CmpInventorySlot selectedSlot;
		public UIScrollView scrollView;

		public UICenterOnChild pageCenterOnChild;
		public UILabel pageCount;
		public UIGrid pageGrid;
		public UIGrid miniSelectionGrid;

		public float originalSpringStrength;

		public int currentPageIndex;
		public int invSlotSelectionIndex;

		public int rowsPerPage;
		public int slotsPerRow;
		public bool slotClickingDisabled;

		public event Action<CmpInventorySlot> OnSlotSelection;
		public event Action OnPageCentered;

		public InvSlotsData(UIScrollView scrollView, UILabel pageCount, UIGrid pageGrid, UIGrid miniSelectionGrid,
			UICenterOnChild pageCenterOnChild, int rowsPerPage, int slotsPerRow, Action<CmpInventorySlot> onSlotSelection = null)
		{
			this.scrollView = scrollView;
			this.pageCount = pageCount;
			this.pageGrid = pageGrid;
			this.miniSelectionGrid = miniSelectionGrid;
			OnSlotSelection += onSlotSelection;
			this.rowsPerPage = rowsPerPage;
			this.slotsPerRow = slotsPerRow;
			this.pageCenterOnChild = pageCenterOnChild;
			// Saved so OnCenterPage can restore it after an instant center; 0 when there is no
			// center component.
			this.originalSpringStrength = pageCenterOnChild != null ? pageCenterOnChild.springStrength : 0f;
		}

		public void ReselectViableData()
		{
			// Pulls the selection back onto the last item; an empty item list gives -1, which
			// OnSelection then clamps to 0.
			if (invSlotSelectionIndex > currentItems.Count - 1)
			{
				invSlotSelectionIndex = currentItems.Count - 1;
			}
			OnSelection(invSlotSelectionIndex, true);
			CenterOnSelectedSlotsPage();
		}

		public void OnSelection(int invSlotIndex, bool surpressSound = false, bool realClick = false)
		{
			// While clicking is disabled or no slots exist, the selection stays as it is and no
			// event is raised.
			if (slotClickingDisabled || totalInvSlots.Count == 0)
			{
				return;
			}

			// With 10 slots, 12 becomes 9 and -1 becomes 0.
			invSlotSelectionIndex = UnityEngine.Mathf.Clamp(invSlotIndex, 0, totalInvSlots.Count - 1);

			ResetSlotSelections();
			selectedSlot = totalInvSlots[invSlotSelectionIndex];
			selectedSlot.SetSelected(true, surpressSound, PlayerManager.CurrentClassInst);
			if (OnSlotSelection != null)
			{
				OnSlotSelection(selectedSlot);
			}
		}

		public void ReselectCurrent() {
			OnSelection(invSlotSelectionIndex, true);
		}

		public void ResetSlotSelections()
		{
			for (int i = 0; i < totalInvSlots.Count; ++i)
			{
				totalInvSlots[i].SetSelected(false, false, null);
			}
			selectedSlot = null;
		}

		public void OnClickInvDetails()
		{
			if (selectedSlot != null && selectedSlot.data != null)
			{
				ShowDetailsForItem(selectedSlot.data);
			}
		}

		/// <summary>
		/// Dispatches on the runtime type; any other type shows nothing.
		/// </summary>
		private void ShowDetailsForItem(object item)
		{
			if (item is GearInstance)
			{
				UI.ShowGearDetailsPopup(item as GearInstance, PlayerManager.CurrentClassInst, false, false, false);
			}
			else if (item is ItemInst)
			{
				UI.ShowItemDetailsPopup(PlayerManager.CurrentClassInst, item as ItemInst, false, false);
			}
			else if (item is ChestInst)
			{
				UI.ShowChestDetailsPopup(item as ChestInst, false, null, string.Empty, CurrencyType.None);
			}
		}

		public void SelectAndCenterOnLast() {
			var lastSlotWData = GetLastSlotWithData();
			if (lastSlotWData != null)
			{
				OnSelection(lastSlotWData.index);
				CenterOnSelectedSlotsPage();
			}
		}

		/// <summary>
		/// Scans for the first empty slot and returns the slot before it, or the last slot when
		/// every slot is filled: slots 0 to 2 filled and 3 empty returns slot 2. This expects
		/// filled slots to be contiguous from the start; an empty list returns null.
		/// </summary>
		public CmpInventorySlot GetLastSlotWithData()
		{
			CmpInventorySlot lastSlotWithData = null;
			for (int i = 0; i < totalInvSlots.Count; ++i)
			{
				var slot = totalInvSlots[i];
				var lastSlot = (i == totalInvSlots.Count - 1);
				var hasData = slot.data != null;
				
				//If the last slot also has data we need to display the NEXT page if it exists
				if ((!hasData) || (lastSlot && hasData))
				{
					var tweak = lastSlot && hasData ? i : i - 1;
					lastSlotWithData = totalInvSlots.ClampedElement(tweak);
					break;
				}
			}
			return lastSlotWithData;
		}

		public void CenterOnSelectedSlotsPage()
		{
			var selectedPageIndex = UI.GetSlotPageIndex(invSlotSelectionIndex, rowsPerPage, slotsPerRow);
			// The page index is used unclamped, so the selection must fall on an existing page.
			var page = currentPages[selectedPageIndex];
			pageCenterOnChild.CenterOn(page.transform);
		}

		public void InstaCenterOnPage(int index)
		{
			// A very large spring makes the centering effectively instant; OnCenterPage puts back
			// originalSpringStrength.
			pageCenterOnChild.springStrength = 1e8f;
			pageCenterOnChild.CenterOn(currentPages[UnityEngine.Mathf.Clamp(index, 0, currentPages.Count - 1)].transform);
		}

		public void OnCenterPage(UnityEngine.GameObject centeredObj)
		{
			// The centered object's sibling index is matched against each page's index, and dots
			// are indexed in parallel with pages, so there must be at least one dot per page.
			var index = centeredObj.transform.GetSiblingIndex();
			for (int i = 0; i < currentPages.Count; i++)
			{
				var page = currentPages[i];
				pageMiniSelections[i].SetSelected(page.index == index);
			}
			miniSelectionGrid.Reposition();

			currentPageIndex = index;

			if (OnPageCentered != null)
			{
				OnPageCentered();
			}

			//Reset spring strength
			pageCenterOnChild.springStrength = originalSpringStrength;
		}
	}
}
