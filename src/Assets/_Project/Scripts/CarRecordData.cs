/*
 * Serializable snapshot pairing a position with a rotation.
 */
using UnityEngine;

[System.Serializable]
public class CarRecordData {
    public Vector3 pos;
    public Quaternion rot;

    public CarRecordData(Vector3 p, Quaternion r){
        pos = p;
        rot = r;
    }
}
