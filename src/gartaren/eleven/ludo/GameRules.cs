/*
 * Shared game-wide definitions: static dice fields, enums for game mode, player count, piece and
 * tile state, team colour, controller and online seat, and a parameterless completion delegate.
 */
using UnityEngine;

namespace gartaren.eleven.ludo {
    public delegate void OnQueueJobComplete ();
    public class GameRules {
        /// <summary>
        /// Static fields are shared by all code and keep their values across scene loads within one
        /// run. diceValue starts at 0, while both paired values start at 1.
        /// </summary>
        public static int diceValue = 0;
        public static int diceValuex1 = 1;
        public static int diceValuex2 = 1;
        public enum Modes {
            Singleplayer,
            OnlineMultiplayer,
            LocalMultiplayer,
            PrivateOnlineMultiplayer
        }
        public enum Versus {
            Vs4,
            Vs3,
            Vs2
        }
        public enum PieceStatus {
            Sleep,
            Awake,
            Housed
        }
        public enum TileStatus {
            Empty,
            Occupied,
            Safe,
            Home
        }

        public enum Team {
            Blue,
            Red,
            Green,
            Yellow,
            /// <summary>
            /// None comes after the four colours, so values 0 to 3 cast to Team always give a
            /// colour.
            /// </summary>
            None
        }
        public enum TeamHandler {
            AI,
            Player,
            Player1,
            Player2,
            Player3,
            Player4
        }
        public enum OnlinePlayerTag {
            Player1,
            Player2,
            Player3,
            Player4
        }

    }
}
