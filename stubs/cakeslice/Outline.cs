// Stand-in for the cakeslice outline effect: keeps whether the renderer is highlighted; nothing is drawn.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        // Stand-in readable: the state last given to toggleHighlight.
        public bool highlighted { get; private set; }

        public void toggleHighlight(bool on) { highlighted = on; }
    }
}
