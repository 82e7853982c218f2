// A stand-in for two Standard Assets image effects, not the effects: renderer effects are not
// rebuilt, so each is a script that can only be switched on and off.
using UnityEngine;

public class Vignetting : MonoBehaviour {
}

public class ContrastEnhance : MonoBehaviour {
}
