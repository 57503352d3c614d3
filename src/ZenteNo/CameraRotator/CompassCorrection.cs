/*
 * Keeps one lazily created instance that works out a yaw correction between the player camera and
 * the device compass, using SensorsManager for the compass. Activate starts the compass and sets
 * the active flag only once the compass reports active. Deactivate stops the compass and drops the
 * camera. CorrectAngle needs PlayerCamera set, because each call reads its current yaw.
 */
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.CameraRotator
{
  public class CompassCorrection
  {
    public Camera PlayerCamera;

    private readonly SensorsManager _sensors;

    private bool _isActive;

    private float _correction;
    public float Correction
    {
      get { return _correction; }
    }

    private float _prevCorrection;

    private float _diffCorrection;

    private static CompassCorrection _instance;

    public static CompassCorrection Instance
    {
      get { return _instance ?? (_instance = new CompassCorrection()); }
    }

    private CompassCorrection()
    {
      _sensors = SensorsManager.Instance;
    }

    public void Activate()
    {
      // A missing camera blocks activation, so PlayerCamera must be assigned first.
      if (_isActive || PlayerCamera == null)
        return;

      if (!_sensors.IsCompassStarted())
      {
        _sensors.StartCompass();
      }
      if (!_sensors.IsCompassActive())
      {
        return;
      }

      _isActive = true;
    }

    public void Deactivate()
    {
      if (!_isActive && !_sensors.IsCompassStarted())
        return;

      PlayerCamera = null;
      _sensors.StopCompass();

      _isActive = false;
    }

    public void CorrectAngle()
    {
      // The stored correction is wrapped back toward -180..180 before the new difference is added.
      _prevCorrection = ConvertCorrection(_correction);
      _diffCorrection = CalculateNorthCorrection();
      _correction = _prevCorrection + _diffCorrection;
    }

    private float ConvertCorrection(float value)
    {
      // Only one 360 turn is applied per side: 200 becomes -160, -190 becomes 170, and 540 only
      // reaches 180.
      if (value < -180)
        value = value + 360;

      if (value > 180)
        value = value - 360;

      return value;
    }

    private float CalculateNorthCorrection()
    {
      var headingToKeep = _sensors.GetCompassData();

      headingToKeep -= 90;

      // Example: a compass reading of 100 gives 10; with a camera yaw of 350 the raw result is
      // -340, which wraps to 20.
      var currentHeading = PlayerCamera.transform.rotation.eulerAngles.y;

      var result = headingToKeep - currentHeading;
      return ConvertCorrection(result);
    }
  }
}
