// Content: build index 3 "Intro" - the character's intro scene (IntroController), skippable.
public static class IntroScene
{
    public static void Build()
    {
    }
}
