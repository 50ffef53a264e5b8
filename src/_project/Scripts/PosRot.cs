/*
 * Holds a position and rotation pair in public fields.
 */
using UnityEngine;

public class PosRot : MonoBehaviour {

    public Vector3 pos;
    public Quaternion rot;

    public PosRot(Vector3 position, Quaternion rotation)
    {
        pos = position;
        rot = rotation;
    }

}
