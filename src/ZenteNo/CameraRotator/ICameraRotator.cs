namespace ZenteNo.CameraRotator
{
    /// <summary>
    /// Interface to cameraRotatorManager
    /// </summary>
    public interface ICameraRotator
    {
        /// <summary>
        /// A contract for one camera rotation mode, which Initialize binds to its controller.
        /// </summary>
        void Initialize(CameraRotatorController cameraController);
        void Update();
        void Remove();
    }
}
