/*
 * Simulates damped ripples on an 80 by 80 grid of cells, each 50 units wide, keeping a height and
 * a vertical velocity per cell. Distort maps a point in a 4000-unit square to a cell and sets that
 * cell's velocity. Update then spreads velocities through the discrete Laplacian of the heights,
 * moves the heights and hands the height grid to the water renderer. SetRenderer has to be called
 * before Update or Draw, because both use the renderer it stores.
 */
using System;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Renderer;

namespace Nucleus.Entities
{
	public class FluidSimulator
	{
		private readonly int _gridWidth;
		private readonly int _gridHeight;
		private readonly int _cellWidth;
		private float[][] _velocities;
		private float[][] _heights;
		private float[][] _temp;
		private float _waveSpeed;
		private float _waveSpeedSquared;
		private int _cellWidthSquared;
		private WaterRenderer _renderer;

		public FluidSimulator()
		{
			_gridWidth = 80;
			_gridHeight = 80;
			_cellWidth = 50;
			_velocities = new float[_gridWidth][];
			_heights = new float[_gridWidth][];
			_temp = new float[_gridWidth][];
			for (int i = 0; i < _gridWidth; ++i)
			{
				_velocities[i] = new float[_gridHeight];
				_heights[i] = new float[_gridHeight];
				_temp[i] = new float[_gridHeight];
			}

			// Wave speed is five cells per second: 5 × 50 = 250, giving a squared speed of 62500
			// against a squared cell width of 2500.
			_waveSpeed = 5 * _cellWidth;
			_waveSpeedSquared = _waveSpeed * _waveSpeed;
			_cellWidthSquared = _cellWidth * _cellWidth;
		}

		public float[][] Heights
		{
			get { return _heights; }
		}

		public void SetRenderer(WaterRenderer renderer)
		{
			_renderer = renderer;
			_renderer.Initialise(_gridWidth, _gridHeight, _cellWidth, _cellWidth);
		}

		public void Update()
		{
			var et = (float) GlobalState.Time.ElapsedGameTime.TotalSeconds;

			Array.Copy(_velocities, _temp, _velocities.Length);
			// The loops skip the border rows and columns, so edge heights stay at zero and hold
			// the surface down like a fixed rim.
			for (int y = 1; y < _gridHeight -1; ++y)
			{
				for (int x = 1; x < _gridWidth - 1; ++x)
				{
					_temp[y][x] = _velocities[y][x] +
					              ((et * _waveSpeedSquared) *
					               (_heights[y - 1][x] + _heights[y + 1][x] + _heights[y][x - 1] + _heights[y][x + 1] -
					                4 * _heights[y][x])/_cellWidthSquared);
					// Keeps 98% of each velocity per update, so ripples die out instead of ringing
					// forever.
					_temp[y][x] *= 0.98f;
				}
			}
			Array.Copy(_temp, _velocities, _velocities.Length);

			for (int y = 1; y < _gridHeight - 1; ++y)
			{
				for (int x = 1; x < _gridWidth - 1; ++x)
				{
					_heights[y][x] = _heights[y][x] + (et * _velocities[y][x]);
				}
			}

			_renderer.SetHeightField(_heights);
			_renderer.Update();
		}

		public void Distort(int x, int y, int height)
		{
			// Coordinates outside 0 to 3999 are ignored. Inside that range, x = 2000 and y = 1000
			// land on column 40 and row 20, and the value replaces that cell's velocity rather
			// than adding to it.
			if(x >= 4000 || y >= 4000 || x < 0 || y < 0)
				return;

			_velocities[(int)(((float)y / 4000) * _gridHeight)][(int)(((float)x / 4000) * _gridWidth)] = height;
		}

		public void Draw()
		{
			_renderer.Draw();
		}
	}
}
