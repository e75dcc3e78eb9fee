/*
 * Steering math for a vehicle. Each Steer method reads the inherited Position, Velocity, Forward,
 * Side, Speed and Radius and returns a force vector, leaving its application to the caller. Seek
 * and Flee are the base that path following, pursuit and evasion reduce to, once each has chosen a
 * target point. The three flocking rules share IsInBoidNeighborhood to pick neighbours. Neighbour
 * avoidance chains PredictNearestApproachTime and ComputeNearestApproachPositions; the second
 * leaves predicted positions in private fields, which the caller reads right after the call.
 */
using System;
using System.Collections.Generic;
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    /// <summary>
    /// Conceptually, the vehicle is extended with a set of "steering methods" that implement
    /// a basic vocabulary for general purpose steering.  These methods all return new instances of
    /// Vector2, representing the incremental steering force which should be applied to the agent's velocity.
    /// There are behaviors and parameters for expressing desired locomotion through an agent's environment
    /// and amongst neighbors.
    /// </summary>
    public abstract class SteerLibrary : AbstractVehicle
    {
        /// <summary>
        /// Written by every ComputeNearestApproachPositions call, so they only ever hold the values
        /// from the last pair checked.
        /// </summary>
        private Vector2 _hisPositionAtNearestApproach;
        private Vector2 _ourPositionAtNearestApproach;
        public bool GaudyPursuitAnnotation;
        public float WanderSide;
        public float WanderUp;

        public SteerLibrary()
        {
            Reset();
        }

        /// <summary>
        /// Zeros the wander values and turns the pursuit annotation flag off. The constructor calls
        /// it, so an override runs before the body of a derived constructor.
        /// </summary>
        public virtual void Reset()
        {
            WanderSide = 0f;
            WanderUp = 0f;
            GaudyPursuitAnnotation = false;
        }

        public Vector2 SteerForWander(float dt)
        {
            throw new NotImplementedException("Uh oh!");
        }

        public Vector2 SteerForSeek(Vector2 target)
        {
            // The desired velocity is the raw offset, not scaled to MaxSpeed, so the force grows
            // with distance. Example: at (0, 0) with Velocity (2, 0) and target (10, 0), the
            // result is (8, 0).
            Vector2 desiredVelocity = target - Position;
            return desiredVelocity - Velocity;
        }

        public Vector2 SteerForFlee(Vector2 target)
        {
            // The desired velocity points from the target to us, with length equal to the
            // distance. The push is therefore weaker near the target than far from it.
            Vector2 desiredVelocity = Position - target;
            return desiredVelocity - Velocity;
        }

        public Vector2 xxxSteerForFlee(Vector2 target)
        {
            Vector2 desiredVelocity = Position - target;
            // Same as SteerForFlee, except that the desired velocity first goes through
            // Vector2Helpers.TruncateLength with MaxSpeed.
            Vector2 truncatedVelocity = Vector2Helpers.TruncateLength(desiredVelocity, MaxSpeed);
            return truncatedVelocity - Velocity;
        }

        public Vector2 xxxSteerForSeek(Vector2 target)
        {
            Vector2 desiredVelocity = target - Position;
            // Same as SteerForSeek, except that the desired velocity first goes through
            // Vector2Helpers.TruncateLength with MaxSpeed.
            Vector2 truncatedVelocity = Vector2Helpers.TruncateLength(desiredVelocity, MaxSpeed);
            return truncatedVelocity - Velocity;
        }

        /// <summary>
        /// Example: direction 1, predictionTime 2 and Speed 5 give an offset of 10, so a vehicle
        /// that needs steering seeks the path point 10 units past its current path distance.
        /// Direction -1 walks the path backwards. Steering is skipped only when the predicted
        /// position is inside the tube and path distance is moving the chosen way.
        /// </summary>
        public Vector2 SteerToFollowPath(int direction, float predictionTime, Pathway path)
        {
            // our goal will be offset from our path distance by this amount
            float pathDistanceOffset = direction * predictionTime * Speed;

            // predict our future position
            Vector2 futurePosition = PredictFuturePosition(predictionTime);

            // measure distance along path of our current and predicted positions
            float nowPathDistance = path.MapPointToPathDistance(Position);
            // Both positions are mapped so that rightway can tell whether path distance is growing
            // or shrinking. With a zero offset the else branch applies, and it needs path distance
            // to shrink.
            float futurePathDistance = path.MapPointToPathDistance(futurePosition);

            // are we facing in the correction direction?
            bool rightway = pathDistanceOffset > 0 ? nowPathDistance < futurePathDistance : nowPathDistance > futurePathDistance;

            // find the point on the path nearest the predicted future position
            float outside;
            Vector2 tangent;
            path.MapPointToPath(futurePosition, out tangent, out outside);

            if (outside < 0)
            {
                // no steering is required if (a) our future position is inside
                // the path tube and (b) we are facing in the correct direction
                if (rightway) return Vector2.Zero;
            }

            // otherwise we need to steer towards a target point obtained by
            // adding pathDistanceOffset to our current path position
            float targetPathDistance = nowPathDistance + pathDistanceOffset;
            // The target path distance can lie past either end of the path; MapPathDistanceToPoint
            // decides which point that gives.
            Vector2 target = path.MapPathDistanceToPoint(targetPathDistance);
            return SteerForSeek(target);
        }

        public Vector2 SteerToStayOnPath(float predictionTime, Pathway path)
        {
            // predict our future position
            Vector2 futurePosition = PredictFuturePosition(predictionTime);

            // find the point on the path nearest the predicted future position
            Vector2 tangent;
            float outside;
            // Unlike SteerToFollowPath, this ignores direction. It seeks the path point nearest
            // the predicted position only once that position leaves the tube, so a vehicle inside
            // the tube drifts freely.
            Vector2 nearest = path.MapPointToPath(futurePosition, out tangent, out outside);

            if (outside < 0)
            {
                // no steering is required if our future position is inside the path tube.
                return Vector2.Zero;
            }
            return SteerForSeek(nearest);
        }

        /// <summary>
        /// Returns a force along Side. Separation from overlapping neighbours wins outright.
        /// Otherwise the earliest predicted near miss sooner than minTimeToCollision decides
        /// between left and right, and zero comes back when there is none.
        /// </summary>
        public Vector2 SteerToAvoidNeighbors<TVehicle>(float minTimeToCollision, List<TVehicle> others) where TVehicle : IVehicle
        {
            // first priority is to prevent immediate interpenetration
            Vector2 separation = SteerToAvoidCloseNeighbors(0, others);
            // Passing 0 as the minimum separation means only vehicles whose radii already overlap
            // trigger this early return.
            if (separation != Vector2.Zero)
                return separation;

            // otherwise, go after the first threatened collision, if any
            float steer = 0; // 0 is towards forward (default) 1 is towards side;
            IVehicle threat = null;
            // minTime starts at the limit and drops to each accepted time, so the loop ends
            // holding the earliest threat.
            float minTime = minTimeToCollision;
            Vector2 otherPosition = Vector2.Zero, ourPosition = Vector2.Zero;

            foreach (TVehicle vehicle in others)
            {
                IVehicle other = (IVehicle)vehicle;
                // The comparison is by reference, so the vehicle skips itself when it is in the
                // list.
                if (other != this)
                {
                    // avoid when future positions are this close (or less)
                    float collisionConeSlope = Radius * 2f;

                    // predicted time until nearest approach of "this" and "other"
                    float time = PredictNearestApproachTime(other);

                    // Filter unecessary checks
                    if (time < 0)
                        continue; // time is less than zero, there is no future collision.
                    if (time >= minTime)
                        continue; // time is greater than the current minimum.

                    // Filter nearly impossible checks
                    if (ComputeNearestApproachPositions(other, time) >= collisionConeSlope)
                        continue; // the distance is greater than the threshold.

                    // We have found a vehicle that will be the first to interrupt our path.
                    minTime = time;
                    threat = other;
                    // Read straight after the ComputeNearestApproachPositions call that filled it,
                    // before a later iteration can overwrite it.
                    otherPosition = _hisPositionAtNearestApproach;

                }
            }

            // 0.707 is about cos 45°, so the branches split the angle between the two headings
            // into under 45° (parallel), over 135° (anti-parallel) and the rest. Example: our
            // Forward (1, 0) against a threat Forward (-1, 0) gives aheadness -1, the head-on
            // case. That case uses the threat's predicted position, while the parallel case uses
            // its current one.
            if (threat != null)
            {
                // Dot our normative forward vector with the normative forward vector of the threat
                // to determine whether our paths are in the head-to-head or overtaking variety.
                float aheadness = Vector2.Dot(Forward, threat.Forward);

                // Anti-parallel: we are heading towards each other.
                if (aheadness < -0.707f)
                {
                    // Is the threat to the left or right?
                    Vector2 offset = otherPosition - Position;
                    float sideDot = Vector2.Dot(offset, Side);
                    // A positive sideDot puts the threat on the Side half of our frame. Steer then
                    // becomes -1, turning toward the opposite half, and the reverse holds for a
                    // non-positive sideDot.
                    steer = (sideDot > 0) ? -1f : 1f;
                }
                // Parallel: we are heading the same way.
                else if (aheadness > 0.707f)
                {
                    Vector2 offset = threat.Position - Position;
                    float sideDot = Vector2.Dot(offset, Side);
                    steer = (sideDot > 0) ? -1f : 1f;
                }
                else
                {
                    // In the crossing case, only a threat no faster than us causes steering, with
                    // the side chosen by where its velocity points. A faster threat leaves steer
                    // at 0.
                    if (threat.Speed <= Speed)
                    {
                        // Dot the threat vector with our normative side vector
                        // to determine if the threat is on the left or right side.
                        float sideDot = Vector2.Dot(Side, threat.Velocity);
                        steer = (sideDot > 0) ? -1f : 1f;
                    }
                }
            }
            // If steer is still 0, this is the zero vector.
            return Side * steer;
        }

        /// <summary>
        /// Predicts the time until the nearest approach of us and the other vehicle,
        /// by projecting our relative position onto the direction of the relative velocity
        /// and dividing by the relative speed.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public float PredictNearestApproachTime(IVehicle other)
        {
            // Vector between our two velocities
            Vector2 vel1 = Velocity;
            Vector2 vel2 = other.Velocity;

            Vector2 relVel = vel2 - vel1;
            float relVelMag = relVel.Length();

            // Equal velocities keep the gap fixed, so 0 is returned, and the caller then tests the
            // current positions.
            if (relVelMag == 0)
                return 0;

            Vector2 relVelNorm = relVel / relVelMag;

            Vector2 relPos = Position - other.Position;

            float dp = Vector2.Dot(relVelNorm, relPos);

            // Example: we are at (0, 0) moving (1, 0) and the other is at (10, 0) moving (-1, 0).
            // That gives relVel (-2, 0), relVelMag 2, relVelNorm (-1, 0), relPos (-10, 0), dp 10
            // and time 5, when both reach (5, 0). Vehicles moving apart give a negative time.
            return dp / relVelMag;
        }

        /// <summary>
        /// Predicts both vehicles' positions after the given time, stores them
        /// and returns the distance between them.
        /// </summary>
        /// <param name="other"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public float ComputeNearestApproachPositions(IVehicle other, float time)
        {
            // Motion is taken as Forward * Speed rather than Velocity, along straight lines from
            // the current positions.
            Vector2 res1 = (Forward * Speed) * time;
            Vector2 res2 = (other.Forward * other.Speed) * time;

            Vector2 initialPos1 = Position + res1;
            Vector2 initialPos2 = other.Position + res2;

            _ourPositionAtNearestApproach = initialPos1;
            _hisPositionAtNearestApproach = initialPos2;

            return Vector2.Distance(initialPos1, initialPos2);
        }

        /// <summary>
        /// Returns on the first neighbour closer than minSeparationDistance plus both radii, so
        /// list order decides which one is answered. Example: radii 1 and 2 with
        /// minSeparationDistance 0.5 react when the centres are under 3.5 apart.
        /// </summary>
        public Vector2 SteerToAvoidCloseNeighbors<TVehicle>(float minSeparationDistance, List<TVehicle> others) where TVehicle : IVehicle
        {
            foreach (TVehicle vehicle in others)
            {
                IVehicle CurrentVehicle = (IVehicle)vehicle;
                if (CurrentVehicle != this)
                {
                    // sum of radii and testing minSeparation value.
                    float totalRadii = Radius + CurrentVehicle.Radius;
                    float minCenterToCenter = minSeparationDistance + totalRadii;

                    // displacement between the two vehicles.
                    Vector2 offset = CurrentVehicle.Position - Position;
                    
                    // total magnitude between the displacement.
                    float currentDistance = offset.Length();
                    
                    if (currentDistance < minCenterToCenter)
                    {
                        // -offset points from the neighbour to us. It goes with Forward into
                        // Vector2Helpers.PerpendicularComponent to form the push.
                        return Vector2Helpers.PerpendicularComponent(-offset, Forward);
                    }
                } // if CurrentVehicle !this
            } // for CurrentVehicle in Neighbours

            // These two vehicles aren't colliding.
            return Vector2.Zero;
        }

        /// <summary>
        /// Squared distances are compared, so a square root is taken only for candidates between
        /// the two radii. A distance exactly equal to either bound falls through to the angle test.
        /// </summary>
        public bool IsInBoidNeighborhood(IVehicle other, float minDistance, float maxDistance, float cosMaxAngle)
        {
            if (other == this)
                return false;

            Vector2 offset = other.Position - Position;
            float currentDistSquared = offset.LengthSquared();

            // definitely in the neighborhood if inside minDistance sphere.
            if (currentDistSquared < (minDistance * minDistance))
                return true;

            // definitly not in the neighborhood if outside maxDistance sphere.
            if (currentDistSquared > (maxDistance * maxDistance))
                return false;

            // otherwise, test angular offset from forward axis.
            Vector2 unitOffset = offset / (float)Math.Sqrt(currentDistSquared);
                
            // we know we're an in the sector of vision only because the two
            // vehicles are velocity-aware, and forward is being used as the velocity.
            float dp = Vector2.Dot(Forward, unitOffset);
            // Example: cosMaxAngle -0.707 accepts neighbours within about 135° of Forward on
            // either side, while 0 accepts only the front half.
            return (dp > cosMaxAngle);
        }

        /// <summary>
        /// Take the vehicles in our flock that are inside our neighborhood.
        /// For each of them, sum the offset to it divided by the negated squared distance,
        /// so closer neighbours push us away harder.
        /// 
        /// if at least one vehicle is in our range
        ///     average the sum over the counted vehicles and normalize it.
        /// 
        /// return the steering vector
        /// </summary>
        /// <param name="maxDistance"></param>
        /// <param name="cosMaxAngle"></param>
        /// <param name="flock"></param>
        public Vector2 SteerForSeparation(float maxDistance, float cosMaxAngle, List<IVehicle> flock)
        {
            Vector2 steering = Vector2.Zero;
            int neighbours = 0;
            for (int i = 0; i < flock.Count; i++)
            {
                IVehicle other = flock[i];
                // Radius * 3 as minDistance counts any member within three of our radii regardless
                // of angle. The entry equal to this vehicle is always rejected.
                if (IsInBoidNeighborhood(other, Radius * 3, maxDistance, cosMaxAngle))
                {
                    Vector2 offset = other.Position - Position;
                    float distanceSq = Vector2.Dot(offset, offset);
                    // A neighbour at exactly our position is skipped, because dividing by a zero
                    // distance gives no direction.
                    if (distanceSq > 0)
                    {
                        // offset / -distanceSq is a vector away from the neighbour with length 1 /
                        // distance. Example: a neighbour at offset (2, 0) adds (-0.5, 0).
                        steering += (offset / -distanceSq);
                        neighbours++;
                    }
                }
            }
            if (neighbours > 0)
            {
                // Dividing by the count keeps the direction, and Normalize then makes the result
                // unit length; pushes that cancel out leave it zero.
                steering /= (float)neighbours;
                if (steering != Vector2.Zero)
                    steering.Normalize();
            }
            return steering;
        }

        /// <summary>
        /// Take a vehicles in our flockmates, calculate their neighbourhood.
        /// Increment a counter for each vehicle.
        /// Sum an alignment vector the normative vectors for each vehicle.
        /// 
        /// if any neighbours exist,
        ///     average the sum, subtract our forward vector and normalize the result
        /// 
        /// return the normalized summary vector.
        /// 
        /// The net effect is that Boids tend to align with one another 
        /// but not gravitate towards one another.
        /// 
        /// </summary>
        /// <param name="maxDistance"></param>
        /// <param name="cosMaxAngle"></param>
        /// <param name="flock"></param>
        public Vector2 SteerForAlignment(float maxDistance, float cosMaxAngle, List<IVehicle> flock)
        {
            // Working variables
            Vector2 steering = Vector2.Zero;
            // Example: two neighbours with Forward (0, 1) against our Forward (1, 0) average to
            // (0, 1). Subtracting ours gives (-1, 1), normalized to about (-0.707, 0.707). When
            // our heading already equals the average, the zero difference is returned without
            // normalizing.
            int neighbours = 0;

            // At current index, 
            for (int i = 0; i < flock.Count; i++)
            {
                IVehicle other = flock[i];

                // Testing a Right Circular Cone in Loop by finding out number of neighbours.
                if (IsInBoidNeighborhood(other, Radius * 3, maxDistance, cosMaxAngle))
                {
                    // Sum this vector to the steering vector.
                    steering += other.Forward;

                    neighbours++;
                }
            }

            // If any test returned true - we are not alone, so normalize our steering vector.
            // The net effect of this is to prime the steering vector for direction only.
            if (neighbours > 0)
            {
                // How far from average are we?
                steering = (steering / (float)neighbours) - Forward;

                // Use direction only, scrape magnitude value.
                if (steering != Vector2.Zero)
                    steering.Normalize();
            }

            // return the direction of steering relative to average for down the chain.
            return steering;
        }

        public Vector2 SteerForCohesion(float maxDistance, float cosMaxAngle, List<IVehicle> flock)
        {
            Vector2 steering = Vector2.Zero;
            int neighbours = 0;
            for (int i = 0; i < flock.Count; i++)
            {
                IVehicle other = flock[i];
                if (IsInBoidNeighborhood(other, Radius * 3, maxDistance, cosMaxAngle))
                {
                    steering += other.Position;
                    neighbours++;
                }
            }
            if (neighbours > 0)
            {
                // The average neighbour position minus ours is the offset to the group centre.
                // Example: neighbours at (0, 4) and (4, 4) seen from (2, 0) give (2, 4) - (2, 0) =
                // (0, 4), normalized to (0, 1). With no neighbours the zero vector is returned.
                steering = (steering / (float)neighbours) - Position;
                if (steering != Vector2.Zero)
                {
                    steering.Normalize();
                }
            }
            return steering;
        }

        public Vector2 SteerForPursuit(IVehicle quarry)
        {
            // float.MaxValue means the prediction time is never clipped.
            return SteerForPursuit(quarry, float.MaxValue);
        }

        // Guess the quarry's future position and seek towards it.
        public Vector2 SteerForPursuit(IVehicle quarry, float maxPredictionTime)
        {
            // offset from this to quarry, that distance, unit vector toward quarry
            Vector2 offset = quarry.Position - Position;
            float distance = offset.Length();
            Vector2 unitOffset = offset / distance;

            // how parallel are the paths of "this" and the quarry
            // (1 means parallel, 0 is pependicular, -1 is anti-parallel)
            float parallelness = Vector2.Dot(Forward, quarry.Forward);
            float angle = Vector2.Dot(Forward, unitOffset);

            // time it would take us to cover the distance at our speed
            float time = distance / Speed;

            // determine which quandrant of the forward-parallel relationsip we are in
            int f = Utilities.IntervalComparison(angle, -0.707f, 0.707f);
            // The switches below read f and p as -1, 0 or +1, split at ±0.707, about cos 45°. f
            // covers the bearing to the quarry and p the difference in headings.
            int p = Utilities.IntervalComparison(parallelness, -0.707f, 0.707f);

            // If no case matched, timeFactor would stay 0 and the target would be the quarry's
            // current position.
            float timeFactor = 0; // to be filled in below
            switch (f)
            {                                       // determination made by:
                case +1:                            // ahead of the prey
                    switch (p)
                    {
                        case +1: timeFactor = 4; break;     // parallel and low lateral separation
                        case 0: timeFactor = 1.8f; break; // parallel and high lateral separation
                        case -1: timeFactor = 0.85f; break;  // anti-parallel
                    }
                    break;
                case 0:                             // side to side
                    switch (p)
                    {
                        case +1: timeFactor = 1; break;       // parallel
                        case 0: timeFactor = 0.8f; break;   // perpendicular
                        case -1: timeFactor = 4; break;       // anti-parallel
                    }
                    break;
                case -1:                            // behind the prey
                    switch (p)
                    {
                        case +1: timeFactor = 0.5f; break;         // parallel
                        case 0: timeFactor = 2; break;       // perpendicular
                        case -1: timeFactor = 2; break;    // anti-parallel
                    }
                    break;
            }

            // adjust our "time" estimate by an amount depending on where the prey is
            float et = time * timeFactor; // estimated time

            // estimated time was greater than the max prediction time? estimated time = max predict else estimated time
            float rt = (et > maxPredictionTime) ? maxPredictionTime : et; // revised time

            // estimate the position, given our estimated time
            Vector2 target = quarry.PredictFuturePosition(rt);
            // Example: distance 100 at Speed 10 gives time 10. Behind and parallel picks a factor
            // of 0.5, so et is 5. With maxPredictionTime 3, rt is 3, and the quarry's position 3
            // time units ahead is sought.
            return SteerForSeek(target);
        }

        public Vector2 SteerForEvasion(IVehicle menace, float maxPredictionTime)
        {
           // offest from this to the menace and the distance between both.
            Vector2 offset = menace.Position - Position;
            // The time is based on the menace's speed, not ours: how soon it could cover the gap.
            // Example: distance 50 and menace speed 10 give 5. With maxPredictionTime 2, we flee
            // from where it will be after 2.
            float distance = offset.Length();

            // find out how long it will take the menace to cover that distance at its speed.
            float time = distance / menace.Speed;

            // revise how long it will take.
            float revisedTime = time > maxPredictionTime ? maxPredictionTime : time;

            // predict a position that we will be in taking that much time to figure it out.
            Vector2 target = menace.PredictFuturePosition(revisedTime);

            // flee from that target position
            return SteerForFlee(target);
        }

        public Vector2 SteerForTargetSpeed(float targetSpeed)
        {
            float mf = MaxForce;
            float speedDistance = targetSpeed - Speed;
            // The speed gap is clamped to ±MaxForce and applied along Forward, so a target above
            // our speed pushes forward and one below it brakes. Example: target 10, Speed 4 and
            // MaxForce 3 give Forward * 3.
            return Forward * MathHelper.Clamp(speedDistance, -mf, mf);
        }

        public bool IsAhead(Vector2 target)
        {
            // cosThreshold is cos(90 - Utilities.M_PI_OVER_180 * 45)
            return IsAhead(target, 0.707f);
        }

        public bool IsAside(Vector2 target)
        {
            // cosThreshold is cos( Utilities.M_PI_OVER_180 * 45 )
            return IsAside(target, 0.707f);
        }

        public bool IsBehind(Vector2 target)
        {
            // cosThreshold is cos(90 + Utilities.M_PI_OVER_180 * 45)
            return IsBehind(target, -0.707f);
        }

        /// <summary>
        /// Normalizing the offset makes the dot product the cosine of the angle between Forward and
        /// the bearing to the target, which is then compared with cosThreshold.
        /// </summary>
        public bool IsAhead(Vector2 target, float cosThreshold)
        {
            Vector2 targetDirection = target - Position;
            targetDirection.Normalize();
            return Vector2.Dot(Forward, targetDirection) > cosThreshold;
        }

        public bool IsAside(Vector2 target, float cosThreshold) //Actually 2 sided (-Thres to Thres)
        {
            Vector2 targetDirection = target - Position;
            targetDirection.Normalize();
            float dp = Vector2.Dot(Forward, targetDirection);
            // Example with 0.707: a dot of 0 (target straight to the side) passes, while 0.9
            // (nearly ahead) and -0.9 (nearly behind) both fail.
            return (dp < cosThreshold) && (dp > -cosThreshold);
        }

        public bool IsBehind(Vector2 target, float cosThreshold)
        {
            Vector2 targetDirection = target - Position;
            targetDirection.Normalize();
            // With -0.707, this accepts bearings within about 45° of straight back.
            return Vector2.Dot(Forward, targetDirection) < cosThreshold;
        }
    }
}
