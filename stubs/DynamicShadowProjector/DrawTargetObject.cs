// Stand-in for Dynamic Shadow Projector (DynamicShadowProjector): the shadow draw target, kept as data.
using UnityEngine;

namespace DynamicShadowProjector
{
    public class DrawTargetObject : MonoBehaviour
    {
        public Transform target;
    }
}
