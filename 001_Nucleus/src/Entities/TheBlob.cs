/*
 * A bacteria that grows a colony: a blob with no parent spawns a child at most every 2 seconds, up
 * to 30, each placed in a free cell of a grid shared by all blobs next to itself or a random
 * existing child. New children cannot spawn, point back to their parent, and are announced through
 * SpawnEntityEvent. On collision a child leaves its parent's list and frees its cell, while a
 * parentless blob promotes its first child to take over spawning and the remaining children, then
 * frees its own cell.
 */
using Microsoft.Xna.Framework;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Events;
using Nucleus.Events;
using System;
using System.Collections.Generic;

namespace Nucleus.Entities
{
	public class TheBlob : Bacteria<TheBlob>
	{
		private const int MaxChildren = 30;
		private const int TimeBetweenSpawnings = 2000;
		private readonly TheBlobSettings _settings;

		/// <summary>
		/// Static, so every blob shares one grid and its Occupied flags; a cell freed by one blob
		/// can be taken by any other.
		/// </summary>
		private static NeighbourhoodGrid _blobGrid = new NeighbourhoodGrid(100, 4000, 4000);

		private List<TheBlob> _children;
		private bool _canSpawnChildren;
		private int _lastSpawnTime;
		private TheBlob _parent;

		public TheBlob()
		{
			_children = new List<TheBlob>();
			Sprite = Engine.Instance.LoadContent<Sprite>("sprites/theblob").Clone();
			Sprite.Material.BlendStateHandle = 7;

			MaskSprite = Sprite.Clone();
			MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/theBlobMask");
			CreateMaskSprite();

			// Radius is half the sprite width read at construction.
			CollisionCircle = new BoundingCircle
				{
					Radius = Sprite.Width/2
				};

			CollisionsActive = true;
			_settings = GameState.Instance.Settings.GetSettings<TheBlobSettings>("TheBlob");
			_children = new List<TheBlob>(MaxChildren);
			_canSpawnChildren = true;
		}

		public TheBlob Parent { get { return _parent; } set { _parent = value; } }

		public int GridIndex { get; set; }

		/// <summary>
		/// Clearing the parent lets a reused instance start again as a parentless blob.
		/// </summary>
		protected override void ResetInstance()
		{
			base.ResetInstance();
			_canSpawnChildren = true;
			_parent = null;
		}

		public override void Spawn()
		{
			base.Spawn();
			InitializeBase(_settings);
			// Taken from Position when Spawn runs, so Position must be set first; ChildDestroyed
			// and HandleCollision later free this index.
			GridIndex = _blobGrid.PositionToGridIndex(Position.X, Position.Y);
			Rotation = (float)(GlobalState.Random.NextDouble() * 2 * Math.PI);

			// Only parentless blobs are enabled here; children keep the false flag set when they
			// were created.
			if (_parent == null)
			{
				_canSpawnChildren = true;
			}
		}

		public override void Update()
		{
			base.Update();

			// All four conditions gate spawning; the timer is reset before a cell is found, so a
			// failed search still waits another 2 seconds.
			if (GlobalState.Time.TotalGameTime.TotalMilliseconds - _lastSpawnTime > TimeBetweenSpawnings && _canSpawnChildren && IsActive && _children.Count < MaxChildren)
			{
				_lastSpawnTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;

				// Pick a random child and one of its neighbouring grid cells
				int randomChildId = _children.Count == 0 ? GridIndex : _children[GlobalState.Random.Next(0, _children.Count)].GridIndex;
				// Vector2.Zero serves as the marker for no usable cell found.
				Vector2 cellCentre = Vector2.Zero;
				var neighbouringCellIds = _blobGrid.GetNeighbouringCellIds(randomChildId);
				// Draws as many random picks as there are neighbours, with repeats, so some
				// neighbours may never be tried and the spawn can be skipped.
				for (int i = 0; i < neighbouringCellIds.Length; i++)
				{
					int randomNeighbourId = GlobalState.Random.Next(0, neighbouringCellIds.Length);

					// if the cell is not occupied and is inside the game world, we can use it
					if (!_blobGrid[neighbouringCellIds[randomNeighbourId]].Occupied)
					{
						var candidateCell = _blobGrid.GetCoordinates(neighbouringCellIds[randomNeighbourId]);

						// Rejects cells whose centre is farther than about 1871 units, the square
						// root of 3.5e6, from (2000, 2000).
						if((candidateCell - new Vector2 {X=2000f, Y=2000f}).LengthSquared() > 3.5e6f)
							continue;

						// Marked occupied at once so no other blob can pick the same cell.
						_blobGrid[neighbouringCellIds[randomNeighbourId]].Occupied = true;
						cellCentre = candidateCell;
						break;
					}
				}

				if(cellCentre == Vector2.Zero)
					return;

				TheBlob child = New();
				child._canSpawnChildren = false;
				child._parent = this;
				// Each offset lies between minus and plus a quarter of the sprite size, e.g. ±16
				// for a width of 64.
				child.Position = cellCentre + new Vector2 { X = (float)((GlobalState.Random.NextDouble() - 0.5) * (Sprite.Width / 2)), Y = (float)((GlobalState.Random.NextDouble() - 0.5) * (Sprite.Height / 2)) };

				var @event = EventBase<SpawnEntityEvent>.New();
				@event.Entity = child;
				// The child is raised through the event first and only then recorded in this
				// blob's list.
				EventManager.RaiseEvent(@event);
				_children.Add(child);
			}
		}

		/// <summary>
		/// Called by a child from its own HandleCollision.
		/// </summary>
		private void ChildDestroyed(TheBlob child)
		{
			_children.Remove(child);
			_blobGrid[child.GridIndex].Occupied = false;
		}

		public override void HandleCollision(CollisionInfo collisionInfo)
		{
			if (_parent == null)
			{
				if (_children.Count != 0)
				{
					// The first child becomes the new parentless blob and may spawn again.
					var newParent = _children[0];
					newParent._canSpawnChildren = true;
					newParent._parent = null;
					// Restarting its timer makes the promoted blob wait 2 seconds before its first
					// spawn.
					newParent._lastSpawnTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;

					// Moves each other child under the new root and repoints it; the i - 1 index
					// holds because the promoted child's list is filled in the same order.
					for (int i = 1; i < _children.Count; i++)
					{
						newParent._children.Add(_children[i]);
						newParent._children[i - 1].Parent = newParent;
					}
				}

				_children.Clear();
				_blobGrid[GridIndex].Occupied = false;
			}
			else
			{
				_parent.ChildDestroyed(this);
			}

			// Base handling runs only after the parent and grid bookkeeping is done.
			base.HandleCollision(collisionInfo);
		}
	}
}
