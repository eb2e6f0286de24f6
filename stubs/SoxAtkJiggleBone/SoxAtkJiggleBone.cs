// Stand-in for SoxAtkJiggleBone: a jiggle-bone component that only carries its enabled flag.
using UnityEngine;

public class SoxAtkJiggleBone : MonoBehaviour { }
