/*
 * Stores one ghost sample, a position and rotation, as seven floats: position x, y, z, then
 * quaternion x, y, z, w. Load and Save must keep the same order or files read back scrambled.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class GhostPoint {
    public Vector3 Pos;
    public Quaternion Rotation;
	
    public void Load(BinaryReader br) {
        Pos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        Rotation = new Quaternion(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
    }

    public void Save(BinaryWriter bw) {
        bw.Write(Pos.x);
        bw.Write(Pos.y);
        bw.Write(Pos.z);
        bw.Write(Rotation.x);
        bw.Write(Rotation.y);
        bw.Write(Rotation.z);
        bw.Write(Rotation.w);
    }
}
