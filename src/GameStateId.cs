/// <summary>
/// Slots of GameScene's state table (eight slots; every id is below 8). GameUpdate, the first
/// state, is also the Default one the scene starts in.
/// </summary>
public enum GameStateId
{
    GameUpdate = 0,
    Default = GameUpdate,
    Login = 1,
    CreatePlayer = 2,
    SelectPlayer = 3,
    SceneLoading = 4,
    SameResSceneLoading = 5,
    World = 6,
}

/// <summary>
/// Slots of GameSceneManager's scene table; the client has one scene.
/// </summary>
public enum GameSceneId
{
    Default = 0,
}
