/*
 * Holds a path of hex grid cells between a parent and a child building, and adds it to or removes
 * it from per-cell direction counters. Place adds 1 and Lift adds -1, so a matched pair of calls
 * cancels out.
 */
using UnityEngine;

public class NeedsPath
{
	public readonly BuildingUnit ParentBuilding;

	public readonly BuildingUnit ChildBuilding;

	private readonly GridCell[] m_cells;

	public NeedsPath(BuildingUnit parent, BuildingUnit child, GridCell[] cells)
	{
		ParentBuilding = parent;
		ChildBuilding = child;
		m_cells = cells;
	}

	public void Place()
	{
		AddToAnchors(1);
	}

	public void Lift()
	{
		AddToAnchors(-1);
	}

	/// <summary>
	/// Each end cell counts one path end in the direction of its neighbour on the path. Each
	/// interior cell counts the path in both directions, toward the previous and the next cell. The
	/// path needs at least two cells; with exactly two, the loop is skipped and only the two ends
	/// are counted.
	/// </summary>
	private void AddToAnchors(int deltaAnchor)
	{
		m_cells[0].IncomingPathEnds[HexGrid.GetCellDirection(m_cells[0], m_cells[1])] += deltaAnchor;
		for (int i = 1; i < m_cells.Length - 1; i++)
		{
			GridCell cell = m_cells[i];
			GridCell cell2 = m_cells[i - 1];
			GridCell cell3 = m_cells[i + 1];
			int cellDirection = HexGrid.GetCellDirection(cell, cell2);
			int cellDirection2 = HexGrid.GetCellDirection(cell, cell3);
			cell.IncomingPathCounts[cellDirection] += deltaAnchor;
			cell.IncomingPathCounts[cellDirection2] += deltaAnchor;
		}
		GridCell gridCell = m_cells[m_cells.Length - 1];
		GridCell gridCell2 = m_cells[m_cells.Length - 2];
		gridCell.IncomingPathEnds[HexGrid.GetCellDirection(gridCell, gridCell2)] += deltaAnchor;
	}
}
