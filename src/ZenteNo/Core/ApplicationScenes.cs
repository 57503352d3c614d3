/*
 * Names the application scenes. SceneChange loads a scene by the member's name, so each name must
 * match a scene.
 */
namespace ZenteNo.Core
{
    public enum ApplicationScenes
    {
        Splash,
        Locations,
        Loading
    }
}
