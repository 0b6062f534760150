using UnityEngine.SceneManagement;

/// <summary>
/// The build list: the Menu at index 0 ("MainMenu"), the game at index 1, and the assets they use.
/// </summary>
public static class GameScenes
{
    public const string MenuSceneName = "MainMenu";
    public const string GameSceneName = "Game";

    public static void Register()
    {
        GameAssets.Register();
        SceneManager.Register(0, MenuSceneName, MenuScene.Build);
        SceneManager.Register(1, GameSceneName, GameScene.Build);
    }
}
