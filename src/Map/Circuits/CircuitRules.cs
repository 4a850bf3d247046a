/*
 * Asset listing the sprite for each circuit piece. Each getter returns the sprite of the first
 * rule whose Piece matches. Enumerable.First throws InvalidOperationException when Rules has no
 * such entry, so every piece that is asked for needs a rule.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Map.Circuits
{
    [CreateAssetMenu(fileName = "Circuit/Circuit", order = 1)]
    public class CircuitRules : ScriptableObject
    {
        public List<CircuitSprite> Rules;
        public Sprite GetStartSprite()
        {
            return Rules.First(n => n.Piece == CircuitPieces.Start).Sprite;
        }
        public Sprite GetLineSprite()
        {
            return Rules.First(n => n.Piece == CircuitPieces.Line).Sprite;
        }
        public Sprite GetCornerSprite()
        {
            return Rules.First(n => n.Piece == CircuitPieces.Corner).Sprite;
        }

        public Sprite GetEndSprite()
        {
            return Rules.First(n => n.Piece == CircuitPieces.End).Sprite;
        }

        public Sprite GetSameSprite(CircuitPieces piece)
        {
            return Rules.First(n => n.Piece == piece).Sprite;
        }
    }
}
