// Content: build index 2 "CharacterSelect" - the character screen with the perk shop.
public static class CharacterSelectScene
{
    public static void Build()
    {
    }
}
