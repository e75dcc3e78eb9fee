/*
 * Uniform grid that answers circle-area and swept-circle queries over registered collidables.
 * Objects live in a doubly linked list of proxy nodes, with new ones added at the head. Update
 * empties every cell and bins each node into the one cell holding its circle centre, so sweeps see
 * positions as of the last Update. AreaCheck walks the whole list without using the cells, while
 * SweepSphere tests only the cells a ray crosses and their neighbours.
 */
using System;
using Microsoft.Xna.Framework;

namespace PelraFen.Collision
{
    public class CollisionGrid
    {
        public Action<ProxyNode> DrawDebugInfoCallback;

        /// <summary>
        /// Side of a square cell in world units. Width and height are divided by it with integer
        /// division, so any strip left past the last full cell has no cell.
        /// </summary>
        readonly int _cellSize;

        /// <summary>
        /// This is the grid width in world units, not in cells; the column count is recomputed as
        /// _gridWidth / _cellSize wherever it is needed.
        /// </summary>
        readonly int _gridWidth;
        
        Cell[] _cells; //the big array of cells

        ProxyNode _firstNode; //head of the unordered list of nodes that represent the objects

        int _proxyNodeCount; //the number of objects in the game we need to keep track of for concurrent tests

        int[] _interestingCells; //the cell indices along a ray that we can bother checking for collisions, ordered by distance from the ray start to the cell
        
        ProxyNode[] _potentiallyColliding; //bunch of spatial areas that we should consider for collisions

        bool _active; //are we actively doing collision checks

