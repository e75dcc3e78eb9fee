/*
 * Divides a rectangular area into square cells, numbered row by row, and works out each cell's
 * neighbour ids once at construction. Corners get 3 neighbours, the other edge cells get 5 and
 * inner cells get 8. PositionToGridIndex maps a world point to a cell id, and GetCoordinates maps
 * it back to the cell's top-left corner. GetNeighbouringCellIds returns an empty array for ids
 * outside the grid.
 */
using Highscores2;
using PelraFen;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Nucleus
{
	/// <summary>
	/// NeighbourCellIds always has eight slots, but only the first NumNeighbours of them are
	/// filled; the rest stay 0.
	/// </summary>
	public class Cell
	{
		public bool Occupied;
		public int[] NeighbourCellIds;
		public int NumNeighbours;
	}

	/// <summary>
	/// 2D grid of cells where each cell knows Ids of neighbouring cells
	/// </summary>
	public class NeighbourhoodGrid
	{
		private readonly int _cellSize;
		private readonly int _gridWidth;
		private Cell[] _cells;
		private int[] _emptyArray = new int[0];

		public NeighbourhoodGrid(int cellSize, int gridWidth, int gridHeight)
		{
			_cellSize = cellSize;
			_gridWidth = gridWidth;
			// Integer division drops any leftover strip; for example, width 530 with cell size 50
			// gives 10 cells across.
			int cellsAcross = gridWidth / cellSize;
			int cellsDown = gridHeight / cellSize;

			// Allocate 2D grid of cells
			_cells = new Cell[cellsAcross * (gridHeight / cellSize)];
			for (int i = 0; i < _cells.Length; i++)
			{
				_cells[i] = new Cell();
				_cells[i].NeighbourCellIds = new int[8];

				// Create list of neighbours for each cell
				if (i == 0)
				{
					_cells[i].NeighbourCellIds[0] = 1;
					_cells[i].NeighbourCellIds[1] = cellsAcross;
					_cells[i].NeighbourCellIds[2] = cellsAcross + 1;
					_cells[i].NumNeighbours = 3;
				}
				else if (i == cellsAcross - 1)
				{
					_cells[i].NeighbourCellIds[0] = cellsAcross - 2;
					_cells[i].NeighbourCellIds[1] = cellsAcross + cellsAcross - 2;
					_cells[i].NeighbourCellIds[2] = cellsAcross + cellsAcross - 1;
					_cells[i].NumNeighbours = 3;
				}
				else if (i == cellsAcross * (cellsDown - 1))
				{
					_cells[i].NeighbourCellIds[0] = cellsAcross * (cellsDown - 1) - cellsAcross;
					_cells[i].NeighbourCellIds[1] = cellsAcross * (cellsDown - 1) - cellsAcross + 1;
					_cells[i].NeighbourCellIds[2] = cellsAcross * (cellsDown - 1) + 1;
					_cells[i].NumNeighbours = 3;
				}
				else if (i == cellsAcross * cellsDown - 1)
				{
					_cells[i].NeighbourCellIds[0] = cellsAcross * cellsDown - cellsAcross - 2;
					_cells[i].NeighbourCellIds[1] = cellsAcross * cellsDown - cellsAcross - 1;
					_cells[i].NeighbourCellIds[2] = cellsAcross * cellsDown - 2;
					_cells[i].NumNeighbours = 3;
				}
				else if (i / cellsAcross == 0)
				{
					_cells[i].NeighbourCellIds[0] = i - 1;
					_cells[i].NeighbourCellIds[1] = i + 1;
					_cells[i].NeighbourCellIds[2] = i + cellsAcross - 1;
					_cells[i].NeighbourCellIds[3] = i + cellsAcross;
					_cells[i].NeighbourCellIds[4] = i + cellsAcross + 1;
					_cells[i].NumNeighbours = 5;
				}
				else if (i >= cellsAcross * (cellsDown - 1))
				{
					_cells[i].NeighbourCellIds[0] = i - cellsAcross - 1;
					_cells[i].NeighbourCellIds[1] = i - cellsAcross;
					_cells[i].NeighbourCellIds[2] = i - cellsAcross + 1;
					_cells[i].NeighbourCellIds[3] = i - 1;
					_cells[i].NeighbourCellIds[4] = i + 1;
					_cells[i].NumNeighbours = 5;
				}
				else if (i % cellsAcross == 0)
				{
					_cells[i].NeighbourCellIds[0] = i - cellsAcross;
					_cells[i].NeighbourCellIds[1] = i - cellsAcross + 1;
					_cells[i].NeighbourCellIds[2] = i + 1;
					_cells[i].NeighbourCellIds[3] = i + cellsAcross;
					_cells[i].NeighbourCellIds[4] = i + cellsAcross + 1;
					_cells[i].NumNeighbours = 5;
				}
				else if ((i + 1) % cellsAcross == 0)
				{
					_cells[i].NeighbourCellIds[0] = i - cellsAcross - 1;
					_cells[i].NeighbourCellIds[1] = i - cellsAcross;
					_cells[i].NeighbourCellIds[2] = i - 1;
					_cells[i].NeighbourCellIds[3] = i + cellsAcross - 1;
					_cells[i].NeighbourCellIds[4] = i + cellsAcross;
					_cells[i].NumNeighbours = 5;
				}
				else
				{
					// Inner cell: the three cells above, left and right, then the three below.
					_cells[i].NeighbourCellIds[0] = i - cellsAcross - 1;
					_cells[i].NeighbourCellIds[1] = i - cellsAcross;
					_cells[i].NeighbourCellIds[2] = i - cellsAcross + 1;
					_cells[i].NeighbourCellIds[3] = i - 1;
					_cells[i].NeighbourCellIds[4] = i + 1;
					_cells[i].NeighbourCellIds[5] = i + cellsAcross - 1;
					_cells[i].NeighbourCellIds[6] = i + cellsAcross;
					_cells[i].NeighbourCellIds[7] = i + cellsAcross + 1;
					_cells[i].NumNeighbours = 8;
				}
			}
		}

		public Cell this[int index]
		{
			get { return _cells[index]; }
		}

		public int[] GetNeighbouringCellIds(int gridIndex)
		{
			// An out-of-range id gives an empty array rather than an exception, so callers can
			// pass an index without checking it.
			if (gridIndex < 0 || gridIndex > _cells.Length - 1)
			{
				return _emptyArray;
			}
			return _cells[gridIndex].NeighbourCellIds;
		}

		public int PositionToGridIndex(float x, float y)
		{
			var cellsAcross = _gridWidth/_cellSize;
			// Example: cell size 50 and width 500 give 10 across; (120, 260) gives 2 + 5 * 10 =
			// 52.
			return (int) (Math.Floor(x/_cellSize) + Math.Floor(y/_cellSize)*cellsAcross);
		}

		public Vector2 GetCoordinates(int gridIndex)
		{
			int cellsAcross = _gridWidth/_cellSize;
			// Inverse of PositionToGridIndex: id 52 gives (100, 250), which is the top-left corner
			// of the cell.
			var x = gridIndex % cellsAcross * _cellSize;
			var y = (gridIndex/cellsAcross)*_cellSize;
			return new Vector2{X = x, Y = y};
		}
	}
}
