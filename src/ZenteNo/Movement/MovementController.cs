/*
 * Chooses the movement strategy named by ApplicationData.Movement, builds it through
 * MovementTypeInfo and reflection, and forwards Update to it each frame. When the data changes, it
 * disables every input component, removes the old strategy and initializes the new one, which
 * turns on only what it needs. Pointer events from the joystick are passed on to subscribers.
 */
using ZenteNo.Core;
using ZenteNo.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ZenteNo.Movement
{
    [AddComponentMenu("Navigation/Movement Controller")]
    [DisallowMultipleComponent]
    public class MovementController : MonoBehaviour
    {
        [SerializeField] private MovementType _movementType;

        public NavMeshAgent NavMeshAgent;
        public CharacterController CharacterController;
        public float Speed;

        public Camera PlayerCamera;

        public Joystick MovementJoystick;

        private IMovement _movement;

        private ApplicationData _applicationData;

        private bool _started;

        #region EVENTS

        public event UnityAction PointerDownTrigger;
        public event UnityAction PointerUpTrigger;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The setter only writes to ApplicationData. _movementType is updated inside
        /// MovementTypeChanged, which reads the value back.
        /// </summary>
        public MovementType MovementControllerType
        {
            get { return _movementType; }
            set
            {
                if (value == _movementType)
                    return;

                ApplicationData.Instance.Movement = value;

                MovementTypeChanged();
            }
        }

        #endregion

        private void Start()
        {
            _applicationData = ApplicationData.Instance;
            _applicationData.DataChanged += MovementTypeChanged;

            MovementTypeChanged();
        }

        /// <summary>
        /// Zmiana stylu poruszania.
        /// </summary>
        private void MovementTypeChanged()
        {
            // DataChanged can fire for any data change, so this check stops a rebuild when the
            // movement type is the same. _started forces the first call from Start to build a
            // strategy even when the types already match.
            if (_applicationData.Movement == _movementType && _started)
                return;

            _movementType = _applicationData.Movement;
            _started = true;

            // Shared components are turned off before the old strategy is removed. A strategy with
            // an empty Remove, like the joystick one, relies on this.
            DisableAll();

            if (_movement != null)
                _movement.Remove();

            var classType = MovementTypeInfo.GetClass(_movementType);

            // The class must have a public parameterless constructor.
            _movement = (IMovement)System.Activator.CreateInstance(classType);
            _movement.Initialize(this);
        }

        private void DisableAll()
        {
            CharacterController.enabled = false;
            NavMeshAgent.enabled = false;
            MovementJoystick.gameObject.SetActive(false);
        }

        private void Update()
        {
            // Start has already assigned _movement before Unity's first Update.
            _movement.Update();
        }

        /// <summary>
        /// Zdarzenie wywoływane po naciśnięciu joysticka.
        /// </summary>
        public void OnPointerDown()
        {
            if (PointerDownTrigger != null)
                PointerDownTrigger();
        }

        /// <summary>
        /// Zdarzenie wywoływane po puszczeniu joysticka.
        /// </summary>
        public void OnPointerUp()
        {
            if (PointerUpTrigger != null)
                PointerUpTrigger();
        }

        private void OnDestroy()
        {
            _applicationData.DataChanged -= MovementTypeChanged;
            _movement.Remove();
        }
    }
}