        public CollisionGrid(int cellSize, int gridWidth, int gridHeight)
        {
            _active = true;
            
            _cellSize = cellSize;
            _gridWidth = gridWidth;
            
            // Example: a cell size of 64, width 640 and height 480 give 10 columns and 7 rows, so
            // 70 cells numbered row by row, and 20 initial entries in _interestingCells.
            int gridCellWidth = (gridWidth / cellSize);
            int gridCellHeight = (gridHeight / cellSize);

            _cells = new Cell[gridCellWidth * (gridHeight / cellSize)];

            _interestingCells = new int[gridCellWidth * 2];
            
            _potentiallyColliding = new ProxyNode[128];

            // Corners are tested before edges, so the edge branches only ever see non-corner
            // cells. The branches assume at least two columns and two rows.
            for (int i = 0; i < _cells.Length; i++)
            {
                //Allocate space for the potential node pointers that each cell will be pointing at internally
                _cells[i].ContainedProxyNodes = new ProxyNode[32];

                //allocate space for the neighbours of each cell
                _cells[i].NeighbourCellIds = new int[8];

                #region set the neigbhour cell indices for each cell
                //TL Corner first line
                if (i == 0)
                {
                    // With 10 columns and 7 rows, cell 0 gets neighbours 1, 10 and 11, and cell 69
                    // later gets 58, 59 and 68.
                    _cells[i].NeighbourCellIds[0] = 1;
                    _cells[i].NeighbourCellIds[1] = gridCellWidth;
                    _cells[i].NeighbourCellIds[2] = gridCellWidth + 1;

                    _cells[i].NumNeighbours = 3;
                }
                //TR Corner first line
                else if (i == gridCellWidth - 1)
                {
                    _cells[i].NeighbourCellIds[0] = gridCellWidth - 2;
                    _cells[i].NeighbourCellIds[1] = gridCellWidth + gridCellWidth - 2;
                    _cells[i].NeighbourCellIds[2] = gridCellWidth + gridCellWidth - 1;

                    _cells[i].NumNeighbours = 3;
                }
                //BL Corner
                else if (i == (gridCellWidth * (gridCellHeight - 1)))
                {
                    _cells[i].NeighbourCellIds[0] = gridCellWidth * (gridCellHeight - 1) - gridCellWidth;
                    _cells[i].NeighbourCellIds[1] = gridCellWidth * (gridCellHeight - 1) - gridCellWidth + 1;
                    _cells[i].NeighbourCellIds[2] = gridCellWidth * (gridCellHeight - 1) + 1;

                    _cells[i].NumNeighbours = 3;
                }
                //BR Corner
                else if (i == (gridCellWidth * gridCellHeight) - 1)
                {
                    _cells[i].NeighbourCellIds[0] = (gridCellWidth * gridCellHeight) - gridCellWidth - 2;
                    _cells[i].NeighbourCellIds[1] = (gridCellWidth * gridCellHeight) - gridCellWidth - 1;
                    _cells[i].NeighbourCellIds[2] = (gridCellWidth * gridCellHeight) - 2;

                    _cells[i].NumNeighbours = 3;
                }
                //Top Edge
                else if ((i / gridCellWidth) == 0)
                {
                    _cells[i].NeighbourCellIds[0] = i - 1;
                    _cells[i].NeighbourCellIds[1] = i + 1;
                    _cells[i].NeighbourCellIds[2] = i + gridCellWidth - 1;
                    _cells[i].NeighbourCellIds[3] = i + gridCellWidth;
                    _cells[i].NeighbourCellIds[4] = i + gridCellWidth + 1;

                    _cells[i].NumNeighbours = 5;
                }
                //Bottom edge
                else if (i >= (gridCellWidth * (gridCellHeight - 1)))
                {
                    _cells[i].NeighbourCellIds[0] = i - gridCellWidth - 1;
                    _cells[i].NeighbourCellIds[1] = i - gridCellWidth;
                    _cells[i].NeighbourCellIds[2] = i - gridCellWidth + 1;
                    _cells[i].NeighbourCellIds[3] = i - 1;
                    _cells[i].NeighbourCellIds[4] = i + 1;

                    _cells[i].NumNeighbours = 5;
                }
                //left edge
                else if (i % gridCellWidth == 0)
                {
                    _cells[i].NeighbourCellIds[0] = i - gridCellWidth;
                    _cells[i].NeighbourCellIds[1] = i - gridCellWidth + 1;
                    _cells[i].NeighbourCellIds[2] = i + 1;
                    _cells[i].NeighbourCellIds[3] = i + gridCellWidth;
                    _cells[i].NeighbourCellIds[4] = i + gridCellWidth + 1;

                    _cells[i].NumNeighbours = 5;
                }
                //right edge
                else if ((i + 1) % gridCellWidth == 0)
                {
                    _cells[i].NeighbourCellIds[0] = i - gridCellWidth - 1;
                    _cells[i].NeighbourCellIds[1] = i - gridCellWidth;
                    _cells[i].NeighbourCellIds[2] = i - 1;
                    _cells[i].NeighbourCellIds[3] = i + gridCellWidth - 1;
                    _cells[i].NeighbourCellIds[4] = i + gridCellWidth;

                    _cells[i].NumNeighbours = 5;
                }
                //Interior cells
                else
                {
                    // An interior cell gets all eight surrounding cells; with 10 columns, cell 25
                    // gets 14, 15, 16, 24, 26, 34, 35 and 36.
                    _cells[i].NeighbourCellIds[0] = i - gridCellWidth - 1;
                    _cells[i].NeighbourCellIds[1] = i - gridCellWidth;
                    _cells[i].NeighbourCellIds[2] = i - gridCellWidth + 1;
                    _cells[i].NeighbourCellIds[3] = i - 1;
                    _cells[i].NeighbourCellIds[4] = i + 1;
                    _cells[i].NeighbourCellIds[5] = i + gridCellWidth - 1;
                    _cells[i].NeighbourCellIds[6] = i + gridCellWidth;
                    _cells[i].NeighbourCellIds[7] = i + gridCellWidth + 1;

                    _cells[i].NumNeighbours = 8;
                }
                #endregion
            }
        }

