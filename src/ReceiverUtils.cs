/*
 * Holds the client's registry of received scene objects, with one static dictionary per kind, each
 * keyed by the object id the server sends. ZENNETOReceiver fills them while it reads the initial
 * scene. A component is stored under the id of the GameObject it was added to, so the same key
 * finds both. Nothing in this class clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// Objets de la scène reçue, par identifiant du serveur
public static class ReceiverUtils
{
    public static Dictionary<int, GameObject> gameobjects = new Dictionary<int, GameObject>();
    public static Dictionary<int, Material> materials = new Dictionary<int, Material>();
    public static Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
    public static Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();
    public static Dictionary<int, Mesh> meshes = new Dictionary<int, Mesh>();
    public static Dictionary<int, Light> lights = new Dictionary<int, Light>();
    public static Dictionary<int, ParticleSystem> particuleSystems = new Dictionary<int, ParticleSystem>();
    public static Dictionary<int, VideoPlayer> videoPlayers = new Dictionary<int, VideoPlayer>();
    public static Dictionary<int, TextMesh> textMeshes = new Dictionary<int, TextMesh>();
    public static Dictionary<int, Text> texts = new Dictionary<int, Text>();
    public static Dictionary<int, Image> images = new Dictionary<int, Image>();
    public static Dictionary<int, CanvasGroup> canvasGroups = new Dictionary<int, CanvasGroup>();
}
