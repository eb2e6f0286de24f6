// Stand-in for Highlight Plus (HighlightPlus): src only imports the namespace.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightEffect : MonoBehaviour { }
}
