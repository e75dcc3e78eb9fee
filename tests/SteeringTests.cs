/*
 * Builds steering objects directly, with no game running, and checks their behaviour by stepping
 * them with Update or by calling queries on them. The five tests cover a seek towards a point,
 * staying inside a circle, separation between neighbours placed symmetrically, reuse of pooled
 * components across two managers, and radius queries on a proximity grid, including moving a
 * member and releasing one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PelraFen.Entities;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using Xunit;

namespace Tests
{
    public class SteeringTests
    {
        [Fact]
        public void SeekingVehicleMovesToTargetWithinItsLimits()
        {
            var target = new Vector2(300f, 200f);
            var seek = new SeekPositionBehaviour { Target = target };
            // The same behaviour is given to New and then added again, and the Single assertion
            // below requires that the second add leaves only one entry.
            var vehicle = SimpleVehicle.New(seek);
            vehicle.AddBehaviour(seek);
            vehicle.MaxSpeed = 100f;
            vehicle.MaxForce = 500f;
            Assert.Single(vehicle.Behaviours);

            float startDistance = Vector2.Distance(vehicle.Position, target);
            for (int i = 0; i < 20; i++)
            {
                vehicle.Update(0.1f);
                // The 0.001 allowance absorbs float rounding when the speed is clamped to
                // MaxSpeed.
                Assert.True(vehicle.Speed <= vehicle.MaxSpeed + 0.001f);
            }

            // Twenty steps of 0.1 s at 100 units per second cover at most 200 units, so closing
            // 150 of them requires the vehicle to be near top speed and heading towards the target
            // for most of the run.
            Assert.True(Vector2.Distance(vehicle.Position, target) < startDistance - 150f);
            Vector2 toTarget = Vector2.Normalize(target - vehicle.Position);
            // A dot product above 0.9 between two unit vectors puts the heading within about 26
            // degrees of the direction to the target.
            Assert.True(Vector2.Dot(vehicle.Forward, toTarget) > 0.9f);
        }

        [Fact]
        public void VehicleHeadingOutTurnsBackInsideCircle()
        {
            var vehicle = SimpleVehicle.New(new StayInsideCircleBehaviour { CircleCenter = Vector2.Zero, Radius = 50f });
            vehicle.MaxSpeed = 10f;
            vehicle.MaxForce = 100f;
            vehicle.Speed = 10f;

            float farthest = 0f;
            // 400 steps of 0.05 s give 20 s of travel, up to 200 units at speed 10, which is far
            // more than the 50 radius. The test therefore needs the vehicle to leave the circle
            // and be turned back within 10 units of its edge.
            for (int i = 0; i < 400; i++)
            {
                vehicle.Update(0.05f);
                farthest = System.Math.Max(farthest, vehicle.Position.Length());
            }

            Assert.True(farthest > 50f);
            Assert.True(farthest < 60f);
            Assert.True(vehicle.Position.Length() < 60f);
        }

        [Fact]
        public void NeighboursPushingEquallyFromBothSidesGiveNoSeparation()
        {
            var self = SimpleVehicle.New();
            self.Forward = Vector2.UnitX;
            var above = SimpleVehicle.New();
            above.Position = new Vector2(0f, 2f);
            var below = SimpleVehicle.New();
            below.Position = new Vector2(0f, -2f);

            // The two neighbours sit 2 units either side of self, so their pushes must cancel
            // exactly for the exact Vector2.Zero comparison to pass. Self is also in the list and
            // must add nothing.
            Assert.Equal(Vector2.Zero, self.SteerForSeparation(10f, -0.5f, new List<IVehicle> { self, above, below }));
        }

        private class Steered : Entity<Steered> { }

        [Fact]
        public void AReleasedComponentTakenAgainIsNotReleasedAgain()
        {
            var entity = new Steered();
            var vehicle = SimpleVehicle.New();
            var first = new SteeringManager();
            var released = first.CreateAndRegisterComponent(entity, vehicle);
            // Synchronize is what applies the release, and the second manager can only take the
            // component back from the shared pool once that has run.
            first.ReleaseComponent(released);
            first.Synchronize();

            // a second game's manager takes components from the shared pool until it has the released one again
            var second = new SteeringManager();
            while (second.CreateAndRegisterComponent(entity, vehicle) != released) { }
            second.Synchronize();

            // Once the second manager holds the released component, the pool must not hand the
            // same instance out again.
            Assert.NotSame(released, second.CreateComponent(entity, vehicle));
            first.Shutdown();
            second.Shutdown();
        }

        [Fact]
        public void ProximityDatabaseFindsOnlyNeighboursWithinRadius()
        {
            var database = new LocalityQueryProximityDatabase<IVehicle>(new Vector2(2000f, 2000f), new Vector2(3800f, 3800f), new Vector2(100f, 100f));
            var self = new ProximityVehicle { Position = new Vector2(2000f, 2000f) };
            var near = new ProximityVehicle { Position = new Vector2(2060f, 1950f) };
            var far = new ProximityVehicle { Position = new Vector2(2300f, 2000f) };
            var outside = new ProximityVehicle { Position = new Vector2(3950f, 2000f) };
            foreach (var vehicle in new[] { self, near, far, outside })
                vehicle.Init(database);

            var found = new List<IVehicle>();
            // The querying vehicle is at distance 0 from the point, so it appears in its own
            // results. Near is about 78 units away, inside the radius, and far is 300 units away,
            // outside it.
            self.ProximityToken.FindNeighbors(self.Position, 100f, ref found);
            Assert.Equal(new HashSet<IVehicle> { self, near }, new HashSet<IVehicle>(found));

            found.Clear();
            // The point is passed explicitly, so the search is centred at 3880 rather than at
            // far's own position, and outside lies 70 units from it.
            far.ProximityToken.FindNeighbors(new Vector2(3880f, 2000f), 100f, ref found);
            Assert.Equal(new List<IVehicle> { outside }, found);

            near.Position = new Vector2(2310f, 2010f);
            // The token has to be told about the move. After it, near is about 14 units from far.
            near.ProximityToken.UpdateForNewPosition(near.Position);
            found.Clear();
            far.ProximityToken.FindNeighbors(far.Position, 100f, ref found);
            Assert.Equal(new HashSet<IVehicle> { far, near }, new HashSet<IVehicle>(found));

            Assert.Equal(4, database.Count);
            far.ReleaseToken();
            Assert.Equal(3, database.Count);
        }
    }
}
