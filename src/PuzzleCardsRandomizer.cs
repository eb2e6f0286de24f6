/*
 * Deals four glyph cards, one per suit (wind, leaf, water, fire), onto shuffled card renderers
 * with a random glyph 0–3 each. The glyphs are stored in suit order as the "Cards" run data, which
 * PuzzleStand checks its wheels against. The deal happens once, on first inspection. It is dealt
 * again while it equals the "Cards Last" combination that PuzzleStand records on each attempt.
 */
using UnityEngine;

public class PuzzleCardsRandomizer : MonoBehaviour
{
    [SerializeField] public Material cardBack;
    [SerializeField] public Material[] windCards;
    [SerializeField] public Material[] leafCards;
    [SerializeField] public Material[] waterCards;
    [SerializeField] public Material[] fireCards;
    [Space]
    public MeshRenderer[] Cards;
    /// <summary>
    /// Glyph index per suit, in x=wind, y=leaf, z=water, w=fire; the starting value is replaced by
    /// the first Randomize.
    /// </summary>
    public Vector4 Solution = new Vector4(1, 2, 3, 4);
    [HideInInspector] public bool Inspected;
    [HideInInspector] public System.Collections.Generic.List<Vector4> BlacklistedSolutions;
    bool randomized;
    /// <summary>
    /// Maps suit to renderer: cardOrder[k] is the index into Cards that shows suit k; it is kept
    /// between calls and reshuffled on each deal.
    /// </summary>
    int[] cardOrder = new int[] { 0, 1, 2, 3 };

    public void SetInspect()
    {
        if (!Inspected)
            Randomize();
        Inspected = true;
    }

    public void Randomize()
    {
        bool attempted = false;
        bool exists = MasterManager.Scene.PersistentRunDataSetExists("Cards Last");
        SceneController.DataSet last = exists ? MasterManager.Scene.GetPersistentRunDataSet("Cards Last") : new SceneController.DataSet();

        // Runs at least once, then repeats while the new deal equals the last combination entered,
        // so that combination can't be reused.
        while (
            (exists &&
            last.IntValues[0] == Solution.x &&
            last.IntValues[1] == Solution.y &&
            last.IntValues[2] == Solution.z &&
            last.IntValues[3] == Solution.w) ||
            !attempted)
        {
            // Fisher–Yates shuffle; Random.Range with int bounds excludes the max, so slot c swaps
            // with one of slots c..3.
            for (int c = 0; c < cardOrder.Length; c++)
            {
                int temp = cardOrder[c];
                int random = Random.Range(c, cardOrder.Length);
                cardOrder[c] = cardOrder[random];
                cardOrder[random] = temp;
            }

            int solutionWind = Random.Range(0, 4);

            Cards[cardOrder[0]].sharedMaterials = GetCardTexture(solutionWind, 0);

            int solutionLeaf = Random.Range(0, 4);

            Cards[cardOrder[1]].sharedMaterials = GetCardTexture(solutionLeaf, 1);

            int solutionWater = Random.Range(0, 4);

            Cards[cardOrder[2]].sharedMaterials = GetCardTexture(solutionWater, 2);

            int solutionFire = Random.Range(0, 4);

            Cards[cardOrder[3]].sharedMaterials = GetCardTexture(solutionFire, 3);

            Solution = new Vector4(solutionWind, solutionLeaf, solutionWater, solutionFire);

            attempted = true;
        }

        SceneController.DataSet ints = new SceneController.DataSet();
        ints.SetInts(new int[]
            {
                (int)Solution.x,
                (int)Solution.y,
                (int)Solution.z,
                (int)Solution.w
            });
        MasterManager.Scene.AddPersistentRunDataSet("Cards", ints);
    }

    /// <summary>
    /// Builds a two-slot material list with the card back in slot 0 and the suit's glyph in slot 1;
    /// any order outside 0–3 falls back to wind.
    /// </summary>
    Material[] GetCardTexture(int _glyphIndex, int _order)
    {
        if (_order == 0)
            return new Material[] { cardBack, windCards[_glyphIndex] };
        else if (_order == 1)
            return new Material[] { cardBack, leafCards[_glyphIndex] };
        else if (_order == 2)
            return new Material[] { cardBack, waterCards[_glyphIndex] };
        else if (_order == 3)
            return new Material[] { cardBack, fireCards[_glyphIndex] };

        return new Material[] { cardBack, windCards[_glyphIndex] };
    }
}