        /// <summary>
        /// When false, AreaCheck and SweepSphere return early, but Update still rebins the nodes.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public ProxyNode AddObject(ICollidable collidable)
        {
            // The new node is in no cell until the next Update. RemoveObject finds it through
            // collidable.ProxyNode, so that property has to refer to the node returned here.
            var node = new ProxyNode(collidable);

            // Ids come from a counter that is never decremented, so an id is not reused after
            // removal or Reset.
            node.NodeId = _proxyNodeCount++;
            
            //if this is the first node, make it the head
            if (_firstNode == null)
            {
                _firstNode = node;
                _firstNode.Next = null;
                _firstNode.Prev = null;
            }
            else
            {
                node.Next = _firstNode;
                _firstNode.Prev = node;
                _firstNode = node;
            }

            return node;
        }

        public void RemoveObject(ICollidable collidable)
        {
            ProxyNode target = collidable.ProxyNode;

            // A node that was already removed carries the null id, so removing it again does
            // nothing.
            if (target.NodeId == ProxyNode.NullProxyNodeId) return;
           
            // Linear search from the head; the method throws below when the node is not in the
            // list.
            var node = _firstNode;
            while (node != target && node != null)
            {
                node = node.Next;
            }

            if (node != null)
            {
                //we found the node, stitch the list back together
                if (node != _firstNode) node.Prev.Next = node.Next;
                if (node.Next != null) node.Next.Prev = node.Prev;
                if (node == _firstNode) _firstNode = node.Next;

                // The node's cell entries stay until the next Update, so a sweep run before then
                // can still report it.
                target.NodeId = ProxyNode.NullProxyNodeId;
            }
            else
            {
                throw new InvalidOperationException("You tried to remove a proxy node from the grid but it doesn't exist numnuts!");
            }
        }

        public void Update()
        {
            // Cells must be emptied before rebinning; otherwise entries from earlier frames would
            // pile up.
            ResetCells();
            InsertIntoCells();
        }

        public void AreaCheck(BoundingCircle area, CollisionFilter filter, CollisionCheckResult collisionCheck)
        {
            // Returns before clearing, so when the grid is inactive the result keeps whatever it
            // held before.
            if (!_active) return;
            
            collisionCheck.Clear();

            var node = _firstNode;
            while (node != null)
            {
                // Checks every node by brute force, and unlike SweepSphere it still reports
                // objects whose CollisionsActive is false.
                if (IsCollisionFiltered(node.Collidable.CollisionFilter, filter))
                {
                    node = node.Next;
                    continue;
                }

                if (node.Collidable.CollisionCircle.Intersects(area))
                {
                    collisionCheck.AddNode(node);
                }

                node = node.Next;
            }
        }
        
        public void AreaCheck(BoundingSquare area, CollisionFilter filter, CollisionCheckResult collisionCheckResult)
        {
            
        }
        
