/*
 * Starts the location sensor, then polls each frame until a reading is not null. With that reading
 * it sets GpsPositionManager.InLocation once, to whether the user lies within Range of Position;
 * later readings are ignored.
 */
using System;
using ZenteNo.Core;
using ZenteNo.Gps;
using UnityEngine;

namespace ZenteNo.UI
{
    public class LoactionRange : MonoBehaviour
    {
        public GpsPosition Position = new GpsPosition();
        public float Range;

        private bool _positionChecked;
        private SensorsManager _sensors;

        /// <summary>
        /// See base Unity documentation.
        /// </summary>
        private void Start()
        {
            _sensors = SensorsManager.Instance;
            _sensors.StartLocation();

            CheckPosition();
        }

        /// <summary>
        /// Check user position
        /// </summary>
        private void CheckPosition()
        {
            GpsPosition userPosition = new GpsPosition(_sensors.GetLocationData());

            if (userPosition.IsNull())
                return;

            // Set only after a usable reading, so Update keeps polling until then and stops
            // afterwards.
            _positionChecked = true;

            GpsPositionManager.InLocation = GpsPositionManager.IsInRange(Position, userPosition, Range);
        }

        /// <summary>
        /// See base Unity documentation.
        /// </summary>
        private void Update()
        {
            if (_positionChecked)
                return;

            CheckPosition();
        }

        /// <summary>
        /// See base Unity documentation.
        /// </summary>
        private void OnDestroy()
        {
            // Pairs with StartLocation in Start.
            _sensors.StopLocation();
        }
    }
}
