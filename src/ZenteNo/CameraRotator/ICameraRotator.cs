namespace ZenteNo.CameraRotator
{
    /// <summary>
    /// A contract for one camera rotation mode, which Initialize binds to its controller.
    /// </summary>
    public interface ICameraRotator
    {
        /// <summary>
        /// Binds the mode to its controller.
        /// </summary>
        void Initialize(CameraRotatorController cameraController);
        void Update();
        void Remove();
    }
}
