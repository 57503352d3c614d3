using System;
using ZenteNo.Gps;
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.Movement
{
    /// <summary>
    /// Steers the NavMeshAgent toward positions derived from the device location. Update and Remove
    /// throw if Initialize has not run.
    /// </summary>
    public class GpsMovement : IMovement
    {
        private NavMeshAgent _navMeshAgent;
        private GpsPositionManager _gpsPositionManager;
        private SensorsManager _sensors;

        private bool _initialize;

        public GpsMovement()
        {
        }

        /// <summary>
        /// Pierwsza metoda wywołana przez klasę MovementController.
        /// </summary>
        /// <param name="movementController">Klasa MovementController</param>
        public void Initialize(MovementController movementController)
        {
            _navMeshAgent = movementController.NavMeshAgent;
            // Re-enabled here because MovementController disables the agent before switching
            // modes.
            _navMeshAgent.enabled = true;

            _sensors = SensorsManager.Instance;
            _sensors.StartLocation();

            _gpsPositionManager = GpsPositionManager.Instance;
            _gpsPositionManager.PositionChenged += PositionChanged;

            _initialize = true;
        }

        /// <summary>
        /// Metoda wykonywana w klasie MovementController w metodzie Update. 
        /// </summary>
        public void Update()
        {
            CheckInitialize();

            // Each frame passes the latest sensor reading to the manager, which raises
            // PositionChenged with the scene position.
            _gpsPositionManager.SetGpsPosition(_sensors.GetLocationData());
        }

        /// <summary>
        /// Wywoływane przy zmianie sposobu poruszania, gdy zostanie załadowana inna klasa.
        /// </summary>
        public void Remove()
        {
            CheckInitialize();

            _sensors.StopLocation();
            // Unsubscribing is required; otherwise a replaced instance keeps steering the agent.
            _gpsPositionManager.PositionChenged -= PositionChanged;
            _gpsPositionManager.ResetPositioning();
        }

        /// <summary>
        /// Zdarzenie wywoływane po przemieszczeniu.
        /// </summary>
        /// <param name="position">Nowa pozycja na scenie</param>
        private void PositionChanged(Vector3 position)
        {
            _navMeshAgent.destination = position;
        }

        private void CheckInitialize()
        {
            if (_initialize == false)
                throw new Exception("This class must be initialized first. Use Initialize(MovementController) method.");
        }
    }
}
