using System.Collections.Generic;
using UnityEngine;
using ZENNETO.Utils;

// Writes a particle system's description in the order ParticulSystemReceiverUtils reads it.
public static class ParticleDescription
{
    public static byte[] encode(params object[] values)
    {
        List<byte> bytes = new List<byte>();
        foreach (object value in values)
        {
            if (value is string s) ByteUtils.encodeString(bytes, s);
            else if (value is object[] group) bytes.AddRange(encode(group));
            else bytes.AddRange(ByteUtils.encode(value));
        }
        return bytes.ToArray();
    }

    private static object[] curve(float constant) => new object[] { (int)ParticleSystemCurveMode.Constant, constant };
    private static object[] gradient(Color color) => new object[] { (int)ParticleSystemGradientMode.Color, color };

    public static byte[] build(int idMaterial)
    {
        Color white = Color.white;
        return encode(
            // main
            true, 5f, true, false, curve(2), 1f, curve(3), 1f, false, curve(0.5f), 1f, false, curve(0), 1f, 0f,
            gradient(Color.red), curve(0), 0, 1f, 0, true, 0, 100,
            // emission with one burst
            true, curve(10), 1f, curve(0), 1f, 1, (short)5, (short)8, 0.5f, 0f, 2,
            // shape: a cone
            true, (int)ParticleSystemShapeType.Cone, 1f, 1f, 360f, 0, 0f, 25f,
            new Vector3(0, 1, 0), new Vector3(), new Vector3(1, 1, 1), false, 0f, 0f, 0f,
            // velocity, limit velocity, inherit velocity, force
            false, curve(0), curve(0), curve(0), 0,
            false, false, curve(0), 1f, 0f,
            false, 0, 0f,
            false, curve(0), 1f, curve(0), 1f, curve(0), 1f, 0,
            // colour over lifetime, colour by speed, size over lifetime, size by speed
            false, gradient(white),
            false, gradient(white), new Vector2(0, 1),
            false, false, curve(1), 1f,
            false, false, curve(1), 1f, new Vector2(0, 1),
            // rotation over lifetime, rotation by speed, external forces
            false, false, curve(0), 1f,
            false, false, curve(0), 1f, new Vector2(0, 1),
            false, 1f,
            // noise, sub emitters, texture sheet, trails, lights
            false, false, curve(1), 1f, 0.5f, curve(0), true, 1, 0.5f, 0.5f, 2, false, curve(1), curve(0), curve(0),
            false, 0,
            false, (int)ParticleSystemAnimationMode.Grid, 1, 1, 0, curve(0), 1f, 1, 0f, 0f, 1,
            false, gradient(white), gradient(white), curve(1), curve(1), 1f, 0.2f, 1f, 0, false, false, false, false, false, false,
            false, -1, 0f, false, false, false, false, curve(1), 1f, curve(1), 1f, 20,
            // renderer with one material
            true, 0, 1f, 1, idMaterial, 0, 0f, 0f, 0.5f, 0, new Vector3(), 0, 0, 1, true, 0, 0, "Default", 0, 1, 1);
    }
}
