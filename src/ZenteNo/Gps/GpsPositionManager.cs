/*
 * Turns device GPS fixes into scene-space points relative to one anchor. SetScenePosition pairs an
 * anchor GPS coordinate with a scene point and a range. Each later SetGpsPosition call goes on
 * only while the location service is running and the fix has changed. The first non-zero fix must
 * lie within range of the anchor. Each accepted fix is split into north-south and east-west
 * haversine distances, added to the anchor point, and raised through PositionChenged. A failing
 * service, a long initialization or an out-of-range first fix resets movement and clears
 * positioning state.
 */
using System;
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.Gps
{
    public class GpsPositionManager
    {
        public delegate void PositionChanged(Vector3 newPosition);
        /// <summary>
        /// Earth radius in metres; it scales the haversine angle into metres.
        /// </summary>
        private const int EarthRadius = 6378100;
        private static GpsPositionManager _instance;
        private readonly GpsPosition _gpsPosition;
        /// <summary>
        /// Counts calls made while the location service is still initializing.
        /// </summary>
        private int _initGpsCount;
        private Vector3 _gpsPointPosition;
        private GpsPosition _sceneGpsPosition;
        private Vector3 _scenePointPosition;
        private float _sceneRange;
        /// <summary>
        /// Set once the first non-zero fix has been range-checked, so the range test runs only once
        /// per reset.
        /// </summary>
        private bool _sceneRangeChecked;

        public static bool InLocation;

        private GpsPositionManager()
        {
            _gpsPosition = new GpsPosition();
            _sceneGpsPosition = new GpsPosition();
            _scenePointPosition = Vector3.zero;
            _gpsPointPosition = Vector3.zero;
        }

        public static GpsPositionManager Instance
        {
            // Created lazily on first access and shared afterwards.
            get { return _instance ?? (_instance = new GpsPositionManager()); }
        }

        /// <summary>
        /// Raised with the computed scene point after each accepted fix.
        /// </summary>
        public event PositionChanged PositionChenged;

        /// <summary>
        /// Replacing the anchor also clears state, so the next fix is range-checked again against
        /// the new anchor.
        /// </summary>
        public void SetScenePosition(GpsPosition position, Vector3 pointPosition, float range)
        {
            _sceneGpsPosition = position;
            _scenePointPosition = pointPosition;
            _sceneRange = range;

            ResetPositioning();
        }

        public void ResetPositioning()
        {
            _initGpsCount = 0;
            _sceneRangeChecked = false;
            _gpsPosition.Clear();
            _gpsPointPosition = Vector3.zero;
        }

        /// <summary>
        /// The steps run in order: service status check, duplicate check, store the fix, one-time
        /// range check, compute, raise. After a reset the stored fix is 0,0, so any non-zero fix
        /// counts as new.
        /// </summary>
        public void SetGpsPosition(LocationInfo position)
        {
            if (CheckGpsStatus() || _gpsPosition.Equals(position))
            {
                return;
            }

            _gpsPosition.SetPosition(position);

            if (CheckSceneRange())
            {
                return;
            }

            CalculateNewPosition();
            PositionChangedRun();
        }

        private bool CheckGpsStatus()
        {
            switch (SensorsManager.Instance.GetLocationStatus())
            {
                case LocationServiceStatus.Initializing:
                    // Post-increment: the counter is 31 before the test on the 32nd initializing
                    // call, which triggers the reset; the reset sets it back to 0, so this repeats
                    // every 32 calls.
                    if (_initGpsCount++ > 30)
                    {
                        SetDefaultMovementType();
                    }
                    return true;

                case LocationServiceStatus.Running:
                    return false;

                default:
                    SetDefaultMovementType();
                    return true;
            }
        }

        private bool CheckSceneRange()
        {
            if (_sceneRangeChecked)
            {
                return false;
            }

            // A zero fix is treated as no fix yet. It returns true to skip the update without
            // marking the range as checked.
            if (_gpsPosition.IsNull())
            {
                return true;
            }

            _sceneRangeChecked = true;

            // Inside the range returns false so the caller goes on to compute the position.
            if (IsInRange(_sceneGpsPosition, _gpsPosition, _sceneRange))
            {
                return false;
            }
            SetDefaultMovementType();
            return true;
        }

        private void SetDefaultMovementType()
        {
            // Copies ApplicationManager's Movement value into ApplicationData, then clears
            // positioning state.
            ApplicationData.Instance.Movement = ApplicationManager.Instance.Movement;
            ResetPositioning();
        }

        private void PositionChangedRun()
        {
            if (PositionChenged != null)
            {
                PositionChenged(_gpsPointPosition);
            }
        }

        /// <summary>
        /// Scene x moves opposite to the signed north-south distance and z moves with the signed
        /// east-west distance. A fix 10 m north and 5 m east of the anchor gives x = anchor.x - 10
        /// and z = anchor.z + 5. y is kept from the anchor.
        /// </summary>
        private void CalculateNewPosition()
        {
            _gpsPointPosition.x = _scenePointPosition.x - CalculateHorizontalDistance();
            _gpsPointPosition.y = _scenePointPosition.y;
            _gpsPointPosition.z = _scenePointPosition.z + CalculateVerticalDistance();
        }

        private float CalculateHorizontalDistance()
        {
            // Takes the fix's latitude with the anchor's longitude, so the distance measures only
            // the latitude difference.
            var horizontalPosition = new GpsPosition(_gpsPosition.Latitude, _sceneGpsPosition.Longitude);

            return CalculateDistance(_sceneGpsPosition, horizontalPosition) * CheckLatitude();
        }

        private float CalculateVerticalDistance()
        {
            // Takes the anchor's latitude with the fix's longitude, so the distance measures only
            // the longitude difference.
            var verticalPosition = new GpsPosition(_sceneGpsPosition.Latitude, _gpsPosition.Longitude);

            return CalculateDistance(_sceneGpsPosition, verticalPosition) * CheckLongitude();
        }

        public static float CalculateDistance(GpsPosition referencePosition, LocationInfo actualPosition)
        {
            var position = new GpsPosition(actualPosition);
            return CalculateDistance(referencePosition, position);
        }

        /// <summary>
        /// Haversine distance in metres.
        /// </summary>
        public static float CalculateDistance(GpsPosition referencePosition, GpsPosition actualPosition)
        {
            var dLat1InRad = Mathf.Deg2Rad * referencePosition.Latitude;
            var dLat2InRad = Mathf.Deg2Rad * actualPosition.Latitude;
            var dLongInRad1 = Mathf.Deg2Rad * referencePosition.Longitude;
            var dLongInRad2 = Mathf.Deg2Rad * actualPosition.Longitude;

            var dLongitude = dLongInRad2 - dLongInRad1;
            var dLatitude = dLat2InRad - dLat1InRad;

            // a is the haversine term. A 0.001 degree latitude step is about 1.745e-5 rad, which
            // gives c of about the same and roughly 111 m.
            var a = Mathf.Pow(Mathf.Sin(dLatitude / 2), 2) + Mathf.Cos(dLat1InRad) * Mathf.Cos(dLat2InRad) * Mathf.Pow(Mathf.Sin(dLongitude / 2), 2);

            var c = 2 * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1 - a));

            return EarthRadius * c;
        }

        private short CheckLatitude()
        {
            // Equal latitudes give 1, but the distance is then 0, so the sign has no effect.
            return (short)(_gpsPosition.Latitude < _sceneGpsPosition.Latitude ? -1 : 1);
        }

        private short CheckLongitude()
        {
            return (short)(_gpsPosition.Longitude < _sceneGpsPosition.Longitude ? -1 : 1);
        }

        public static bool IsInRange(GpsPosition referencePosition, LocationInfo actualPosition, float radius)
        {
            var position = new GpsPosition(actualPosition);
            return IsInRange(referencePosition, position, radius);
        }

        public static bool IsInRange(GpsPosition referencePosition, GpsPosition actualPosition, float radius)
        {
            // Inclusive: a distance exactly equal to the radius counts as in range.
            return radius >= CalculateDistance(referencePosition, actualPosition);
        }
    }
}
