/*
 * Contract for a movement mode: Initialize with its MovementController, then Update, then Remove.
 */
namespace ZenteNo.Movement
{
    public interface IMovement
    {
        void Initialize(MovementController movementController);
        void Update();
        void Remove();
    }
}
