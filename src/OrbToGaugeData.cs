/*
 * Attaches one public charge value to a game object as plain data.
 */
using UnityEngine;

public class OrbToGaugeData : MonoBehaviour {

    public float charge;
}
