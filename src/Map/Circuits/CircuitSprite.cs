using System;
using UnityEngine;

namespace Map.Circuits
{
    public enum CircuitPieces
    {
        Start,
        Line,
        Corner,
        End
    }

    /// <summary>
    /// One row of CircuitRules: the sprite drawn for a piece type.
    /// </summary>
    [Serializable]
    public class CircuitSprite
    {
        public CircuitPieces Piece;
        public Sprite Sprite;
    }
}
