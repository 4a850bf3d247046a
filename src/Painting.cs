/*
 * Pairs a sprite with its author's name; Serializable lets Unity store it in serialized fields.
 */
using System;
using UnityEngine;

[Serializable]
public class Painting
{
    public Sprite sprite;
    public string Author;
}
