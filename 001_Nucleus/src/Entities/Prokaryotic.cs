/*
 * Moves a wandering bacterium whose body is a six-point spine wrapped in a twelve-vertex textured
 * strip, with three flagella at the tail. Each Update lets the movement behaviour steer Direction
 * and advances the head spine point. The entity position and collision circle follow the head,
 * each later point is pulled toward the one before it, and the strip is rebuilt around the spine.
 * Initialize must run before the first Update, because it creates the movement behaviour. Any
 * collision removes the bacterium from the collision grid and kills it.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Renderer;
using PelraFen.Utility;
using Microsoft.Xna.Framework;
using Nucleus.Events;

namespace Nucleus.Entities
{
	public class Prokaryotic : Bacteria<Prokaryotic>
	{
		private GeometryPacket _mesh;
		private Textured2DVertex[] _vertexData;

		private MovementBehaviour<Prokaryotic> _movementBehaviour;
		private Material _material;

		private const int NumFlagella = 3;

		private const int NumSpinePoints = 6;

		private readonly Flagella[] _flagella;
		private readonly SpinePoint[] _spinePoints;
		private readonly FastRandom _random;

		public Prokaryotic()
		{
			_random = GlobalState.Random;
			_material = GameMedia.Prokaryotic;
			// The radius of 50 matches the strip's half-width of 50 in WrapMeshToSpine.
			CollisionCircle = new BoundingCircle { Radius = 50f };
			Velocity = 0.5f;
			Direction = new Vector2((float)GlobalState.Random.NextDouble() * 2 - 1, (float)GlobalState.Random.NextDouble() * 2 - 1);
			_flagella = new Flagella[NumFlagella];
			for (int i = 0; i < NumFlagella; i++)
			{
				_flagella[i] = new Flagella((float)_random.NextDouble() * 1.0f, (float)_random.NextDouble() * 250.0f);
			}

			_spinePoints = new SpinePoint[NumSpinePoints];
			for (int i = 0; i < NumSpinePoints; ++i)
			{
				_spinePoints[i].Velocity = Vector2.Zero;
			}


			CreateMesh();
		}

		public void Initialize(AvoidanceBehaviour avoidanceBehaviour, Config.ProkaryoticSettings settings)
		{
			InitializeBase(settings);
			_movementBehaviour = new MovementBehaviour<Prokaryotic>(this, avoidanceBehaviour, new ProkaryoticSteeringBehaviour(this, 0.5f), 2500);
		}

		private void CreateMesh()
		{
			_mesh = new GeometryPacket();

			int height = 1;

			// There are two vertices per spine point, one on each side. Their V texture coordinate
			// steps 0, 0.2, … 1.0 from the head pair to the tail pair.
			_vertexData = new Textured2DVertex[12];
			for (int y = 0; y < 12; y += 2)
			{
				_vertexData[y] = new Textured2DVertex {Position = new Vector2(0, y / 2 * height), TexCoord = new Vector2(0, y / 10.0f)};
				_vertexData[y + 1] = new Textured2DVertex {TexCoord = new Vector2(1, y / 10.0f)};
			}

			_mesh.Vertices = new Textured2DVertex[_vertexData.Length];
			Array.Copy(_vertexData, _mesh.Vertices, _vertexData.Length);

			_mesh.Indices = new short[NumSpinePoints * 6 * 2];

			var buffer = _mesh.Indices;

			int index = 0;
			// Each pass joins spine point i's vertex pair to the next pair with the triangles (a,
			// a+1, a+2) and (a+2, a+1, a+3).
			for (int i = 0; i < NumSpinePoints; ++i)
			{
				buffer[i * 6] = (short)index;
				buffer[i * 6 + 1] = (short)(index + 1);
				buffer[i * 6 + 2] = (short)(index + 2);

				buffer[i * 6 + 3] = (short)(index + 2);
				buffer[i * 6 + 4] = (short)(index + 1);
				buffer[i * 6 + 5] = (short)(index + 3);
				index += 2;
			}

			// Six spine points leave five quads between them, so 5 × 6 = 30 of the written indices
			// are drawn.
			_mesh.NumVertices = 12;
			_mesh.NumIndices = 30;
		}

		public override void Update()
		{
			base.Update();
			_movementBehaviour.UpdateDirection();
			// The flagella are anchored 3 units above the tail spine point and spaced 10 units
			// apart on x.
			var flagellaAnchor = new Vector2(
				_spinePoints[NumSpinePoints-1].Position.X,
				_spinePoints[NumSpinePoints - 1].Position.Y - 3);

			_flagella[0].Update(GlobalState.Time, new Vector2(flagellaAnchor.X - 10f, flagellaAnchor.Y));
			_flagella[1].Update(GlobalState.Time, flagellaAnchor);
			_flagella[2].Update(GlobalState.Time, new Vector2(flagellaAnchor.X + 10f, flagellaAnchor.Y));

			_spinePoints[0].Velocity.Normalize();
			// The head steps five times Direction each update, a fixed amount that does not scale
			// with elapsed time.
			_spinePoints[0].Position += Direction * 5f;

			Position = _spinePoints[0].Position;
			CollisionCircle.Position = Position;

			// Each point closes 4 × elapsed seconds of the gap to its predecessor. At 60 updates a
			// second that is about 6.7% per update, so the body trails behind the head like a
			// chain.
			for (int pt = 1; pt < NumSpinePoints; ++pt)
			{
				var dir = _spinePoints[pt - 1].Position - _spinePoints[pt].Position;

				_spinePoints[pt].Position += dir *
				                  (4 * (float) GlobalState.Time.ElapsedGameTime.TotalSeconds);
			}
			WrapMeshToSpine();
		}

		/// <summary>
		/// Places each spine point's two vertices 50 units either side of it, along the
		/// perpendicular (dir.Y, -dir.X) of the local spine direction. Point i owns vertices 2i and
		/// 2i + 1. Interior points use the sum of the incoming and outgoing segments, so the strip
		/// bends smoothly.
		/// </summary>
		private void WrapMeshToSpine()
		{
			// Start
			var dir = _spinePoints[1].Position - _spinePoints[0].Position;
			var nDir = new Vector2(dir.Y, -dir.X);
			nDir.Normalize();

			_mesh.Vertices[0].Position.X = _spinePoints[0].Position.X + nDir.X * 50;
			_mesh.Vertices[0].Position.Y = _spinePoints[0].Position.Y + nDir.Y * 50;

			_mesh.Vertices[1].Position.X = _spinePoints[0].Position.X + -nDir.X * 50;
			_mesh.Vertices[1].Position.Y = _spinePoints[0].Position.Y + -nDir.Y * 50;

			for (int i = 1; i < (NumSpinePoints - 1); ++i)
			{
				var dir1 = _spinePoints[i].Position - _spinePoints[i - 1].Position;
				var dir2 = _spinePoints[i + 1].Position - _spinePoints[i].Position;
				var dir3 = dir1 + dir2;
				dir3 = new Vector2(dir3.Y, -dir3.X);
				dir3.Normalize();
				_mesh.Vertices[i * 2].Position = new Vector2(_spinePoints[i].Position.X + dir3.X * 50, _spinePoints[i].Position.Y + dir3.Y * 50);

				_mesh.Vertices[i * 2 + 1].Position = new Vector2(_spinePoints[i].Position.X + -dir3.X * 50, _spinePoints[i].Position.Y + -dir3.Y * 50);
			}

			// The tail uses spine points 5 and 4 and vertices 10 and 11 directly, so these indices
			// must change with NumSpinePoints.
			dir = _spinePoints[5].Position - _spinePoints[4].Position;
			nDir = new Vector2(dir.Y, -dir.X);
			nDir.Normalize();
			_mesh.Vertices[10].Position = new Vector2(_spinePoints[5].Position.X + nDir.X * 50,
												  _spinePoints[5].Position.Y + nDir.Y * 50);

			_mesh.Vertices[11].Position = new Vector2(_spinePoints[5].Position.X + -nDir.X * 50,
												   _spinePoints[5].Position.Y + -nDir.Y * 50);
		}

		public override void SetPosition(Vector2 position)
		{
			base.SetPosition(position);
			CollisionCircle.Position = position;
			// All spine points collapse onto the new position, and the body spreads out again as
			// the head moves away.
			for (int i = 0; i < NumSpinePoints; ++i)
				_spinePoints[i].Position = position;
			// The flagella heads are placed facing opposite the travel direction.
			_flagella[0].SetHeadPosition(position, -Direction);
			_flagella[1].SetHeadPosition(position, -Direction);
			_flagella[2].SetHeadPosition(position, -Direction);
		}

		public override void Draw()
		{
			Engine.Instance.AddGeometryToScene(ref _mesh, _material);

			for (int i = 0; i < NumFlagella; ++i)
			{
				var geometry = _flagella[i].Geometry;
			}
		}

		public override void HandleCollision(CollisionInfo collisionInfo)
		{
			// Any collision at all is fatal: the bacterium leaves the collision grid first, and
			// then Killed runs.
			GameState.Instance.World.CollisionGrid.RemoveObject(this);
			Killed();
		}
	}
}
