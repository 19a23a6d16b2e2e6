using UnityEngine;

namespace grid {
    /// <summary>
    /// The level file is a text resource split on both '.' and newline. The first four fields are
    /// width, height, moves allowed and optimal moves, in that order.
    /// </summary>
    public static class LevelParser {
        /// <summary>
        /// This function first parses a level from a full stop and new line seperated text file and outputs
        /// values for optimal moves and max width and height of the array
        /// </summary>
        /// <param name="path">This is the path of the level file we want to open</param>
        /// <param name="optimalMoves">This is the optimal moves for the level</param>
        /// <param name="maxWidth">the level width</param>
        /// <param name="maxHeight">the level height</param>
        public static string[] ParseLevelFile( string path, out int optimalMoves, out int maxWidth, out int maxHeight, out int movesRemaining ) {
            Debug.Log( path );
            TextAsset levelTextFile = ( TextAsset )Resources.Load( path );
            string levelFileText = levelTextFile.text;
            //split the file via new line and then full stop
            char[] separators = { '.', '\n' };
            string[] fields = levelFileText.Split( separators );

            //first split element maps to max width.
            maxWidth = 0;
            // Each field that fails to parse is left at 0.
            int.TryParse( fields[ 0 ], out maxWidth );
            //second split element maps to max height
            maxHeight = 0;
            int.TryParse( fields[ 1 ], out maxHeight );
            //third split element maps to movesRemaining
            movesRemaining = 0;
            int.TryParse( fields[ 2 ], out movesRemaining );
            //fourth split element maps to optimalMoves
            optimalMoves = 0;
            int.TryParse( fields[ 3 ], out optimalMoves );
            return fields;
        }
    }
}
