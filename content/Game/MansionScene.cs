// Content: build index 5 "Mansion" - a layout scene: SceneController, the player and the mansion's rooms.
public static class MansionScene
{
    public static void Build()
    {
    }
}
