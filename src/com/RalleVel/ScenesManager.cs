using UnityEngine.SceneManagement;

namespace com.RalleVel
{
    /// <summary>
    /// Loads the game's scenes by their names.
    /// </summary>
    public class ScenesManager : GlobalSingleton<ScenesManager>
    {
        public enum Scene
        {
            MenuScene,
            GameScene
        }

        public void LoadScene(Scene scene)
        {
            SceneManager.LoadScene(scene.ToString());
        }
    }
}