        public void SweepSphere(Ray ray, float radius, CollisionFilter collisionFilter, CollisionCheckResult collisionCheckResult, bool stopAtFirstCollision)
        {
            // The result is cleared before the active check, so an inactive grid yields an empty
            // result.
            collisionCheckResult.Clear();
            if (!_active) return;
            
            //get all the cells we could be interested in for this ray sweep
            int interestingCells = GetIntersectedCells(ray);

            //need to keep track of where to plug in the candidate cell list
            int cellIndex = interestingCells;
            
            //what we need to do is slightly expand the interesting cells to include their neighbours
            for (int i = 0; i < interestingCells; i++)
            {
                // The ray's own cells sit at the front of _interestingCells, and neighbour ids are
                // appended after them, starting at cellIndex.
                var cell = _cells[_interestingCells[i]];

                // Doubles the array when the next block of neighbours would not fit; Array.Resize
                // keeps the entries already written.
                if (_interestingCells.Length < cellIndex + cell.NumNeighbours)
                {
                    Array.Resize(ref _interestingCells, _interestingCells.Length * 2);
                }
                
                Array.Copy(cell.NeighbourCellIds, 0, _interestingCells, cellIndex, cell.NumNeighbours);

                cellIndex += cell.NumNeighbours;
            }
            
            //our candidate cell area is from 0 -> cellIndex, so sort this array
            Array.Sort(_interestingCells, 0, cellIndex);

            //compare the objects in the cells of interest and check for candidates we should examine further (potentialCollisions)
            int potentialCollisions = 0;
            // After the first cellIndex entries are sorted, repeated ids sit side by side, so each
            // cell is scanned once. An object is found only when its centre cell is a ray cell or
            // a neighbour of one.
            for (int k = 0; k < cellIndex;)
            {
                var cell = _cells[_interestingCells[k]];
                for (int j = 0; j < cell.NumProxies; j++)
                {
                    var intersected = cell.ContainedProxyNodes[j];

                    //early discards, filters and static collisions we don't want
                    if (IsCollisionFiltered(intersected.Collidable.CollisionFilter, collisionFilter)) continue;
                    if (!intersected.Collidable.CollisionsActive) continue; //don't care about static objects
                    
                    //object circle is too far away so don't bother with these ones
                    var sqDist = CollisionGrid.SqDistPointSegment(ray.Position, ray.Position + (ray.Direction * ray.Length), intersected.Collidable.CollisionCircle.Position);
                    // Capsule test: an object counts when its centre lies within the sum of both
                    // radii of the ray segment. Example: radii 10 and 5 give a limit of 225, and a
                    // centre 12 units off the segment gives 144, which is a hit.
                    float radiusSum = intersected.Collidable.CollisionCircle.Radius + radius;

                    if (sqDist <= radiusSum * radiusSum)
                    {
                        collisionCheckResult.AddNode(intersected);

                        // Cells are visited in ascending id order after the sort, so the first hit
                        // is the one in the lowest cell id, not necessarily the one nearest along
                        // the ray.
                        if (stopAtFirstCollision) return;
                    }
                }

                //avoid checking for duplicates
                var currentCell = _interestingCells[k];
                // Skips every further copy of the cell just scanned.
                k++;
                while (k < cellIndex && currentCell == _interestingCells[k]) k++;
            }
        }

        public void SweepSphere(Ray ray, float radius, CollisionFilter collisionFilter, CollisionCheckResult collisionCheckResult)
        {
            SweepSphere(ray, radius, collisionFilter, collisionCheckResult, false);
        }

        public void Reset()
        {
            // Drops all nodes and cell contents. Nodes obtained earlier keep their NodeId, so
            // calling RemoveObject on them afterwards finds nothing and throws.
            _firstNode = null;
            _active = true;
            ResetCells();
        }

        public void DrawDebugInfo()
        {
            if (DrawDebugInfoCallback != null) DrawDebugInfoCallback(_firstNode);
        }
        
        static bool IsCollisionFiltered(CollisionFilter colliderFilter, CollisionFilter collideeFilter)
        {
            // Returns true when the pair should be ignored. This always happens for the same
            // group; otherwise it happens only when neither side's category bits meet the other
            // side's mask. Example: category 0x2 with mask 0x1 against category 0x1 with mask 0x4
            // gives 0x1 & 0x1 = 1, so the pair is tested.
            if (colliderFilter.CollisionGroup == collideeFilter.CollisionGroup) return true;

            return (colliderFilter.Category & collideeFilter.Mask) == 0 && (colliderFilter.Mask & collideeFilter.Category) == 0;
        }

