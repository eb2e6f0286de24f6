// The start: hands the content's build list of scenes to the headless player loop and runs it.
public static class Program
{
    public static int Main(string[] args)
    {
        GameCommands.Register();
        Where.Register();
        return UnityEngine.HeadlessPlayer.Run(args, BuildList.Scenes);
    }
}
