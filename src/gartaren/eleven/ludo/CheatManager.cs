/*
 * Holds references to the GameManager and an array of CheatHandler components.
 */
using UnityEngine;

namespace gartaren.eleven.ludo {
    public class CheatManager : MonoBehaviour {

        public GameManager GM;
        public CheatHandler[] Team;
    }
}
