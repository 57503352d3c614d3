/*
 * Holds a latitude and longitude pair in degrees as floats, filled from a Unity LocationInfo or
 * from raw values, and compares pairs by exact value. Clear writes 0,0 and IsNull tests for that
 * same pair, so 0,0 serves as the "no position" marker and a real fix at exactly 0,0 reads as
 * empty.
 */
using UnityEngine;

namespace ZenteNo.Gps
{
    [System.Serializable]
    public class GpsPosition
    {
        public float Latitude;

        public float Longitude;

        #region Constructors

        /// <summary>
        /// Starts at 0,0 so IsNull is true until a position is set.
        /// </summary>
        public GpsPosition()
        {
            Clear();
        }

        public GpsPosition(LocationInfo locationInfo)
        {
            SetPosition(locationInfo);
        }

        public GpsPosition(float latitude, float longitude)
        {
            SetPosition(latitude, longitude);
        }

        #endregion

        #region Data methods

        public void SetPosition(LocationInfo locationInfo)
        {
            Latitude = locationInfo.latitude;
            Longitude = locationInfo.longitude;
        }

        public void SetPosition(float latitude, float longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        #endregion

        #region Comparing methods

        /// <summary>
        /// Matches only on exact float equality of both coordinates; no tolerance is applied.
        /// </summary>
        public override bool Equals(object obj)
        {
            var position = obj as GpsPosition;
            if (position == null)
            {
                return false;
            }

            return Latitude.Equals(position.Latitude) && Longitude.Equals(position.Longitude);
        }

        public bool Equals(GpsPosition position)
        {
            if (position == null)
            {
                return false;
            }

            return Latitude.Equals(position.Latitude) && Longitude.Equals(position.Longitude);
        }

        /// <summary>
        /// LocationInfo is a struct, so no null check is needed here.
        /// </summary>
        public bool Equals(LocationInfo position)
        {
            return Latitude.Equals(position.latitude) && Longitude.Equals(position.longitude);
        }

        /// <summary>
        /// Truncates the product of the coordinates to an int, e.g. 45.5 * 12.3 = 559.65 gives 559;
        /// equal positions therefore give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(Latitude * Longitude);
        }

        public override string ToString()
        {
            return "Latitude = " + Latitude + ", Longitude = " + Longitude;
        }

        #endregion

        /// <summary>
        /// True only when both coordinates are exactly zero, the state left by Clear.
        /// </summary>
        public bool IsNull()
        {
            return Latitude.Equals(0f) && Longitude.Equals(0f);
        }

        public void Clear()
        {
            Latitude = 0f;
            Longitude = 0f;
        }
    }
}
