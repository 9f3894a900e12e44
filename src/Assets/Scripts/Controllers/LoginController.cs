/*
 * Empty MonoBehaviour with only a constructor; it holds no state.
 */
using UnityEngine;

public class LoginController : MonoBehaviour {
	public LoginController() { }
}
