/*
 * Results view with no behaviour beyond View.
 */
using UnityEngine;

public class GameOverScreen : View {
}
