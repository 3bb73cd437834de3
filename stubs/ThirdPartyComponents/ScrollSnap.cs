// Stand-in for ScrollSnap (taka-oyama's uGUI carousel that snaps a ScrollRect to one item at a time), with the members this game calls.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Sits on a ScrollRect whose content lays its items in a row. The items are the content's active
// children; CurrentIndex is the one in view, and snapping moves the content to put another in view.
public class ScrollSnap : UIBehaviour
{
	private int _itemCount;

	public int CurrentIndex { get; private set; }

	// Counts the items again (after items were shown or hidden) and snaps back onto one of them.
	public void Refresh()
	{
		_itemCount = 0;
		var content = Content();
		if (content != null)
			foreach (Transform item in content)
				if (item.gameObject.activeSelf) _itemCount++;
		SnapToIndex(CurrentIndex);
	}

	public void SnapToNext() => SnapToIndex(CurrentIndex + 1);

	public void SnapToPrev() => SnapToIndex(CurrentIndex - 1);

	private void SnapToIndex(int index)
	{
		CurrentIndex = _itemCount == 0 ? 0 : Mathf.Clamp(index, 0, _itemCount - 1);
		var content = Content() as RectTransform;
		if (content == null) return;
		float width = 0;
		foreach (Transform item in content)
			if (item.gameObject.activeSelf) { width = ((RectTransform)item).sizeDelta.x; break; }
		// The content jumps at once here, unlike ScrollSnap, which moves it over several frames.
		content.anchoredPosition = new Vector2(-CurrentIndex * width, content.anchoredPosition.y);
	}

	// The ScrollRect's content; a ScrollRect set up in code may not name it, then it is its first child.
	private Transform Content()
	{
		var scrollRect = GetComponent<ScrollRect>();
		if (scrollRect != null && scrollRect.content != null) return scrollRect.content;
		return transform.childCount > 0 ? transform.GetChild(0) : null;
	}
}
