// Content: build index 4 "Generator" - RandomScene picks the layout scene of this run.
public static class GeneratorScene
{
    public static void Build()
    {
    }
}