        /// <summary>
        /// Computes the square distance between a point c and a segment ab.
        /// </summary>
        public static float SqDistPointSegment(Vector2 a, Vector2 b, Vector2 c)
        {
            Vector2 ab = b - a, ac = c - a, bc = c - b;

            float e;
            // e is ac dotted with ab; at or below zero, a is the closest point. A zero-length
            // segment also ends here, which keeps f from being zero in the division below.
            Vector2.Dot(ref ac, ref ab, out e);

            // Handle cases where c projects outside ab
            if (e <= 0.0f)
            {
                Vector2.Dot(ref ac, ref ac, out e);
                return e;
            }
          
            // Handle cases where c projects outside ab
            float f;
            Vector2.Dot(ref ab, ref ab, out f);
            if (e >= f)
            {
                Vector2.Dot(ref bc, ref bc, out e);
                return e;
            }

            // Handle cases where c projects onto ab
            float g;
            Vector2.Dot(ref ac, ref ac, out g);

            // Pythagoras: |ac|² minus the squared projection length e²/f. Example: a (0,0), b
            // (10,0) and c (4,3) give e = 40, f = 100 and g = 25, so 25 - 16 = 9, a distance of 3.
            return g - e * e / f;
        }
        
        int GetIntersectedCells(Ray ray)
        {
            int gridCellWidth = _gridWidth / _cellSize;

            //zero length rays
            if (ray.Length == 0)
            {
                _interestingCells[0] = (int)(Math.Floor(ray.Position.X / _cellSize) + Math.Floor(ray.Position.Y / _cellSize) * gridCellWidth);
                
                return _interestingCells[0] < 0 || _interestingCells[0] >= _cells.Length ? 0 : 1;
            }

            int interestingCells = 0;
            var testLength = ray.Length;

            var oldCell = -1;
            
            // Samples one point per step of i along Direction, from 0 up to just below the length;
            // a length of 2.5 samples at 0, 1 and 2. A cell is recorded only when it differs from
            // the previous sample's cell, so a cell entered again later is listed twice, and the
            // sort in SweepSphere absorbs the repeat.
            for (int i = 0; i < testLength; i++)
            {
                var target = ray.Position + (ray.Direction * i);
                var cellId = (int)(Math.Floor((target.X / _cellSize)) + (Math.Floor((target.Y / _cellSize))) * gridCellWidth);

                if (cellId < 0 || cellId >= _cells.Length) break; //safety for wayward rays

                if (cellId != oldCell)
                {
                    oldCell = cellId;

                    if (interestingCells == _interestingCells.Length)
                    {
                        Array.Resize(ref _interestingCells, _interestingCells.Length * 2);
                    }

                    _interestingCells[interestingCells] = cellId;
                    interestingCells++;
                }
            }
            
            return interestingCells;
        }

        int GetCellId(Vector2 position)
        {
            int gridCellWidth = _gridWidth / _cellSize;

            // Builds a row-major id from floored coordinates; with a cell size of 64 and 10
            // columns, (130, 70) lands in cell 2 + 1 * 10 = 12.
            return (int)(Math.Floor((position.X / _cellSize)) + (Math.Floor((position.Y / _cellSize))) * gridCellWidth);
        }
        
        void InsertIntoCells()
        {
            int gridCellWidth = _gridWidth / _cellSize;

            ProxyNode node = _firstNode;
            while (node != null)
            {
                //find out which cell we are in
                int targetCell = (int)(Math.Floor(node.Collidable.CollisionCircle.Position.X / _cellSize) + Math.Floor((node.Collidable.CollisionCircle.Position.Y / _cellSize)) * gridCellWidth);
                // Nodes whose centre falls outside the cells go into no cell, so only AreaCheck
                // can find them.
                if (targetCell < 0 || targetCell > _cells.Length - 1)
                {
                    node = node.Next;
                    continue;
                }

                var target = _cells[targetCell];

                if (target.NumProxies == target.ContainedProxyNodes.Length)
                {
                    target.ResizeProxyNodeArray();
                }

                //insert this object into that cell
                target.ContainedProxyNodes[target.NumProxies] = node;

                target.NumProxies++;
                // target is a copy of a value-type cell, so it must be written back for the new
                // count and any grown array to be kept.
                _cells[targetCell] = target;

                node = node.Next;
            }
        }

        void ResetCells()
        {
            for (int i = 0; i < _cells.Length; i++)
            {
                // Only the counts are zeroed; old references stay in the arrays but are never read
                // past NumProxies.
                _cells[i].NumProxies = 0;
            }
        }
    }
}
