/*
 * Moves an object along a smooth Catmull-Rom curve through a list of control points, sampling the
 * whole curve once at construction. Each segment uses four consecutive points and runs between the
 * middle two, so the first and last points only shape the ends. Move then steps through the
 * samples, summing their stored distances until the requested speed is covered, and reports the
 * point reached and its heading.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelraFen.Paths
{
    public class CatmullRomPath : IPath
    {
        private readonly Vector2[] _points;

        private float _positionOnCurrentSegment = 0f;

        private PathSegment _currentSegment;

        private List<Vector2> _precomputedPoints = new List<Vector2>();

        private List<float> _precomputedDistances = new List<float>();

        private int _currentSegmentIndex;

        private int _currentPointIndex;

        public CatmullRomPath(params Vector2[] points)
        {
            // Four points give exactly one segment, and each extra point adds one more.
            if (points.Length < 4)
            {
                throw new System.InvalidOperationException("Can't have a catmull rom path with less than 4 points.");
            }

            _points = points;

            _positionOnCurrentSegment = 0f;

            _currentSegment = GetNextSegment();

            PrecomputeCurve();
        }

        private void PrecomputeCurve()
        {
            // The four-point window slides by one, so n points give n - 3 segments; for example, 6
            // points give 3.
            int numSegments = _points.Length - 3;
            for (int i = 0; i < numSegments; i++)
            {
                _currentSegment = GetNextSegment();
                // Takes about fifty samples per segment, at steps of 0.02 along the curve
                // parameter.
                for (float pos = 0f; pos < 1f; pos += .02f)
                {
                    var thisPoint = Vector2.CatmullRom(_currentSegment.P0, _currentSegment.P1, _currentSegment.P2, _currentSegment.P3, pos);
                    var nextPoint = Vector2.CatmullRom(_currentSegment.P0, _currentSegment.P1, _currentSegment.P2, _currentSegment.P3, pos + .01f);
                    
                    _precomputedPoints.Add(thisPoint);
                    _precomputedPoints.Add(nextPoint);
                    // Each point has the chord to the point after it, the distance credited for one
                    // step in Move.
                    _precomputedDistances.Add(Vector2.Distance(thisPoint, nextPoint));
                    _precomputedDistances.Add(Vector2.Distance(nextPoint, Vector2.CatmullRom(_currentSegment.P0, _currentSegment.P1, _currentSegment.P2, _currentSegment.P3, pos + .02f)));
                }

                _currentSegmentIndex++;
            }

            // The curve's end point, which the last step reaches.
            _precomputedPoints.Add(_currentSegment.P2);
        }

        public MotionData Move(float speed)
        {
            // Once the samples are used up, the last point is returned with the rotation left at
            // zero.
            if (_currentPointIndex == _precomputedDistances.Count)
            {
                return new MotionData
                {
                    X = _precomputedPoints[_precomputedPoints.Count - 1].X,
                    Y = _precomputedPoints[_precomputedPoints.Count - 1].Y
                };
            }
            
            var motionData = new MotionData();
            
            var distanceTravelled = 0f;
            
            // Steps whole samples until at least speed is covered, so the advance can overshoot:
            // with chords of about 2 and a speed of 5 it takes three steps and covers 6.
            while (distanceTravelled < speed)
            {
                if (_currentPointIndex > _precomputedDistances.Count - 1) break;
                
                var segmentDistance = _precomputedDistances[_currentPointIndex];
                distanceTravelled += segmentDistance;
                _currentPointIndex++;
            }
            
            // A first step too short to move stays at the first point with the rotation left at zero.
            if (_currentPointIndex == 0)
            {
                return new MotionData { X = _precomputedPoints[0].X, Y = _precomputedPoints[0].Y };
            }

            var heading = _precomputedPoints[_currentPointIndex] - _precomputedPoints[_currentPointIndex - 1];
            heading.Normalize();
            
            //Get the angle
            motionData.Rotation = (float)Math.Atan2(heading.Y, heading.X);
            // Atan2 gives -π to π, and negative angles are shifted into 0 to 2π; a heading of (0,
            // -1) gives -π/2, which becomes 3π/2.
            if (motionData.Rotation < 0) motionData.Rotation += MathHelper.TwoPi;

            motionData.X = _precomputedPoints[_currentPointIndex].X;
            motionData.Y = _precomputedPoints[_currentPointIndex].Y;

            return motionData;
        }

        private PathSegment GetNextSegment()
        {
            return new PathSegment
                       {
                           P0 = _points[_currentSegmentIndex], 
                           P1 = _points[_currentSegmentIndex + 1],
                           P2 = _points[_currentSegmentIndex + 2],
                           P3 = _points[_currentSegmentIndex + 3]
                       };
        }
    }
}
