using System;
using System.Collections.Generic;
using System.Linq;
using Lambda;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Recycling scroll list on a scroll view's content. Each column object holds up to rowCount
/// icons of consecutive data rows; only as many columns exist as fit the view, and a column that
/// scrolls out on one side is moved to the other and given the data there.
/// </summary>
public class InfiniteScroll : UIBehaviour
{
	public enum Direction
	{
		Vertical,
		Horizontal,
	}

	[Serializable]
	public class OnItemChangeEvent : UnityEvent<int, GameObject, DataInfoBase[]> { }

	/// <summary>
	/// Template of one column; it stays hidden.
	/// </summary>
	[SerializeField] RectTransform m_itemBase = null;
	[SerializeField, Range(0, 30)] int m_instantiateItemCount = 9;
	public Direction direction = Direction.Vertical;

	/// <summary>
	/// Length of one column along the scroll; a negative value takes the template's size.
	/// </summary>
	public float itemScale = -1;

	/// <summary>
	/// Called with a column's index, its object and its data rows whenever it shows other data.
	/// </summary>
	public OnItemChangeEvent onUpdateItem = new OnItemChangeEvent();

	LinkedList<RectTransform> m_columns = new LinkedList<RectTransform>();
	List<DataInfoBase> m_data;
	int m_rowCount = 1;
	int m_currentIndex;
	float m_diffPosition;
	bool m_updating;

	RectTransform rectTransform
	{
		get { return (RectTransform)transform; }
	}

	float scrollPosition
	{
		get { return direction == Direction.Vertical ? rectTransform.anchoredPosition.y : -rectTransform.anchoredPosition.x; }
	}

	int columnCount
	{
		get { return (m_data.Count + m_rowCount - 1) / m_rowCount; }
	}

	/// <summary>
	/// Builds the columns for the data, in place of any it holds: rowCount rows per column, each icon
	/// made from prefab and handed to setInit_func when it is created.
	/// </summary>
	public void initialize(UIBaseInfo prefab, List<DataInfoBase> data, int rowCount, Action<UIBaseInfo> setInit_func)
	{
		OnDestroyColumn();
		m_data = data;
		m_rowCount = Mathf.Max(1, rowCount);
		m_currentIndex = 0;
		m_diffPosition = 0f;
		if (m_itemBase != null)
		{
			m_itemBase.gameObject.SetActive(false);
			if (itemScale < 0)
			{
				itemScale = direction == Direction.Vertical ? m_itemBase.sizeDelta.y : m_itemBase.sizeDelta.x;
			}
		}

		int count = Mathf.Min(m_instantiateItemCount, columnCount);
		for (int i = 0; i < count; i++)
		{
			RectTransform column = createColumn();
			m_columns.AddLast(column);
			place(column, i);
			getColumn(column).columnInit(prefab, m_rowCount, rows(i), setInit_func);
		}

		foreach (IInfiniteScrollSetup setup in GetComponents<IInfiniteScrollSetup>())
		{
			setup.OnPostSetupItems();
		}
	}

	/// <summary>
	/// Redraws every column from its current data rows and every icon's state, e.g. after the
	/// selection changed. A call from an icon's own redraw (the soul list's icons ask for one)
	/// does not redraw again.
	/// </summary>
	public void UpdateColumn()
	{
		if (m_updating)
		{
			return;
		}
		m_updating = true;
		int index = m_currentIndex;
		foreach (RectTransform column in m_columns)
		{
			UIItemIconColumn iconColumn = getColumn(column);
			iconColumn.updateItem(index, rows(index));
			iconColumn.updateIcon();
			index++;
		}
		m_updating = false;
	}

	/// <summary>
	/// Destroys every column, so initialize can build the list anew.
	/// </summary>
	public void OnDestroyColumn()
	{
		foreach (RectTransform column in m_columns)
		{
			Destroy(column.gameObject);
		}
		m_columns.Clear();
	}

	void Update()
	{
		if (m_columns.Count == 0 || itemScale <= 0)
		{
			return;
		}
		while (scrollPosition - m_diffPosition > itemScale * 2 && m_currentIndex + m_columns.Count < columnCount)
		{
			RectTransform column = m_columns.First.Value;
			m_columns.RemoveFirst();
			m_columns.AddLast(column);
			int index = m_currentIndex + m_columns.Count;
			m_currentIndex++;
			m_diffPosition += itemScale;
			show(column, index);
		}
		while (scrollPosition - m_diffPosition < 0 && m_currentIndex > 0)
		{
			RectTransform column = m_columns.Last.Value;
			m_columns.RemoveLast();
			m_columns.AddFirst(column);
			m_currentIndex--;
			m_diffPosition -= itemScale;
			show(column, m_currentIndex);
		}
	}

	void show(RectTransform column, int index)
	{
		place(column, index);
		onUpdateItem.Invoke(index, column.gameObject, rows(index));
	}

	RectTransform createColumn()
	{
		RectTransform column = m_itemBase != null ? Instantiate(m_itemBase, transform, false) : (RectTransform)new GameObject("Column").transform;
		column.SetParent(transform, false);
		column.gameObject.SetActive(true);
		return column;
	}

	static UIItemIconColumn getColumn(RectTransform column)
	{
		UIItemIconColumn iconColumn = column.GetComponent<UIItemIconColumn>();
		return iconColumn != null ? iconColumn : column.gameObject.AddComponent<UIItemIconColumn>();
	}

	void place(RectTransform column, int index)
	{
		float offset = itemScale > 0 ? itemScale * index : 0f;
		column.anchoredPosition = direction == Direction.Vertical ? new Vector2(0f, -offset) : new Vector2(offset, 0f);
	}

	DataInfoBase[] rows(int index)
	{
		if (index < 0)
		{
			return new DataInfoBase[0];
		}
		return m_data.Skip(index * m_rowCount).Take(m_rowCount).ToArray();
	}
}

/// <summary>
/// Implemented by components beside an InfiniteScroll that set up after its columns are made,
/// e.g. by listening to onUpdateItem.
/// </summary>
public interface IInfiniteScrollSetup
{
	void OnPostSetupItems();
}
