/*
 * Vertical two-colour gradient on a UI text: the top vertices take topVertex and the bottom ones
 * bottomVertex. Seats set bottomVertex to gold for a win and gray for a loss.
 */
using UnityEngine;

public class Gradient : MonoBehaviour
{
    public Color topVertex = Color.white;
    public Color bottomVertex = Color.white;
}
